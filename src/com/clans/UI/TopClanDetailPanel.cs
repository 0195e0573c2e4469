/*
 * Detail view for one clan picked from the top-clan list. TopClanPrefab.OnTapToViewClicked fills
 * the hidden public fields and then activates this panel, so the fields must be set before
 * activation. OnEnable writes them into the header, sends clanMemberIDs as JSON to
 * UserManager.GetUserData and shows a loader. SetClanMembers adds one TopClanDetailMemberPrefab
 * row per record in the returned JSON array. Disabling the panel destroys the rows and re-arms the
 * loader.
 */
using com.clans.server;
using com.clans.support;
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace com.clans.UI
{
    public class TopClanDetailPanel : MonoBehaviour
    {
        [Header("Clan Details")]
        public Text clanNameText;
        public Text clanMemberCountText;
        public Text clanWarWinText;
        public Text clanWarLoseText;
        public Text clanRankText;
        public Image clanImage;

        [Space(15f)]
        [Header("Clan Members Details")]
        public Transform content;
        public GameObject topclanDetailMemberPrefab;
        public GameObject loadingPanel;

        [HideInInspector]
        public string clanName;
        [HideInInspector]
        public string clanMemberCount;
        [HideInInspector]
        public string clanRank;
        [HideInInspector]
        public string clanPictureNumber;
        [HideInInspector]
        public string clanID;
        [HideInInspector]
        public string clanWarWin;
        [HideInInspector]
        public string clanWarLose;
        /// <summary>
        /// TopClanPrefab assigns this list by reference, so it is the row's own list. When that row
        /// is disabled, its OnDisable empties this list too.
        /// </summary>
        [HideInInspector]
        public List<string> clanMemberIDs = new List<string>();
        private List<GameObject> currentMemberList = new List<GameObject>();
        private void OnEnable()
        {
            // The header is written before the member request, using the values TopClanPrefab
            // copied in.
            SetClanDetails();
            SendMemberRequest();
            loadingPanel.SetActive(true);
        }

        private void OnDisable()
        {
            for (int i = 0; i < currentMemberList.Count; i++)
            {
                Destroy(currentMemberList[i].gameObject);
            }
            currentMemberList.Clear();
            loadingPanel.SetActive(true);
        }

        private void SetClanDetails()
        {
            clanNameText.text = clanName;
            clanMemberCountText.text = clanMemberCount+"/3";
            clanRankText.text = clanRank;
            clanWarWinText.text = clanWarWin;
            clanWarLoseText.text = clanWarLose;
            // The logo lookup is guarded. A bad or out-of-range picture number is logged, the
            // previous sprite stays, and the text set above is kept.
            try
            {
                DebugHelper.Log("Picture number: " + clanPictureNumber);
                clanImage.sprite = ClanSupport.Instance.ClanLogo[int.Parse(clanPictureNumber)];
            }
            catch (System.Exception ex)
            {
                DebugHelper.LogError(ex.Message);
            }
        }

        private void SendMemberRequest()
        {
            // IDs go out as a JSON string array, e.g. ["u1","u2"]; an empty list sends [].
            string jsondata = JsonConvert.SerializeObject(clanMemberIDs);
            DebugHelper.Log(jsondata);
            UserManager.Instance.GetUserData(jsondata);
        }

        public void SetClanMembers(string jsonData)
        {
            // Responses that arrive while the panel is inactive are dropped.
            if(!this.gameObject.activeInHierarchy)
            {
                DebugHelper.Log("InActive....");
                return;
            }
            Parser.TopClanMemberParser.TopClanMember[] result = JsonConvert.DeserializeObject<Parser.TopClanMemberParser.TopClanMember[]>(jsonData.ToString());
            loadingPanel.SetActive(false);
            // Existing rows are not cleared here and UIDs are not de-duplicated. Rows are removed
            // only in OnDisable.
            for (int i = 0; i < result.Length; i++)
            {
                GameObject go = Instantiate(topclanDetailMemberPrefab, content, false);
                currentMemberList.Add(go);
                TopClanDetailMemberPrefab detailMemberPrefab = go.GetComponent<TopClanDetailMemberPrefab>();
                detailMemberPrefab.memberClanID = clanID;
                detailMemberPrefab.memberUID = result[i].uid.S;
                detailMemberPrefab.memberName = result[i].uname.S;
                // Rank is the position in the response array plus one.
                detailMemberPrefab.memberRank = (i + 1).ToString();
                detailMemberPrefab.memberKills = result[i].kills.N;
                detailMemberPrefab.memberDeath = result[i].death.N;
                detailMemberPrefab.memberRoundWin = result[i].roundwin.N;
                detailMemberPrefab.SetMemberData();
            }
        }
    }
}
