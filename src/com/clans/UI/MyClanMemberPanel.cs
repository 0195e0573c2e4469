/*
 * Shows the player's own clan: a header with the clan's stats and a list of member rows. Enabling
 * the panel adds the local player's row, sets the Invite and Leave/Delete buttons, and asks
 * ClanManager for the clan record. SetMyClanData stores that record, merges its member IDs and
 * requests those users' data. SetMyClanMembers rebuilds the rows from that data. OnDisable
 * destroys the rows and clears the lists, and SetMyClanMembers and ResetMemberList also call it as
 * a reset. Leaving or deleting the clan goes through a confirmation popup, then resets the list.
 */
using com.clans.Parser;
using com.clans.server;
using com.clans.support;
using com.clans.facebook;
using com.ixnenor.mazemilitia;
using torrelio.ui.mazemilitia;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
namespace com.clans.UI
{
    public class MyClanMemberPanel : MonoBehaviour
    {
        [Header("My Clan Details")]
        public Image clanImage;
        public Text clanNameText;
        public Text clanMemberCountText;
        public Text clanLosswarText;
        public Text clanWarwinText;
        public Text clanRankText;
        public Button inviteButton;
        public Button leaveButton;
        public Text warStartTimerText;
        [Header("My Clan Data")]
        [Space(15f)]
        public string clanID;
        public string clanRank;
        public string clanName;
        public string clanWarWin;
        public string clanWarLoss;
        public string clanMemberCount;
        public string clanPictureNumber;
        [Header("Member List Panel")]
        [Space(15f)]
        public Transform content;
        public GameObject myClanMemberPrefab;
        public LoadingImage loadingPanel;
        [Header("Start War Button")]
        [Space(15f)]
        public Button StartWarButton;
        /// <summary>
        /// Counter exposed through Handshakenumber. SetMyClanData increments it each time it gets
        /// past the active-panel check.
        /// </summary>
        private int handshakenumber;
        /// <summary>
        /// Member IDs from clan records, kept free of duplicates. They are sent as JSON to the
        /// user-data request and mirrored into MyClanWarPanel's list.
        /// </summary>
        public List<string> clanMemberIds = new List<string>();
        /// <summary>
        /// Every row instantiated under content, so OnDisable can destroy all of them.
        /// </summary>
        private List<GameObject> currentMemberList = new List<GameObject>();
        /// <summary>
        /// Maps a UID to its row object. It is used to skip UIDs that already have a row, including
        /// the local player's default row.
        /// </summary>
        private Dictionary<string, object> memberDictionary = new Dictionary<string, object>();
        public int Handshakenumber
        {
            get { return handshakenumber; }
            set { handshakenumber = value; }
        }

        private void OnEnable()
        {
            // The local row goes in first, so the list is not empty while the server data is
            // pending.
            SetDefaultClanMember();
            // A clan whose ID equals the player's UID is treated as the player's own clan: Invite
            // is shown and the button is labelled Delete. OnDeleteorLeaveClanRequest later reads
            // this label back to choose its prompt.
            if (ClanManager.Instance.MyClanId == UserProfileInfo.UID)
            {
                inviteButton.gameObject.SetActive(true);
                leaveButton.gameObject.transform.GetChild(0).GetComponent<Text>().text = "Delete";
            }
            else
            {
                inviteButton.gameObject.SetActive(false);
                leaveButton.gameObject.transform.GetChild(0).GetComponent<Text>().text = "Leave";
            }
            if (!string.IsNullOrEmpty(ClanManager.Instance.MyClanId))
            {
                ClanManager.Instance.GetClanData(ClanManager.Instance.MyClanId);
            }
            // OnDisable does not clear clanID, so values stored by an earlier SetMyClanData are
            // shown again before the new response arrives.
            if (!string.IsNullOrEmpty(clanID))
            {
                SetClanData();
            }
            ClanTimerChecker();
        }

        /// <summary>
        /// The IDs are copied into the war panel's list before clanMemberIds is cleared, so that
        /// panel still holds them after this list is emptied.
        /// </summary>
        private void OnDisable()
        {
            for (int i = 0; i < clanMemberIds.Count; i++)
            {
                if (!UIManager.Instance.clanPanel.myClanWarPanel.clanMemberIds.Contains(clanMemberIds[i]))
                {
                    UIManager.Instance.clanPanel.myClanWarPanel.clanMemberIds.Add(clanMemberIds[i]);
                }
            }
            for (int i = 0; i < currentMemberList.Count; i++)
            {
                Destroy(currentMemberList[i].gameObject);
            }
            currentMemberList.Clear();
            clanMemberIds.Clear();
            memberDictionary.Clear();
            // The loader is re-armed here. A non-empty SetMyClanMembers result or
            // SetDefaultClanMember hides it again.
            loadingPanel.gameObject.SetActive(true);
        }

        /// <summary>
        /// Handles the clan record: stores its fields, requests the rank from the war-win count and
        /// merges the member IDs.
        /// </summary>
        public void SetMyClanData(string jsonData)
        {
            TopClanParser.TopClan clanData = JsonConvert.DeserializeObject<TopClanParser.TopClan>(jsonData);
            clanID = clanData.clanid.S;
            clanName = clanData.display_name.S;
            clanWarWin = clanData.warwin.N;
            clanWarLoss = clanData.warloss.N;
            clanMemberCount = clanData.member_count.N;
            clanPictureNumber = clanData.iconid.N;
            // int.Parse throws if warwin.N is not an integer, which stops the method before any
            // member IDs are merged.
            ClanManager.Instance.GetClanRank(int.Parse(clanWarWin));
            // IDs are merged, not replaced: an ID already in the list is skipped, so repeated
            // records do not create duplicates. Each new ID is also added to the war panel's list
            // if it is missing there.
            for (int i = 0; i < clanData.members.L.Count; i++)
            {
                if (!clanMemberIds.Contains(clanData.members.L[i].S))
                {
                    clanMemberIds.Add(clanData.members.L[i].S);
                    if (!UIManager.Instance.clanPanel.myClanWarPanel.clanMemberIds.Contains(clanData.members.L[i].S))
                    {
                        UIManager.Instance.clanPanel.myClanWarPanel.clanMemberIds.Add(clanData.members.L[i].S);
                    }
                }
            }
            // While the panel is hidden, the fields and IDs are still stored but the display
            // update and member request are skipped. OnEnable later shows the stored fields.
            if (!this.gameObject.activeInHierarchy)
            {
                return;
            }
            Handshakenumber++;
            SetClanData();
            // The full ID list is sent as a JSON string array, e.g. ["u1","u2"].
            string jsondata = JsonConvert.SerializeObject(clanMemberIds);
            UserManager.Instance.GetUserData(jsondata);
        }

        /// <summary>
        /// Builds member rows from a JSON array of member records. The call is ignored while the
        /// panel is inactive.
        /// </summary>
        public void SetMyClanMembers(string jsonData)
        {
            if (!this.gameObject.activeInHierarchy)
            {
                return;
            }
            TopClanMemberParser.TopClanMember[] result = JsonConvert.DeserializeObject<TopClanMemberParser.TopClanMember[]>(jsonData);
            // A non-empty result first wipes every existing row, including the local default row,
            // and hides the loader. That wipe also clears clanMemberIds after copying them to the
            // war panel. An empty array leaves the current rows in place.
            if (result.Length > 0)
            {
                OnDisable();
                loadingPanel.gameObject.SetActive(false);
            }
            for (int i = 0; i < result.Length; i++)
            {
                // UIDs already in the dictionary are skipped. Rank comes from the array position
                // (i + 1), so the server's order sets it. If a duplicate at index 1 is skipped,
                // the next row still gets rank 3.
                if(!memberDictionary.ContainsKey(result[i].uid.S))
                {
                    GameObject go = Instantiate(myClanMemberPrefab, content, false);
                    currentMemberList.Add(go);
                    MyClanMemberPrefab memberPrefab = go.GetComponent<MyClanMemberPrefab>();
                    memberPrefab.memberClanID = clanID;
                    memberPrefab.memberUID = result[i].uid.S;
                    memberPrefab.memberName = result[i].uname.S;
                    memberPrefab.memberRank = (i + 1).ToString();
                    memberPrefab.memberKills = result[i].kills.N;
                    memberPrefab.memberDeath = result[i].death.N;
                    memberPrefab.memberRoundWin = result[i].roundwin.N;
                    memberPrefab.SetMemberData();
                    go.name = result[i].uid.S;
                    memberDictionary.Add(result[i].uid.S, go);
                }
            }
        }

        /// <summary>
        /// Clears the rows and state at once, then re-adds the local player's row one second later
        /// through DefaultCoroutine.
        /// </summary>
        public void ResetMemberList()
        {
            OnDisable();
            StartCoroutine(DefaultCoroutine());
        }

        System.Collections.IEnumerator DefaultCoroutine()
        {
            // If this GameObject is deactivated during the wait, Unity stops the coroutine and no
            // default row is added.
            yield return new WaitForSeconds(1f);
            SetDefaultClanMember();
        }

        /// <summary>
        /// TimeSpan.Parse throws FormatException on bad input. Each component is padded to two
        /// digits, e.g. "1:05:09" becomes "War Start In : 01:05:09". Days are dropped, so
        /// "1.02:00:00" shows 02:00:00.
        /// </summary>
        public void SetWarTimerTextInUI(string time)
        {
            TimeSpan remainTime = TimeSpan.Parse(time);
            int hours = remainTime.Hours;
            int minutes = remainTime.Minutes;
            int seconds = remainTime.Seconds;
            string hoursString=null;
            string minutesString=null;
            string secondsString=null;

            if (hours < 10)
            {
                hoursString = "0" + hours.ToString();
            }
            else {
                hoursString = hours.ToString();
            }
            if (minutes < 10)
            {
                minutesString = "0" + minutes.ToString();
            }
            else
            {
                minutesString = minutes.ToString();
            }
            if(seconds < 10)
            {
                secondsString = "0" + seconds.ToString();
            }
            else
            {
                secondsString = seconds.ToString();
            }

            warStartTimerText.text = "War Start In : " + hoursString + ":" + minutesString + ":" + secondsString;
        }

        /// <summary>
        /// Only whether the ClanStartTime key exists in PlayerPrefs decides the timer's visibility.
        /// Its value is not read here.
        /// </summary>
        public void ClanTimerChecker()
        {
            if(!PlayerPrefs.HasKey("ClanStartTime"))
            {
                DebugHelper.Log("not key");
                warStartTimerText.gameObject.SetActive(false);
            }
            else
            {
                DebugHelper.Log("has key");
                warStartTimerText.gameObject.SetActive(true);
            }
        }
        /// <summary>
        /// Adds a rank-1 row for the local player from UserProfileInfo and DataManager stats,
        /// unless that UID already has a row. It hides the loader even if the server members have
        /// not arrived yet.
        /// </summary>
        private void SetDefaultClanMember()
        {
            if (memberDictionary.ContainsKey(UserProfileInfo.UID))
            {
                return;
            }
            GameObject go = Instantiate(myClanMemberPrefab, content, false);
            currentMemberList.Add(go);
            MyClanMemberPrefab memberPrefab = go.GetComponent<MyClanMemberPrefab>();
            memberPrefab.memberClanID = ClanManager.Instance.MyClanId;
            memberPrefab.memberUID = UserProfileInfo.UID;
            memberPrefab.memberName = UserProfileInfo.UserName;
            memberPrefab.memberRank = 1.ToString();
            memberPrefab.memberKills = DataManager.Instance.Gamedata.Kills.ToString();
            memberPrefab.memberDeath = DataManager.Instance.Gamedata.Deaths.ToString();
            memberPrefab.memberPictureNumber = clanPictureNumber;
            memberPrefab.memberRoundWin = DataManager.Instance.Gamedata.Victories.ToString();
            memberPrefab.SetMemberData();
            go.name = UserProfileInfo.UID;
            memberDictionary.Add(UserProfileInfo.UID, go);
            loadingPanel.gameObject.SetActive(false);
        }

        /// <summary>
        /// int.Parse throws on a null or non-numeric clanPictureNumber, and an index past
        /// ClanLogo's end throws. Either way it happens before any text is set. The member count is
        /// shown against a fixed 3, e.g. "2/3".
        /// </summary>
        private void SetClanData()
        {
            clanImage.sprite = ClanSupport.Instance.ClanLogo[int.Parse(clanPictureNumber)];
            clanNameText.text = clanName;
            clanMemberCountText.text = clanMemberCount+"/3";
            clanWarwinText.text = clanWarWin;
            clanLosswarText.text = clanWarLoss;
            clanRankText.text = clanRank;
        }

        public void OnDeleteorLeaveClanRequest()
        {
            // The label set in OnEnable chooses which prompt is shown.
            if (leaveButton.gameObject.transform.GetChild(0).GetComponent<Text>().text == "Delete")
            {
                MainMenuManager.Instance.popupPanel1.SetAtlasPopupValue("Do you really want to Delete your Clan ?", null, false, false, true);
            }
            else
            {
                MainMenuManager.Instance.popupPanel1.SetAtlasPopupValue("Do you really want to Leave the Clan ?", null, false, false, true);
            }
            MainMenuManager.Instance.popupPanel1.OpenPopup();
            // OnLeaveButtonClicked is registered as the popup's methodAfterYes callback after the
            // popup is opened.
            MainMenuManager.Instance.popupPanel1.methodAfterYes = OnLeaveButtonClicked;
        }
        /// <summary>
        /// Nothing happens if either ID is empty. When the clan ID equals the player's UID, the
        /// whole clan is removed. Otherwise the player leaves through KickorLeave with their own
        /// UID. The list is reset straight away, without waiting for the server.
        /// </summary>
        public void OnLeaveButtonClicked()
        {
            if (!string.IsNullOrEmpty(clanID) && !string.IsNullOrEmpty(UserProfileInfo.UID))
            {
                if (clanID == UserProfileInfo.UID)
                {
                    ClanManager.Instance.RemoveClan(clanID);
                }
                else
                {
                    ClanManager.Instance.KickorLeave(UserProfileInfo.UID, clanID);
                }
                loadingPanel.SetLoadingText("Loading...");
                ResetMemberList();
            }
        }

        public void OnInviteButtonClicked()
        {
            FBRequest.RequestFriend();
        }

        /// <summary>
        /// Fresh clan data is requested only when a clan ID exists, but the member list is reset in
        /// either case.
        /// </summary>
        public void OnRefreshButtonClicked()
        {
            if (!string.IsNullOrEmpty(ClanManager.Instance.MyClanId))
            {
                ClanManager.Instance.GetClanData(ClanManager.Instance.MyClanId);
            }
            ResetMemberList();
        }
    }
}
