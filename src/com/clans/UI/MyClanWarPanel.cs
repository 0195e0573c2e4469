/*
 * Shows the current clan's war roster and war controls. clanMemberIds drives a user-data request
 * through UserManager. The reply reaches SetClanMemberInList, which builds one row per new uid.
 * Each row is stored both in memberDictionary and in currentMemberList. An online-status request
 * through SendToDB then follows, tagged with an incremented handshake number.
 * SetMemberOnlineStatus marks only rows whose replies carry the current handshake. Many actions
 * call ResetMemberList, which reuses OnDisable to destroy the rows, and then request members
 * again. The owner is detected when MyClanId equals the player's UID, and only the owner gets the
 * timer panel, kick buttons and quick fetch.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using com.clans.managers;
using System;
using System.Collections.Generic;
using com.clans.photon;
using com.clans.support;
using Newtonsoft.Json;
using ixnenor.mazemilitia.entity;
using com.clans.Parser;
using com.clans.server;
using com.ixnenor.mazemilitia;

namespace com.clans.UI
{
    public class MyClanWarPanel : MonoBehaviour
    {
        [Header("UI")]
        public Dropdown hourDropdown;
        public Dropdown minuteDropdown;
        public Button QuickFetchButton;
        public Text QuickText;
        public Button ReadytoWarButton;
        public Button StartWarButton;
        public Text warTimerText;

        [Header("Member List Panel")]
        [Space(15)]
        public Transform content;
        public GameObject myClanWarMemberPrefab;
        public LoadingImage loadingPanel;
        public GameObject setTimerPanel;

        /// <summary>
        /// Rows created by SetClanMemberInList, destroyed in OnDisable and KickPlayer.
        /// </summary>
        private List<GameObject> currentMemberList = new List<GameObject>();
        /// <summary>
        /// Incremented before each status request. The first request sends "1", and replies
        /// carrying any other number are ignored.
        /// </summary>
        private int handshakenumber = 0;
        public int Handshakenumber
        {
            get { return handshakenumber; }
            set { handshakenumber = value; }
        }
        /// <summary>
        /// Drives every member request. Its count gates quick fetch, the timer and the all-online
        /// check. OnDisable never clears it, so it survives list resets.
        /// </summary>
        public List<string> clanMemberIds = new List<string>();
        /// <summary>
        /// Maps uid to its row GameObject, stored as object so callers cast it back. It stops a uid
        /// from getting a second row.
        /// </summary>
        Dictionary<string, object> memberDictionary = new Dictionary<string, object>();
        /// <summary>
        /// Members are requested only if ids are already known. The timer check runs last so that
        /// it can override the timer text visibility set earlier.
        /// </summary>
        void OnEnable()
        {
            if (clanMemberIds.Count > 0)
            {
                SendMemberRequest();
            }

            if (server.ClanManager.Instance.MyClanId == UserProfileInfo.UID)
            {
                setTimerPanel.SetActive(true);
            }
            else
            {
                setTimerPanel.SetActive(false);
            }
            CheckForClanTimerExistance();
        }
        /// <summary>
        /// Clears both row collections and shows the spinner again, so the next fill starts from
        /// the loading state.
        /// </summary>
        void OnDisable()
        {
            for (int i = 0; i < currentMemberList.Count; i++)
            {
                Destroy(currentMemberList[i].gameObject);
            }
            currentMemberList.Clear();
            memberDictionary.Clear();
            loadingPanel.gameObject.SetActive(true);
        }

        /// <summary>
        /// Sends the ids as a JSON array, for example ["a","b"]. The reply arrives later in
        /// SetClanMemberInList.
        /// </summary>
        void SendMemberRequest()
        {
            string js = JsonConvert.SerializeObject(clanMemberIds);
            server.UserManager.Instance.GetUserData(js);
        }

        /// <summary>
        /// Only applies once both the clan id and the UID are known. The owner's timer text is
        /// hidden, while other members see "No War in Your Clan".
        /// </summary>
        void CheckForWarOwner()
        {
            if(!string.IsNullOrEmpty(server.ClanManager.Instance.MyClanId))
            {
                if (!string.IsNullOrEmpty(UserProfileInfo.UID))
                {
                    if (server.ClanManager.Instance.MyClanId == UserProfileInfo.UID)
                    {
                        warTimerText.gameObject.SetActive(false);
                    }
                    else
                    {
                        DebugHelper.Log("War Timer On");
                        warTimerText.gameObject.SetActive(true);
                        warTimerText.text = "No War in Your Clan";
                    }
                }
            }
        }

        /// <summary>
        /// Adds only the ids missing from the shared OnlinePlayerList, so repeated calls do not
        /// duplicate entries.
        /// </summary>
        void SendOnlineStatusRequest()
        {
            Handshakenumber++;
            for (int i = 0; i < clanMemberIds.Count; i++)
            {
                if(!SendToDB.Instance.OnlinePlayerList.Contains(clanMemberIds[i]))
                {
                    SendToDB.Instance.OnlinePlayerList.Add(clanMemberIds[i]);
                }
            }
            SendToDB.Instance.UserStatusRequest(Handshakenumber.ToString());
        }

        public void SetClanMemberInList(string jsonData)
        {
            // Replies that arrive while the panel is inactive are dropped, because OnDisable has
            // already cleared the rows.
            if(!gameObject.activeInHierarchy)
            {
                return;
            }
            var users = JsonConvert.DeserializeObject<TopClanMemberParser.TopClanMember[]>(jsonData);
            // The spinner is hidden only when the reply has at least one user.
            if (users.Length > 0)
            {
                loadingPanel.gameObject.SetActive(false);
            }

            for (int i = 0; i < users.Length; i++)
            {
                if (!memberDictionary.ContainsKey(users[i].uid.S))
                {
                    var MClanWarMemberPrefab = Instantiate(myClanWarMemberPrefab, content, false) as GameObject;

                    currentMemberList.Add(MClanWarMemberPrefab);

                    // The count is read before this user's id is added. While fewer than 3 ids are
                    // known, only the owner sees quick fetch. At 3 or more the button is hidden
                    // and QuickText is left as it was.
                    if (clanMemberIds.Count < 3)
                    {
                        if (server.ClanManager.Instance.MyClanId == UserProfileInfo.UID)
                        {
                            QuickText.gameObject.SetActive(true);
                            QuickFetchButton.gameObject.SetActive(true);
                        }
                        else
                        {
                            QuickText.gameObject.SetActive(false);
                            QuickFetchButton.gameObject.SetActive(false);
                        }
                    }
                    else
                    {
                        QuickFetchButton.gameObject.SetActive(false);
                    }

                    if (!clanMemberIds.Contains(users[i].uid.S))
                    {
                        clanMemberIds.Add(users[i].uid.S);
                    }

                    var memberPrefab = MClanWarMemberPrefab.GetComponent<ClanWarMemberPrefab>();
                    memberPrefab.memberClanid = server.ClanManager.Instance.MyClanId;
                    memberPrefab.memberid = users[i].uid.S;
                    memberPrefab.memberName = users[i].uname.S;
                    // The rank is the position in the reply array, counted even for skipped uids.
                    // For example, if users[0] already has a row, a new users[1] is ranked "2".
                    memberPrefab.memberRank = (i + 1).ToString();
                    memberPrefab.memberKills = users[i].kills.N;
                    memberPrefab.memberDeath = users[i].death.N;
                    memberPrefab.memberRoundWon = users[i].roundwin.N;
                    memberPrefab.SetUserData();

                    // Only the owner can kick, so only the owner's rows show the kick button.
                    if (server.ClanManager.Instance.MyClanId == UserProfileInfo.UID)
                    {
                        memberPrefab.KickButton.gameObject.SetActive(true);
                    }
                    else
                    {
                        memberPrefab.KickButton.gameObject.SetActive(false);
                    }

                    // The row is named by uid, and KickPlayer matches rows by this name.
                    MClanWarMemberPrefab.name = users[i].uid.S;
                    memberDictionary.Add(users[i].uid.S, MClanWarMemberPrefab);
                }
            }
            // Sent after every reply, even an empty one, so each reply invalidates earlier status
            // answers.
            SendOnlineStatusRequest();
        }

        /// <summary>
        /// Only the Hours, Minutes and Seconds components are used, so days are dropped. Each is
        /// padded to two digits, so "1.02:05:09" shows as "War Start In : 02:05:09". TimeSpan.Parse
        /// throws on text it cannot read.
        /// </summary>
        public void SetWarTimerTextInUI(string time)
        {
            var date = TimeSpan.Parse(time);
            var houronly = date.Hours;
            var minuteonly = date.Minutes;
            var secondsonly = date.Seconds;
            string hours = null;
            string minutes = null;
            string seconds = null;

            if (houronly < 10)
            {
                hours = "0" + houronly.ToString();
            }
            else
            {
                hours = houronly.ToString();
            }

            if (minuteonly < 10)
            {
                minutes = "0" + minuteonly.ToString();
            }
            else
            {
                minutes = minuteonly.ToString();
            }

            if (secondsonly < 10)
            {
                seconds = "0" + secondsonly.ToString();
            }
            else
            {
                seconds = secondsonly.ToString();
            }
            warTimerText.text = "War Start In : " + hours + ":" + minutes + ":" + seconds;
        }

        /// <summary>
        /// The presence of the ClanStartTime PlayerPrefs key counts as a scheduled war, which shows
        /// the timer and locks Ready. Without the key, Ready is unlocked and the owner rules decide
        /// the timer text.
        /// </summary>
        public void CheckForClanTimerExistance()
        {
            if(PlayerPrefs.HasKey("ClanStartTime"))
            {
                DebugHelper.Log("War Timer On");
                warTimerText.gameObject.SetActive(true);
                ReadytoWarButton.interactable = false;
            }
            else
            {
                ReadytoWarButton.interactable = true;
                CheckForWarOwner();
            }
        }

        /// <summary>
        /// Acts only when the handshake string matches exactly and isopen is the exact string
        /// "true". This method only ever turns the online image on, and a fresh row comes from
        /// rebuilding the list.
        /// </summary>
        public void SetMemberOnlineStatus(string uid,string handshake,string isopen)
        {
            string HandshakeString = Handshakenumber.ToString();

            if (string.Equals(HandshakeString, handshake) && isopen == "true")
            {
                DebugHelper.Log("Match Handshake...");
                if (memberDictionary.ContainsKey(uid))
                {
                    GameObject clanWarPrefab = memberDictionary[uid] as GameObject;
                    DebugHelper.Log("Match Object Found...");

                    ClanWarMemberPrefab MemberPrefab = clanWarPrefab.GetComponent<ClanWarMemberPrefab>();
                    MemberPrefab.OnlineStatusImage.gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Clears the rows by running the same steps as OnDisable without disabling the panel.
        /// </summary>
        public void ResetMemberList()
        {
            OnDisable();
        }

        /// <summary>
        /// Removes the id and destroys rows whose name equals the uid. It then resets the whole
        /// list, so the remaining rows are destroyed too until the next fill.
        /// </summary>
        public void KickPlayer(string memberid)
        {
            if(clanMemberIds.Contains(memberid))
            {
                DebugHelper.Log("Remove Clan Member Id...");
                clanMemberIds.Remove(memberid);
            }

            if (memberDictionary.ContainsKey(memberid))
            {
                GameObject clanWarPrefab = memberDictionary[memberid] as GameObject;
                DebugHelper.Log("Obj Name:" + clanWarPrefab.name);

                for (int i = 0; i < currentMemberList.Count; i++)
                {
                    if(currentMemberList[i].name == clanWarPrefab.name)
                    {
                        Destroy(currentMemberList[i]);
                        currentMemberList.Remove(currentMemberList[i]);
                    }
                }

                memberDictionary.Remove(memberid);
            }
            ResetMemberList();
        }

         /// <summary>
         /// A uid is added only while fewer than 4 ids are known. Once 3 or more are known, the
         /// button label is reset and quick fetch is stopped. For example, 2 ids plus a new uid
         /// gives 3, which stops fetching. The list is then cleared and the clan data is requested
         /// again.
         /// </summary>
         public void CheckForMemberWhenQuickFetchingPlayer(string uid)
        {
            if(clanMemberIds.Count < 4)
            {
                if(!clanMemberIds.Contains(uid))
                {
                    clanMemberIds.Add(uid);
                }
            }
            if(clanMemberIds.Count >= 3)
            {
                QuickFetchButton.gameObject.transform.GetChild(0).GetComponent<Text>().text = "Fetch Players";
                server.ClanManager.Instance.StopQuickFetch(server.ClanManager.Instance.MyClanId);
            }
            ResetMemberList();

            if (!string.IsNullOrEmpty(server.ClanManager.Instance.MyClanId))
            {

                server.ClanManager.Instance.GetClanData(server.ClanManager.Instance.MyClanId);
            }
        }

        /// <summary>
        /// The room is created by a coroutine so it runs at least one frame later.
        /// </summary>
        public void StartWarRoom(string roomname)
        {
            StartCoroutine(Coroutine_StartWarRoomCreate(roomname));
        }

        /// <summary>
        /// Counts rows whose online image is active in the hierarchy and compares the count with
        /// clanMemberIds. For example, 3 online rows against 4 ids returns false.
        /// </summary>
        bool IsAllMemberOnlineInClanWar()
        {
            int counter = 0;
            for(int i=0;i< currentMemberList.Count;i++)
            {
                var MClanWarMemberPrefab = currentMemberList[i];
                ClanWarMemberPrefab MemberPrefab = MClanWarMemberPrefab.GetComponent<ClanWarMemberPrefab>();
                if (MemberPrefab.OnlineStatusImage.gameObject.activeInHierarchy)
                {
                    counter++;
                }
            }
            if(counter == clanMemberIds.Count)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Both branches create the room only if Photon is connected and in the lobby. The
        /// non-owner path waits one extra frame first. If the check fails, the coroutine simply
        /// ends without retrying.
        /// </summary>
        IEnumerator Coroutine_StartWarRoomCreate(string roomname)
        {
            yield return null;
            if(roomname.StartsWith(server.ClanManager.Instance.MyClanId) && server.ClanManager.Instance.MyClanId == UserProfileInfo.UID)
            {
                if (PhotonNetwork.connected && PhotonNetwork.insideLobby)
                {
                    com.clans.photon.NetworkManager.Instance.CreateClanRoom(roomname);
                    yield break;
                }
            }
            else
            {
                yield return null;
                if (PhotonNetwork.connected && PhotonNetwork.insideLobby)
                {
                    com.clans.photon.NetworkManager.Instance.CreateClanRoom(roomname);
                    yield break;
                }
            }
        }

        /// <summary>
        /// The war starts only when every known member shows online and the player is in a clan.
        /// Otherwise the click does nothing.
        /// </summary>
        public void OnStartWarButtonClicked()
        {
            if (IsAllMemberOnlineInClanWar())
            {
                if (server.ClanManager.Instance.isInClan())
                {
                    server.ClanManager.Instance.StartWar(server.ClanManager.Instance.MyClanId);
                }
            }
            else
            {
            }
        }

        public void WarMatching()
        {
            if (server.ClanManager.Instance.isInClan())
            {
                server.ClanManager.Instance.StartWarMatching();
            }
        }

        /// <summary>
        /// The dropdown captions are parsed as integers, and int.Parse throws on a non-numeric
        /// caption. At least one member id is required.
        /// </summary>
        public void OnSetTimerButtonClicked()
        {
            if(clanMemberIds.Count > 0)
            {
                if (server.ClanManager.Instance.isInClan())
                {
                    var hour = int.Parse(hourDropdown.captionText.text);
                    var minutes = int.Parse(minuteDropdown.captionText.text);
                    ClanTimer.Instance.SetClanWarTimers(hour,minutes);
                }
            }
            else
            {
            }
        }

        /// <summary>
        /// The fetch state is read from the button label. Starting a fetch locks Ready and Start.
        /// Stopping it unlocks them and requests members again. ResetMemberList runs last in both
        /// cases, so rows are cleared and the spinner shows until the next reply fills the list.
        /// </summary>
        public void OnQuickFetchButtonClicked()
        {
            if (server.ClanManager.Instance.isInClan())
            {
                if (QuickFetchButton.gameObject.transform.GetChild(0).GetComponent<Text>().text == "Fetch Players")
                {
                    ReadytoWarButton.interactable = false;
                    StartWarButton.interactable = false;
                    QuickFetchButton.gameObject.transform.GetChild(0).GetComponent<Text>().text = "Stop Fetching...";
                    server.ClanManager.Instance.QuickFetch(server.ClanManager.Instance.MyClanId);
                }
                else
                {
                    QuickFetchButton.gameObject.transform.GetChild(0).GetComponent<Text>().text = "Fetch Players";
                    ReadytoWarButton.interactable = true;
                    StartWarButton.interactable = true;
                    server.ClanManager.Instance.StopQuickFetch(server.ClanManager.Instance.MyClanId);
                    loadingPanel.gameObject.SetActive(false);
                    SendMemberRequest();
                }
                ResetMemberList();
            }
        }

        /// <summary>
        /// Only the owner swaps Ready for Start. Everyone's list is cleared and, if ids are known,
        /// requested again.
        /// </summary>
        public void OnReadyToWarButtonClicked()
        {
            if(server.ClanManager.Instance.MyClanId == UserProfileInfo.UID)
            {
                ReadytoWarButton.gameObject.SetActive(false);
                StartWarButton.gameObject.SetActive(true);
            }
            ResetMemberList();

            if (clanMemberIds.Count > 0)
            {
                SendMemberRequest();
            }
        }
    }
}
