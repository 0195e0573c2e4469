/*
 * Leaderboard of top clans. Enabling the panel shows a loader and asks ClanManager for
 * topClanRange clans. TopClanResponse parses the JSON array into TopClan records and instantiates
 * one TopClanPrefab row for each. Disabling the panel destroys the rows, so each opening rebuilds
 * the list from a new request.
 */
using com.clans.server;
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;
using com.clans.Parser;

namespace com.clans.UI
{
    public class TopClanBasePanel : MonoBehaviour
    {
        public Transform content;
        public GameObject topClanPrefab;
        public GameObject loadingPanel;
        /// <summary>
        /// Limited to 1–100 in the Inspector and passed to TopClans as the number of clans to
        /// fetch.
        /// </summary>
        [Tooltip("Number of Clans To be Shown"), Range(1, 100)]
        public int topClanRange;
        private List<GameObject> currentTopClanList = new List<GameObject>();
        private void OnEnable()
        {
            loadingPanel.SetActive(true);
            ClanManager.Instance.TopClans(topClanRange);
        }

        private void OnDisable()
        {
            for (int i = 0; i < currentTopClanList.Count; i++)
            {
                Destroy(currentTopClanList[i]);
            }
            currentTopClanList.Clear();
        }
        public void TopClanResponse(string jsonData)
        {
            // Responses that arrive while the panel is inactive are dropped. OnEnable sends a new
            // request anyway.
            if (!this.gameObject.activeInHierarchy)
            {
                return;
            }
            TopClanParser.TopClan[] result = JsonConvert.DeserializeObject<TopClanParser.TopClan[]>(jsonData);
            loadingPanel.SetActive(false);
            // Rank is position + 1, so rows follow the server's order; e.g. the third element
            // shows rank 3.
            for (int i = 0; i < result.Length; i++)
            {
                GameObject go = Instantiate(topClanPrefab, content, false);
                currentTopClanList.Add(go);
                TopClanPrefab clanPrefab = go.GetComponent<TopClanPrefab>();
                clanPrefab.clanID = result[i].clanid.S;
                clanPrefab.clanRank = (i + 1).ToString();
                clanPrefab.clanName = result[i].display_name.S;
                clanPrefab.clanWarwon = result[i].warwin.N;
                clanPrefab.clanWarloss = result[i].warloss.N;
                clanPrefab.clanMemberCount = result[i].member_count.N;
                clanPrefab.clanPictureNumber = result[i].iconid.N;
                // The member IDs are appended to the row's own list. TopClanPrefab clears that
                // list in its OnDisable.
                for (int j = 0; j < result[i].members.L.Count; j++)
                {
                    clanPrefab.clanMemberIDs.Add(result[i].members.L[j].S);
                }
                clanPrefab.SetClanData();
            }
        }
    }
}
