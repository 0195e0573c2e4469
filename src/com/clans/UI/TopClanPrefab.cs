/*
 * One row of the top-clan leaderboard. TopClanBasePanel fills the fields and calls SetClanData to
 * show rank, name, member count out of 3, war wins and logo. Tapping the row copies its data into
 * the detail panel reached through UIManager, then swaps the base list for the detail view.
 */
using com.clans.support;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace com.clans.UI
{
    public class TopClanPrefab : MonoBehaviour
    {
        [Header("UI Element")]
        public Text clanRankText;
        public Text clanNameText;
        public Text clanMembercountText;
        public Text clanWarWinText;
        public Image clanImage;
        [Space(15f)]
        [Header("Clan Details")]
        public string clanID;
        public string clanRank;
        public string clanName;
        public string clanWarwon;
        public string clanWarloss;
        public string clanMemberCount;
        public string clanPictureNumber;
        public List<string> clanMemberIDs = new List<string>();
        /// <summary>
        /// Clearing this list also empties the detail panel's list, because OnTapToViewClicked
        /// hands over this same instance.
        /// </summary>
        private void OnDisable()
        {
            clanMemberIDs.Clear();
        }
        public void SetClanData()
        {
            clanRankText.text = clanRank;
            clanNameText.text = clanName;
            clanMembercountText.text = clanMemberCount+"/3";
            clanWarWinText.text = clanWarwon;
            // int.Parse throws on a non-numeric picture number, and the index must fall inside
            // ClanLogo. The text fields above are already set by then.
            clanImage.sprite = ClanSupport.Instance.ClanLogo[int.Parse(clanPictureNumber)];
        }

        public void OnTapToViewClicked()
        {
            //set details of clan including clanname,clanmembers etc
            UIManager.Instance.clanPanel.topClanPanel.topClanDetailPanel.clanMemberCount = clanMemberCount;
            UIManager.Instance.clanPanel.topClanPanel.topClanDetailPanel.clanName = clanName;
            UIManager.Instance.clanPanel.topClanPanel.topClanDetailPanel.clanRank = clanRank;
            UIManager.Instance.clanPanel.topClanPanel.topClanDetailPanel.clanWarWin = clanWarwon;
            UIManager.Instance.clanPanel.topClanPanel.topClanDetailPanel.clanWarLose = clanWarloss;
            UIManager.Instance.clanPanel.topClanPanel.topClanDetailPanel.clanPictureNumber = clanPictureNumber;
            UIManager.Instance.clanPanel.topClanPanel.topClanDetailPanel.clanID = clanID;
            UIManager.Instance.clanPanel.topClanPanel.topClanDetailPanel.clanMemberIDs = clanMemberIDs;
            // The detail panel is activated before the base list is hidden. Its OnEnable
            // serializes clanMemberIDs for the member request. Hiding the base list then runs this
            // row's OnDisable, which clears that shared list.
            UIManager.Instance.clanPanel.topClanPanel.topClanDetailPanel.gameObject.SetActive(true);
            UIManager.Instance.clanPanel.topClanPanel.topClanBasePanel.gameObject.SetActive(false);
        }
    }
}
