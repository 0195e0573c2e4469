/*
 * Builds one logo tile per sprite in ClanSupport.Instance.ClanLogo each time the view is enabled,
 * and destroys the tiles when it is disabled. Each tile's CreateLogoPrefab gets its list index as
 * pictureNumber, which ties the tile to its sprite.
 */
namespace com.clans.UI
{
    using com.clans.support;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;

    public class CreateClanLogoView : MonoBehaviour
    {
        public Transform content;
        public GameObject CreatePanellogoPrefab;

        public List<GameObject> logoList = new List<GameObject>();
        private void OnEnable()
        {
            SetLogoList();
        }

        private void OnDisable()
        {
            for (int i = 0; i < logoList.Count; i++)
            {
                Destroy(logoList[i].gameObject);
            }
            // Clearing after destroying means the next OnEnable starts from an empty list, so
            // tiles never pile up across enable cycles.
            logoList.Clear();
        }

        void SetLogoList()
        {
            for (int i = 0; i < ClanSupport.Instance.ClanLogo.Count; i++)
            {
                GameObject go = Instantiate(CreatePanellogoPrefab, content, false);
                go.GetComponent<Image>().sprite = ClanSupport.Instance.ClanLogo[i];
                logoList.Add(go);
                CreateLogoPrefab cl = go.GetComponent<CreateLogoPrefab>();
                cl.pictureNumber = i;
            }
        }
    }
}
