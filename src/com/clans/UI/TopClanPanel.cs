/*
 * Keeps the top-clan area on its list view. Both enabling and disabling show the base list and
 * hide the detail panel, so reopening never lands on a clan viewed earlier.
 */
using UnityEngine;
namespace com.clans.UI
{
    public class TopClanPanel : MonoBehaviour
    {
        [Header("Top Clan Panels")]
        public TopClanBasePanel topClanBasePanel;
        public TopClanDetailPanel topClanDetailPanel;
        private void OnEnable()
        {
            topClanBasePanel.gameObject.SetActive(true);
            topClanDetailPanel.gameObject.SetActive(false);
        }

        private void OnDisable()
        {
            topClanBasePanel.gameObject.SetActive(true);
            topClanDetailPanel.gameObject.SetActive(false);
        }

    }
}
