/*
 * Connects the game to Firebase Cloud Messaging and turns incoming data messages into game
 * actions. Start waits two frames and makes sure the Firebase dependencies are available. Only
 * then does it register the message and token handlers and subscribe to the Android topic.
 * OnMessageReceived walks the key/value pairs of each message and collects values in fields. It
 * fires an action as soon as all the keys that action needs have been seen: play invitations, clan
 * join, fetch, war start, timer and kick updates, online-status handshakes, and gold or cash
 * grants. OnTokenReceived passes the device token to SendToDB for upload.
 */
using Firebase;
using Firebase.Messaging;
using System;
using System.Collections;
using torrelio.ui.mazemilitia;
using UnityEngine;
using com.clans.server;
using com.clans.support;
using com.clans.UI;
using Firebase.Analytics;
using Firebase.Extensions;

namespace com.ixnenor.mazemilitia
{
    public class FireBaseHandler : MonoBehaviour
    {
        /// <summary>
        /// Only the first Awake sets this; later instances leave it pointing at the first one.
        /// </summary>
        public static FireBaseHandler Instance;
       

        public string Token
        {
            get { return m_Token; }
            set { m_Token = value; }
        }

        #region MonoBehaviour Lifecycle

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            
        }

        private IEnumerator Start()
        {
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            // _isStartedOnce is static and is set only when initialization finishes. A later Start
            // therefore skips setup once Firebase is ready, but a Start that runs before that
            // point could begin setup again.
            if (_isStartedOnce == false)
            {
                dependencyStatus = FirebaseApp.CheckDependencies();

                if (dependencyStatus != Firebase.DependencyStatus.Available)
                {
                    // FixDependenciesAsync runs in the background, and ContinueWithOnMainThread
                    // brings the continuation back to Unity's main thread. There the status is
                    // checked again, and initialization runs only if it is now Available.
                    Firebase.FirebaseApp.FixDependenciesAsync().ContinueWithOnMainThread(task =>
                    {
                        dependencyStatus = FirebaseApp.CheckDependencies();
                        if (dependencyStatus == Firebase.DependencyStatus.Available)
                        {
                            InitializeFirebase();
                        }
                        else
                        {
                            DebugHelper.LogError("Could not resolve all Firebase dependencies: " + dependencyStatus);
                        }
                    });
                }
                else
                {
                    InitializeFirebase();
                }
            }
        }

        private void InitializeFirebase()
        {
            // Attaching these handlers a second time would deliver each event twice.
            // _isStartedOnce stops a second InitializeFirebase once the first one has completed.
            FirebaseMessaging.MessageReceived += OnMessageReceived;
            FirebaseMessaging.TokenReceived += OnTokenReceived;

            // The PlayerPrefs flag makes the topic subscription happen once per install. If the
            // key is deleted, the next start subscribes again.
            if (PlayerPrefs.GetInt("fireBaseTopic", 0) == 0)
            {
                PlayerPrefs.SetInt("fireBaseTopic", 1);
                FirebaseMessaging.Subscribe(androidtopic);
            }

            UpdateChecker.Instance.GetRemoteData();
            // The started flag is set last, after the handlers and the remote-data fetch are in
            // place.
            _isStartedOnce = true;
        }

        #endregion

        #region FireBaseRegion

        public void OnMessageReceived(object sender, MessageReceivedEventArgs e)
        {
            // Only the underscore fields and the save flag are reset for each message. The other
            // collector fields keep their values across messages until their action fires, so keys
            // split over two messages can still combine.
            _isDataChanged = false;
            _requestType = _clanId = _uId = _roomName = _clanTimer = _kickme = null;
            // The checks sit inside the loop and run after every pair. An action fires on the pair
            // that completes its set of keys, whatever order the keys arrive in.
            if (e.Message.Data.Count > 0)
            {
                foreach (var pair in e.Message.Data)
                {
                    DebugHelper.Log("  " + pair.Key + ": " + pair.Value);
                    if (pair.Key == "roomregion")
                    {
                        data = pair.Value;
            
                        if (!string.IsNullOrEmpty(data))
                        {
                            // The value is split on commas, so "room1,eu" gives the room name
                            // "room1" and the region "eu". A value with no comma throws when
                            // parameters[1] is read.
                            string[] parameters = data.Split(',');

                            roomname = parameters[0];
                            // The game mode is derived from the room name through NetworkManager,
                            // so it is set only when a roomregion value arrives.
                            playmode = NetworkManager.Instance.GetGameModeFromRoomName(roomname);
                            region = parameters[1];
                            DebugHelper.Log("Retrieved region in FCM Request : " + region);
                        }
                    }

                    if (pair.Key == "username")
                    {
                        username = pair.Value;

                    }
                    // An invitation needs a room, user, mode and region. Once they are passed to
                    // FBAppRequestReader, all four are cleared for the next invitation.
                    if (!string.IsNullOrEmpty(roomname) && !string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(playmode) && !string.IsNullOrEmpty(region))
                    {
                        FBAppRequestReader.Instance.ReadFCMRequest(roomname,username,playmode,region);
                        roomname = null;
                        username = null;
                        region = null;
                        playmode = null;
                    }

                    if (pair.Key == "req")
                    {
                        _requestType = pair.Value;
                    }
                    if (pair.Key == "clanid")
                    {
                        _clanId = pair.Value;
                    }

                    // The req value gates every clan action that follows, and whichever action
                    // fires first clears it. One message therefore triggers at most one of those
                    // actions. Each action also needs ClanManager to exist.
                    if (!string.IsNullOrEmpty(_requestType) && !string.IsNullOrEmpty(_clanId) && ClanManager.Instance != null)
                    {
                        // Joining stores the clan id, stops the quick-join search for this user,
                        // and then refreshes the header and the panels.
                        ClanManager.Instance.MyClanId = _clanId;

                        ClanManager.Instance.StopQuickJoin(UserProfileInfo.UID);

                        com.clans.UI.UIManager.Instance.clanPanel.headerButtonPanel.CheckForClanJoin();
                        com.clans.UI.UIManager.Instance.clanPanel.ChangeClanPanels(false, true, false, false);

                        com.clans.UI.UIManager.Instance.clanPanel.joinClanPanel.SetQuickJoinButtonText("Quick Join");

                        _clanId = null;
                        _requestType = null;
                        DebugHelper.Log("Quick Join Success From Notification");
                    }
                    if (pair.Key == "uid")
                    {
                        _uId = pair.Value;
                    }
                    if (!string.IsNullOrEmpty(_requestType) && !string.IsNullOrEmpty(_uId) && ClanManager.Instance != null)
                    {
                        com.clans.UI.UIManager.Instance.clanPanel.myClanWarPanel.CheckForMemberWhenQuickFetchingPlayer(_uId);
                        _uId = null;
                        // Clearing uid here does not block the status branch further down, because
                        // on this same pair the later uid check stores the value again.
                        uid = null;
                        _requestType = null;
                        DebugHelper.Log("Quick Fetch Success From Notification");
                    }
                    if (pair.Key == "roomname")
                    {
                        _roomName = pair.Value;
                    }
                    if (!string.IsNullOrEmpty(_requestType) && !string.IsNullOrEmpty(_roomName) && ClanManager.Instance != null)
                    {
                        com.clans.UI.UIManager.Instance.clanPanel.myClanWarPanel.StartWarRoom(_roomName);

                        PlayerPrefs.SetString("ClanRoomname", _roomName);
                        _roomName = null;
                        _requestType = null;
                        DebugHelper.Log("Start War Success From Notification");
                    }
                    if (pair.Key == "clantime")
                    {
                        _clanTimer = pair.Value;
                    }
                    if (!string.IsNullOrEmpty(_requestType) && !string.IsNullOrEmpty(_clanTimer) && ClanManager.Instance != null)
                    {
                        // The timer text is passed to ClanTimer without being parsed; its format
                        // is whatever SetClanTimerFromUniversalTime expects.
                        ClanTimer.Instance.SetClanTimerFromUniversalTime(_clanTimer);
                        _requestType = null;
                        _clanTimer = null;

                        DebugHelper.Log("Clan Timer Success From Notification");
                    }
                    if (pair.Key == "kickme")
                    {
                        _kickme = pair.Value;
                    }
                    if (!string.IsNullOrEmpty(_requestType) && !string.IsNullOrEmpty(_kickme) && ClanManager.Instance != null)
                    {
                        // Any non-empty kickme value counts. The stored clan id is cleared, and
                        // the header and panels are refreshed.
                        ClanManager.Instance.MyClanId = null;

                        com.clans.UI.UIManager.Instance.clanPanel.headerButtonPanel.CheckForClanJoin();
                        com.clans.UI.UIManager.Instance.clanPanel.ChangeClanPanels(true, false, false, false);

                        _requestType = null;
                        _kickme = null;

                        DebugHelper.Log("Kick Me Success From Notification");
                    }

                    if (pair.Key == "usertoken")
                    {
                        usertoken = pair.Value;
                    }

                    if (pair.Key == "handshake")
                    {
                        handshakeValue = pair.Value;
                    }

                    // This is a status probe from another player. The reply goes through
                    // SendToDB.UserStatusResponse, echoing the received token and handshake, with
                    // isopen fixed to "false".
                    if (!string.IsNullOrEmpty(usertoken) && !string.IsNullOrEmpty(handshakeValue))
                    {
                        DebugHelper.Log("Online Status Request Sent to: " + usertoken + " with handshake: " + handshakeValue);
                        SendToDB.Instance.UserStatusResponse(usertoken, handshakeValue, "false");

                        usertoken = null;
                        handshakeValue = null;
                    }

                    //a member's status answer for the clan war panel; room, players and mapid just for information
                    if (pair.Key == "uid")
                    {
                        uid = pair.Value;
                    }

                    if (pair.Key == "handshakenumber")
                    {
                        handshakenumber = pair.Value;
                    }

                    if (pair.Key == "isopen")
                    {
                        isopen = pair.Value;
                    }
                    // Unlike the clan actions, this branch needs no req key, only the three values
                    // and an existing ClanManager.
                    if (!string.IsNullOrEmpty(uid) && !string.IsNullOrEmpty(handshakenumber) && !string.IsNullOrEmpty(isopen) && ClanManager.Instance != null)
                    {
                        com.clans.UI.UIManager.Instance.clanPanel.myClanWarPanel.SetMemberOnlineStatus(uid, handshakenumber, isopen);
                        _uId = null;
                        uid = null;
                        handshakenumber = null;
                        isopen = null;
                    }
                    if (pair.Key == "room")
                    {
                        photonRoomName = pair.Value;
                    }
                    if (pair.Key == "players")
                    {
                        playersCount = pair.Value;
                    }
                    if (pair.Key == "mapid")
                    {
                        mapName = pair.Value;
                    }

                    //notification allows me to receive gold Or cash
                    if (pair.Key == "gold")
                    {
                        gold = pair.Value;
                    }
                    if (pair.Key == "cash")
                    {
                        cash = pair.Value;
                    }


                    // Amounts are applied as soon as each key is seen. If gold arrives first it is
                    // added on its own, and cash is then added on its own pair. GameManager parses
                    // each amount with int.Parse.
                    if (!string.IsNullOrEmpty(gold) && string.IsNullOrEmpty(cash))
                    {
                        _isDataChanged = true;
                        GameManager.SetGameGoldCurrency(gold);
                        gold = null;
                    }

                    if (string.IsNullOrEmpty(gold) && !string.IsNullOrEmpty(cash))
                    {
                        _isDataChanged = true;
                        GameManager.SetGameCashCurrency(cash);
                        cash = null;
                    }

                    if (!string.IsNullOrEmpty(gold) && !string.IsNullOrEmpty(cash))
                    {
                        _isDataChanged = true;
                        GameManager.SetGameCurrency(gold, cash);
                        gold = null;
                        cash = null;
                    }

                }
                // Game data is saved once per message, after all pairs are read, and only if some
                // currency was added.
                if (_isDataChanged)
                {
                    DataManager.Instance.SaveGameData(true);
                }
            }
        }

        public void OnTokenReceived(object sender, TokenReceivedEventArgs token)
        {
            DebugHelper.Log("Received Registration Token: " + token.Token);
            // The token is stored locally and copied to SendToDB. SendToDB's SendUserDataToServer
            // uploads it only when it differs from the copy saved on disk.
            Token = token.Token;
            SendToDB.Instance.fcmToken = token.Token;

        }

        private string m_Token;
        private string _requestType;
        private string _clanId;
        private string _uId;
        private string _roomName;
        private string _clanTimer;
        /// <summary>
        /// For Kick Me From clan if we are not get update from fb
        /// </summary>
        private string _kickme;
        private string usertoken;
        private string handshakeValue;
        private string isopen;
        private string photonRoomName;
        private string playersCount;
        private string mapName;
        private string uid;
        private string handshakenumber;
        private string roomname;
        private string username;
        private string playmode;
       
        #endregion

        private string data;
        private string region;
        private string gold;
        private string cash;
        private string newversion;
        /// <summary>
        /// Because this is static, all instances share it and it survives scene reloads within one
        /// run.
        /// </summary>
        private static bool _isStartedOnce;
        private bool _isDataChanged;

        #region Variables Region

        /// <summary>
        /// This stays unavailable until Start has checked the dependencies.
        /// </summary>
        private Firebase.DependencyStatus dependencyStatus = Firebase.DependencyStatus.UnavailableOther;
        private readonly string androidtopic = "android";
        private readonly string iostopic = "ios";

        #endregion
    }
}
