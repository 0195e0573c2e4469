/*
 * Connects the game's menus and UI to Photon PUN room and lobby events. Joining the lobby shows
 * the online menus, and rooms are created or joined with custom properties. Failed creates are
 * retried, a full room or a disconnect ends in a popup, and a disconnect also returns to the
 * Mainmenu scene. The IsQuickJoin and IsPlay flags decide which UI path OnJoinedLobby and
 * OnJoinedRoom take. One-shot callbacks set by callers are used up by later Photon callbacks. Game
 * start data travels as a serialized string in the "GSD" room property, is read back on join, and
 * is raised through gameStartDataReceived, which NetworkManagerEventRegister hooks up to the
 * gameplay DataManager.
 */
using com.ixnenor.mazemilitia;
using ExitGames.Client.Photon;
using Facebook.Unity;
using torrelio.ui.mazemilitia;
using MovementEffects;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Ixnenor.MazeMilitia.Gameplaycode;

/// <summary>
/// Subscribes the gameplay DataManager's handler to NetworkManager.gameStartDataReceived while this
/// component is enabled, and removes it on disable; both singletons must already exist when
/// OnEnable runs.
/// </summary>
public class NetworkManagerEventRegister : MonoBehaviour
{
    /// <summary>
    /// Set by RegisterMethods; UnRegisterMethods only detaches the handler when this is true.
    /// </summary>
    private bool _registered = false;

    private void RegisterMethods()
    {
        NetworkManager.Instance.gameStartDataReceived += Ixnenor.MazeMilitia.Gameplaycode.DataManager.Instance.OnGameStartDataReceived;
        _registered = true;
    }

    private void UnRegisterMethods()
    {
        if (_registered)
        {
            NetworkManager.Instance.gameStartDataReceived -= Ixnenor.MazeMilitia.Gameplaycode.DataManager.Instance.OnGameStartDataReceived;
        }
    }

    private void OnEnable()
    {
        RegisterMethods();
    }

    private void OnDisable()
    {
        UnRegisterMethods();
    }


}

namespace com.ixnenor.mazemilitia
{

    /// <summary>
    /// Singleton receiver for Photon callbacks; the other online UI code reaches it through
    /// Instance.
    /// </summary>
    public class NetworkManager : Photon.PunBehaviour
    {
        /// <summary>
        /// Used for private rooms, for public rooms outside quick join, and as the JoinRandomRoom
        /// size filter when IsQuickJoin is false.
        /// </summary>
        [Tooltip("The maximum number of players per room. When a room is full, it can't be joined by new players, and so new room will be created")]
        public byte MaxPlayersPerRoom = 5;


        /// <summary>
        /// Assigned when a room is created and set to null when creation fails, before the retry
        /// builds a new name.
        /// </summary>
        private string roomname;
        public string Roomname
        {
            get { return roomname; }
            set { roomname = value; }
        }
        public int totalReadyPlayers = 0;
        public static NetworkManager Instance;
        /// <summary>
        /// One-shot actions: OnJoinedLobby calls each one after setting up the lobby UI and then
        /// clears it.
        /// </summary>
        public Action JoinedButtonAction;
        public Action QuickJoinButtonAction;
        /// <summary>
        /// When true, quick play limits apply: max players and round time come from UpdateChecker,
        /// room visibility follows the remaining time, and OnJoinedRoom goes straight to the game
        /// start process.
        /// </summary>
        [HideInInspector]
        public bool IsQuickJoin = false;
        [HideInInspector]
        public bool gameIsGoingToStartAlreadyCalled = false;
        [HideInInspector]
        public bool isExitedFromOnline = false;
        [HideInInspector]
        public bool IsPlay = false;

        /// <summary>
        /// Raised with the serialized "GSD" string whenever SaveRoomProperty finds it in the joined
        /// room.
        /// </summary>
        public Action<string> gameStartDataReceived;

        /// <summary>
        /// Facebook ids of saved friends, rebuilt on every lobby join for
        /// PhotonNetwork.FindFriends.
        /// </summary>
        string[] _photonFbUserid;
        /// <summary>
        /// Set by JoinRoomBy and used at most once, when a join fails with "Game full".
        /// </summary>
        private Action actionOnRoomfull;

        /// <summary>
        /// Set by LeaveRoom; OnLeftRoom runs it and then clears it.
        /// </summary>
        Action _roomLeftCallback;
        /// <summary>
        /// Set to true by JoinInvitedRoom and set back to false on disconnect.
        /// </summary>
        bool isInvited = false;
        static Action asy;
        /// <summary>
        /// The first instance to wake becomes Instance; later instances keep running but cannot be
        /// reached through it.
        /// </summary>
        private void Awake()
        {
            if (Instance == null)
                Instance = this;
        }

        /// <summary>
        /// Forwards room game data to subscribers; with no subscriber the event is null and nothing
        /// happens.
        /// </summary>
        private void OnGameStartDataReceived(string gameStartData)
        {
            if (gameStartDataReceived != null)
            {
                gameStartDataReceived(gameStartData);
            }
        }

        public override void OnConnectedToPhoton()
        {
        }

        /// <summary>
        /// MEC coroutine that polls once per frame until the player prefab is loaded. It then hides
        /// the loading screen only when neither quick join nor play is running, so those paths keep
        /// it up.
        /// </summary>
        IEnumerator<float> WaitTillPrefabLoads()
        {
            while (!PrefabManager.Instance.playerPrefabLoaded)
            {
                yield return 0f;
            }
            if (!IsQuickJoin && !IsPlay)
            {
                DebugHelper.Log("Quick join pan nathi ane join pan nathi etle loading screen bandh karu chu");
                StartScreenUIManager.Instance.EnableLoadingScreen(false);
            }
        }


        /// <summary>
        /// Runs the pending leave callback and then clears it, so each LeaveRoom call fires its
        /// callback at most once.
        /// </summary>
        public override void OnLeftRoom()
        {
            DebugHelper.Log("Left Room SuccessFully");
            OnRoomLeft();
            _roomLeftCallback = null;
        }

        /// <summary>
        /// Retries with the same room type. Create methods build the name from the current time, so
        /// the retry gets a new name. Any room type other than private or public is not retried.
        /// </summary>
        public override void OnPhotonCreateRoomFailed(object[] codeAndMsg)
        {
            //Reset RoomName And Properties

            Roomname = null;
            if (GameManager.Instance.roomtype == RoomType.Private)
            {
                CreatePrivateRoom();
            }
            else if (GameManager.Instance.roomtype == RoomType.Public)
            {
                CreatePublicRoom();
            }
        }

        /// <summary>
        /// Drops the saved private room name on any join failure. codeAndMsg[1] is read as the
        /// failure message, so the array needs at least two entries.
        /// </summary>
        public override void OnPhotonJoinRoomFailed(object[] codeAndMsg)
        {
            DebugHelper.Log("Join Room Failed");
            for (int i = 0; i < codeAndMsg.Length; i++)
            {
                DebugHelper.Log(codeAndMsg[i]);
            }
            if (PlayerPrefs.HasKey("PrivateRoomname"))
            {
                PlayerPrefs.DeleteKey("PrivateRoomname");
            }

            if (!string.IsNullOrEmpty(codeAndMsg[1].ToString()))
            {
                if (codeAndMsg[1].ToString() == "Game full")
                {
                    if (actionOnRoomfull != null)
                    {
                        // The field is copied and cleared before the call, so a callback that
                        // calls JoinRoomBy again keeps its new action.
                        Action roomFullCallback = actionOnRoomfull;
                        actionOnRoomfull = null;
                        roomFullCallback();
                    }
                    MainMenuManager.Instance.popupPanel1.SetAtlasPopupValue("Room Full...", null, true, false, false, false, "OK");
                    // DisconnectPhoton sets isExitedFromOnline, so OnDisconnectedFromPhoton skips
                    // its "server disconnected" popup and only the room-full popup shows.
                    DisconnectPhoton();
                }
            }
        }

        public override void OnCreatedRoom()
        {
        }

        /// <summary>
        /// PhotonLauncher turns on autoJoinLobby, so this runs after every connect. It starts the
        /// friend lookup, sets the nickname and switches the main menu panels. Outside quick join
        /// and play it also shows the create/join panel and waits for the prefab to load.
        /// </summary>
        public override void OnJoinedLobby()
        {
            SendFriendsStatusRequestToPhoton();
            SetPlayerName(torrelio.ui.mazemilitia.DataManager.Instance.Gamedata.playerProfile.playerName);
            if (!MainMenuManager.Instance.scoreboardPanel.gameObject.activeInHierarchy)
                MainMenuManager.Instance.OnlineMultiplayerButtonFader();
            MainMenuManager.Instance.DisableInUi();
            if (!IsQuickJoin && !IsPlay)
            {
                MovementEffects.Timing.RunCoroutine(WaitTillPrefabLoads());

                UIManager.Instance.online_CreateJoinPanel.EnableInUi();
                UIManager.Instance.online_CreateJoinPanel.createButton.interactable = true;
            }
            MainMenuManager.Instance.mainmenuPanels[0].SetActive(true);
            MainMenuManager.Instance.mainmenuPanels[1].SetActive(false);
            MainMenuManager.Instance.background.gameObject.SetActive(false);
            MainMenuManager.Instance.backgroundPartical.SetActive(false);


            // Pending button actions run only after the lobby UI is set up, so they act on the
            // final panel state.
            if (JoinedButtonAction != null)
            {
                JoinedButtonAction();
                JoinedButtonAction = null;
            }
            if (QuickJoinButtonAction != null)
            {
                QuickJoinButtonAction();
                QuickJoinButtonAction = null;
            }
        }

        public override void OnLeftLobby()
        {
        }

        /// <summary>
        /// Hides every online panel and the loading screen so the player is left on the menu after
        /// a failed connect.
        /// </summary>
        public override void OnFailedToConnectToPhoton(DisconnectCause cause)
        {
            DebugHelper.Log("Failed Connection to Master Server : " + cause.ToString());
            UIManager.Instance.online_CreateJoinPanel.DisableInUi();
            UIManager.Instance.online_GameDataSetPanel.gameObject.SetActive(false);
            UIManager.Instance.online_InviteFriendListPanel.gameObject.SetActive(false);
            UIManager.Instance.online_playerListPanel.gameObject.SetActive(false);
            UIManager.Instance.online_JoinPopupPanel.gameObject.SetActive(false);
            UIManager.Instance.online_TeamSelectionPanel.gameObject.SetActive(false);
            StartGameUI.Instance.EnableLoadingScreen(false, null, 0.5f, 0.5f);
        }

        /// <summary>
        /// Runs on every disconnect, whether expected or not. It shows the loading screen, unloads
        /// the online maze scene if it is active and loads Mainmenu.
        /// </summary>
        public override void OnDisconnectedFromPhoton()
        {
            //In Case We Have Omitted Other Scene Unloading From the start because of connection fail macanism
            SceneManager.sceneLoaded += LoadScene;
            // Both handlers unsubscribe themselves when they fire, so each runs once per
            // disconnect.
            SceneManager.sceneUnloaded += UnloadScene;
            StartScreenUIManager.Instance.EnableLoadingScreen(true, null, 0.1f, 2f);
            StartCoroutine(AsyncCoroutine());

            MainMenuManager.Instance.Trahimam();
            isInvited = false;
            // The popup shows only when the disconnect was not asked for through DisconnectPhoton.
            if (!isExitedFromOnline)
            {
                MainMenuManager.Instance.popupPanel1.SetAtlasPopupValue("Server disconnected. It requires high speed internet connection.", null, true, false, false, false, "OK");
                MainMenuManager.Instance.popupPanel1.OpenPopup(applyAnimation: false);
            }
            // Cleared here so the next unexpected disconnect shows the popup again.
            isExitedFromOnline = false;
            if (MainMenuManager.Instance)
                MainMenuManager.Instance.inGamePlayui.OnDisconnected();
        }


        /// <summary>
        /// The online scene is named Mazename plus "Online", so a Mazename of "DesertMaze" checks
        /// for "DesertMazeOnline". Mainmenu is loaded after the unload finishes, or at once when
        /// the active scene is a different one.
        /// </summary>
        IEnumerator AsyncCoroutine()
        {
            if (SceneManager.GetActiveScene().name == (GameManager.Instance.Mazename + "Online"))
            {
                AsyncOperation sync = SceneManager.UnloadSceneAsync(GameManager.Instance.Mazename + "Online");
                yield return sync;
            }
            Utility.LoadScene("Mainmenu");
            yield return null;
        }

        /// <summary>
        /// Subscribes after starting the load; LoadScene then hides the loading screen one second
        /// after Mainmenu loads.
        /// </summary>
        public void LoadMainMeunScene()
        {
            Utility.LoadScene("Mainmenu");
            SceneManager.sceneLoaded += LoadScene;
        }

        /// <summary>
        /// Waits one second after a scene load, then hides the loading panel if it is still
        /// showing.
        /// </summary>
        IEnumerator WaitForSceneLoaded()
        {
            yield return new WaitForSeconds(1);
            if (StartScreenUIManager.Instance.loadingPanel.gameObject.activeInHierarchy)
            {
                StartScreenUIManager.Instance.EnableLoadingScreen(false, null, 0f, 0f);
            }

        }

        /// <summary>
        /// Removes itself first, so it fires for one scene load per subscription.
        /// </summary>
        void LoadScene(Scene s, LoadSceneMode mode)
        {
            SceneManager.sceneLoaded -= LoadScene;
            StartCoroutine(WaitForSceneLoaded());
        }
        /// <summary>
        /// Only detaches itself; scene unloads need no other handling here.
        /// </summary>
        void UnloadScene(Scene s)
        {
            SceneManager.sceneUnloaded -= UnloadScene;
        }

        /// <summary>
        /// If In Private Mode Then Who is First to join Should Be the Master and then he Should Wait Untin All Joins The RooM
        /// if 10 Players then there has to be to colour set and for 5 players there needs to be only 3 Colours
        /// NOw If someone exits and Becomes the Master Client Then that has to be known to all players ---- callaback
        /// </summary>
        public override void OnJoinedRoom()
        {
            DebugHelper.Log("Joined room");
            // Cleared on every join so the start sequence can run again in the new room.
            gameIsGoingToStartAlreadyCalled = false;
            // Runs before the UI switch, so Mazename and the game start data come from the room
            // before any panel reads them.
            SaveRoomProperty();
            UIManager.Instance.online_ModeSelectPanel.gameObject.SetActive(false);
            UIManager.Instance.online_CreateJoinPanel.DisableInUi();
            UIManager.Instance.online_GameDataSetPanel.gameObject.SetActive(false);
            UIManager.Instance.online_InviteFriendListPanel.gameObject.SetActive(false);
            UIManager.Instance.online_JoinPopupPanel.gameObject.SetActive(false);
            UIManager.Instance.online_TeamSelectionPanel.gameObject.SetActive(false);
            MainMenuManager.Instance.inGamePlayui.gameObject.SetActive(false);
            // Turned off while in a room so a second room cannot be created; OnJoinedLobby turns
            // it back on.
            UIManager.Instance.online_CreateJoinPanel.createButton.interactable = false;
            //if Not QuickPlay
            if (!IsQuickJoin)
            {
                if (!IsPlay)
                {
                    DebugHelper.Log("Jo tame join na karyu hoy ane quickjoin ma pan na hoy to");
                    // If the room has fewer players than the player list panel needs to start, a
                    // private room's master gets the invite list and everyone else gets the
                    // waiting list. If enough players are in, the waiting list shows.
                    if ((GetNumberofPlayerInRoom() < UIManager.Instance.online_playerListPanel.MinPlayerTostartGame))
                    {
                        if (GameManager.Instance.roomtype == RoomType.Private)
                        {
                            DebugHelper.Log("Jo me private room create kareli hoy to mane invite friend nu list batavo");
                            // In a private room the master client is the player who created it,
                            // since the creator joins first.
                            if (PhotonNetwork.isMasterClient)
                            {
                                // Opens the invite list once the fade finishes.
                                ScreenFader.Instance.StartFadeInOut(0.1f, 0.5f, null, () =>
                                {
                                    UIManager.Instance.online_InviteFriendListPanel.gameObject.SetActive(true);
                                });
                            }
                            else
                            {
                                DebugHelper.Log("Bhai mane invite karelo che bhaibadhe mane jagya apo list ma ane wait karva do");
                                UIManager.Instance.online_playerListPanel.OnEnableInUI();
                                if (PhotonNetwork.player.IsLocal)
                                {
                                    DebugHelper.Log("Setting not ready from OnJoined room in else  <<<<<<<<--------------");
                                    SetCustomPlayerProperties(PhotonNetwork.player);
                                }
                            }
                        }
                        else
                        {
                            //This is to Check if Mode Is Public But No Enough Player is there to start the Game for him so that he can wait in the room.
                            DebugHelper.Log("Room private nathi pan pura players pan nathi avya");
                            UIManager.Instance.online_playerListPanel.OnEnableInUI();
                            if (PhotonNetwork.player.IsLocal)
                            {
                                DebugHelper.Log("Setting not ready from OnJoined room in else  <<<<<<<<--------------");
                                SetCustomPlayerProperties(PhotonNetwork.player);
                            }

                        }
                        if (PhotonNetwork.player.IsLocal)
                        {
                            SetCustomPlayerProperties(PhotonNetwork.player);
                        }
                    }
                    else
                    {
                        //Mainly this he joined public room and enough players have Joined and this also contains owner itself
                        DebugHelper.Log("public create kareli room ma no of players min players karta vadhare che");
                        UIManager.Instance.online_playerListPanel.OnEnableInUI();
                        if (PhotonNetwork.player.IsLocal)
                            SetCustomPlayerProperties(PhotonNetwork.player);
                    }

                }
                else
                {
                    // Play path: show the waiting list and publish this player's properties
                    // without checking the player count.
                    DebugHelper.Log("me to join karelu che");
                    UIManager.Instance.online_playerListPanel.OnEnableInUI();
                    SetCustomPlayerProperties(PhotonNetwork.player);
                }

            }
            else
            {
                // Quick join goes straight to the start process with no waiting list.
                DebugHelper.Log("I am In Quick Join");
                SetCustomPlayerProperties(PhotonNetwork.player);
                UIManager.Instance.online_playerListPanel.ForGameStartProcess();
            }
        }


        #region QuickJoinMethod
        /// <summary>
        /// A random join failure always ends in a new public room. In quick join or play, a maze is
        /// picked first. SetRoomProperties does nothing outside a room, so the pick only changes
        /// GameManager.Mazename, which SetRoomProperty adds to the new room when the maze filter is
        /// on.
        /// </summary>
        public override void OnPhotonRandomJoinFailed(object[] codeAndMsg)
        {
            if (IsQuickJoin || IsPlay)
            {
                SetRandomMazeWhileQuickJoin();

            }
            CreatePublicRoom();

        }

        public override void OnConnectedToMaster()
        {
        }

        public override void OnReceivedRoomListUpdate()
        {
        }
        public override void OnPhotonCustomRoomPropertiesChanged(ExitGames.Client.Photon.Hashtable propertiesThatChanged)
        {
        }

        public override void OnCustomAuthenticationFailed(string debugMessage)
        {
        }

        public override void OnCustomAuthenticationResponse(Dictionary<string, object> data)
        {
        }
        #endregion QuickJoinMethod
        #region SaveRoomProperties

        /// <summary>
        /// Copies the "maze" and "GSD" room properties into local state; does nothing when not in a
        /// room.
        /// </summary>
        public void SaveRoomProperty()
        {
            if (PhotonNetwork.inRoom)
            {
                Room currentroom = PhotonNetwork.room;
                if (currentroom.CustomProperties.ContainsKey("maze"))
                {
                    GameManager.Instance.Mazename = currentroom.CustomProperties["maze"].ToString();
                }
                if (currentroom.CustomProperties.ContainsKey("GSD"))
                {
                    OnGameStartDataReceived(currentroom.CustomProperties["GSD"].ToString());
                }
            }
        }
        #endregion SaveRoomProperties
        #region SettingRoomProperties

        /// <summary>
        /// Builds a new room's starting properties. Only "gm" is exposed to the lobby, so random
        /// joins match on game mode alone. RT stores the round time in seconds, so 5 minutes
        /// becomes 300.
        /// </summary>
        private ExitGames.Client.Photon.Hashtable SetRoomProperty()
        {
            ExitGames.Client.Photon.Hashtable customRoomProperty = new ExitGames.Client.Photon.Hashtable()
            {
                { "gm", UIManager.Instance.online_ModeSelectPanel.CurrentGamemode },
                { "maxsp", "true" }
            };

            // Quick join takes the round time from UpdateChecker before serializing, so both RT
            // and GSD carry it.
            if (IsQuickJoin)
            {
                Ixnenor.MazeMilitia.Gameplaycode.DataManager.Instance.gameStartData.RoundTime = UpdateChecker.Instance.QuickPlayRoundTime;
            }
            DebugHelper.Log("Setting Round time from NetworkManager when setting property : " + Ixnenor.MazeMilitia.Gameplaycode.DataManager.Instance.gameStartData.RoundTime);
            customRoomProperty.Add("RT", Ixnenor.MazeMilitia.Gameplaycode.DataManager.Instance.gameStartData.RoundTime * 60);
            customRoomProperty.Add("RP", 0);
            customRoomProperty.Add("IGS", false); //Is game started
            customRoomProperty.Add("MPR", false);//Is max players reached                                                             
            if (GameManager.Instance.isMazeFilterEnable)
            {
                customRoomProperty.Add("maze", GameManager.Instance.Mazename);
            }
            customRoomProperty.Add("GSD", Ixnenor.MazeMilitia.Gameplaycode.DataManager.Instance.gameStartData.SerializeGameStartData());
            return customRoomProperty;
        }

        /// <summary>
        /// Picks one id from the comma-separated remote sequence and matches it against the maze
        /// enum's integer values. For "2,5,7" one entry is picked; if its value is not in the enum,
        /// a random enum value is returned. Convert.ToInt32 throws on a non-numeric entry.
        /// </summary>
        private string GetRandomMazeName(bool considerRemoteSequence = true)
        {

            Array mazes = Enum.GetValues(GameManager.Instance.mazeType.GetType());
            if (considerRemoteSequence)
            {
                string sequence = UpdateChecker.Instance.QuickPlayMapSequence;
                string[] sequenceSplit = sequence.Split(',');
                if (sequenceSplit.Length > 0)
                {
                    // Split always returns at least one element, so this picks an index from 0 to
                    // Length-1.
                    sequence = sequenceSplit[UnityEngine.Random.Range(0, sequenceSplit.Length)];
                }
                int mapIndex = Convert.ToInt32(sequence);
                for (int i = 0; i < mazes.Length; i++)
                {
                    // The cast to int requires the maze enum's underlying type to be int.
                    if (mapIndex == ((int)mazes.GetValue(i)))
                    {
                        return mazes.GetValue(i).ToString();
                    }
                }
                return mazes.GetValue(UnityEngine.Random.Range(0, mazes.Length)).ToString();
            }
            else
            {
                return mazes.GetValue(UnityEngine.Random.Range(0, mazes.Length)).ToString();
            }
        }

        /// <summary>
        /// Sets GameManager.Mazename to a random maze in title case with "Maze" added, so "FOREST"
        /// becomes "ForestMaze". The empty check guards the charArray[0] access.
        /// </summary>
        private void SetRandomMazeWhileQuickJoin()
        {
            string randomMazeChoosenName = GetRandomMazeName();
            if (!string.IsNullOrEmpty(randomMazeChoosenName))
            {
                string finalMazeName = string.Empty;//to Convert it into Title case  
                char[] charArray = randomMazeChoosenName.ToLower().ToCharArray();
                charArray[0] = char.ToUpper(charArray[0]);
                finalMazeName = new string(charArray) + "Maze";

                GameManager.Instance.Mazename = finalMazeName;

                DebugHelper.Log("maze Choosen for Game play is : " + finalMazeName);
                // Only writes when already in a room that holds "GSD"; otherwise only the local
                // maze name changes.
                SetRoomProperties();
            }
        }
        #endregion SettingRoomProperties

        #region Process Find FriendList while Connecting to master
        /// <summary>
        /// Runs only when logged in to Facebook and a saved friends file exists. It loads the
        /// friend ids into _photonFbUserid and asks Photon for their online status.
        /// </summary>
        public void SendFriendsStatusRequestToPhoton()
        {
            if (FB.IsLoggedIn)
            {
                FBFriendsData FriendsData = null;
                if (FBFriendsData.IsFileExists())
                {
                    FriendsData = FBFriendsData.Load();
                    _photonFbUserid = new string[FriendsData.Friends.Length];
                    for (int i = 0; i < FriendsData.Friends.Length; i++)
                    {
                        _photonFbUserid[i] = FriendsData.Friends[i].FId;
                    }
                    FriendListsFind(_photonFbUserid);

                }
            }
        }
        public void FriendListsFind(string[] _photonFriendsId)
        {
            if (_photonFriendsId != null)
            {
                PhotonNetwork.FindFriends(_photonFriendsId);

            }
        }
        #endregion Process Find FriendList while Connecting to master

        #region PublicAndExtraFunctions
        public RoomInfo[] GetRoomList()
        {
            return PhotonNetwork.GetRoomList();
        }

        public PhotonPlayer[] GetPlayerList()
        {
            return PhotonNetwork.playerList;
        }
        #endregion PublicAndExtraFunctions
        /// <summary>
        /// Counts every player in the current room, the local player included.
        /// </summary>
        public int GetNumberofPlayerInRoom()
        {
            return PhotonNetwork.playerList.Length;
        }

        /// <summary>
        /// The join is only sent for a non-empty name, but a non-null action is stored either way,
        /// for a "Game full" failure.
        /// </summary>
        public void JoinRoomBy(string roomname, Action action)
        {
            if (!string.IsNullOrEmpty(roomname))
            {
                PhotonNetwork.JoinRoom(roomname);
            }
            if (action != null)
            {
                actionOnRoomfull = action;
            }
        }
        /// <summary>
        /// A null or empty name is replaced by a single space, so the nickname is never empty.
        /// </summary>
        public void SetPlayerName(string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                PhotonNetwork.playerName = value;
            }
            else
            {
                PhotonNetwork.playerName = " ";
            }
        }

        //Join to Common gameRoom having both private and public room
        /// <summary>
        /// Joining to Common Game Room...
        /// </summary>
        public void JoinRandomRoom()
        {
            // The max players filter matches the value CreatePublicRoom uses in the same mode.
            // When no room matches, OnPhotonRandomJoinFailed creates one that later searches will
            // match.
            ExitGames.Client.Photon.Hashtable expectedCustomRoomProperties = new ExitGames.Client.Photon.Hashtable();
            DebugHelper.Log("Current Game Mode to join : " + UIManager.Instance.online_ModeSelectPanel.CurrentGamemode);
            expectedCustomRoomProperties.Add("gm", UIManager.Instance.online_ModeSelectPanel.CurrentGamemode);
            PhotonNetwork.JoinRandomRoom(expectedCustomRoomProperties, IsQuickJoin ? (byte)UpdateChecker.Instance.QuickPlayMaxPlayers : MaxPlayersPerRoom);
        }

        /// <summary>
        /// Runs the callback passed to the last LeaveRoom call, if one was given.
        /// </summary>
        void OnRoomLeft()
        {
            if (_roomLeftCallback != null)
            {
                _roomLeftCallback();
            }

        }

        /// <summary>
        /// Leaves the current room without a callback after a delay of 2, passed to InvokeAction.
        /// </summary>
        public void JoinAnotherRoom()
        {
            this.InvokeAction(() => LeaveRoom(null), 2);
        }


        /// <summary>
        /// Only acts once the player is out of a room. Behind the loading screen it unloads the
        /// active scene, resets the scoreboard and player list, forces quick join, then waits for
        /// the lobby and joins a random room.
        /// </summary>
        public void OtherRoomJoinProcess()
        {
            if (!PhotonNetwork.inRoom)
            {
                StartScreenUIManager.Instance.EnableLoadingScreen(true, null, 0.5f, 0.5f, () =>
                {
                    SceneManager.UnloadSceneAsync(SceneManager.GetActiveScene().name);
                    DebugHelper.Log("Game End process from Join othe room Process");
                    MainMenuManager.Instance.scoreboardPanel.gameObject.SetActive(false);
                    UIManager.Instance.online_playerListPanel.ForGameEndProcess();
                    IsQuickJoin = true;
                    MovementEffects.Timing.RunCoroutine(JoinRoomOnLobbyJoined());
                });
            }

        }
        /// <summary>
        /// After leaving a room the client returns to the lobby on its own, so this polls every
        /// other yield until insideLobby is true before searching.
        /// </summary>
        IEnumerator<float> JoinRoomOnLobbyJoined()
        {
            while (!PhotonNetwork.insideLobby)
            {
                yield return 0;
                yield return 0;
            }
            JoinRandomRoom();
        }

        /// <summary>
        /// Replaces any callback still pending from an earlier call.
        /// </summary>
        public void LeaveRoom(Action roomLeftCallback = null)
        {
            _roomLeftCallback = roomLeftCallback;
            PhotonNetwork.LeaveRoom();
        }
        public void DisconnectPhoton()
        {
            // Set even when not connected, so a later disconnect shows no popup.
            isExitedFromOnline = true;
            if (PhotonNetwork.connected)
            {
                PhotonNetwork.Disconnect();
            }
        }

        /// <summary>
        /// Room names end with the game mode, as CreatePrivateRoom and CreatePublicRoom build them.
        /// Checks run in order and the first match wins. Contains is case-sensitive, so
        /// "TeamdeathMatch" is not caught by the "DeathMatch" check. An unknown or empty name gives
        /// an empty string.
        /// </summary>
        public string GetGameModeFromRoomName(string roomName)
        {
            string gameModeName = string.Empty;
            if (!string.IsNullOrEmpty(roomName))
            {
                if (roomName.Contains("DeathMatch"))
                {
                    gameModeName = "DeathMatch";
                }
                else if (roomName.Contains("SurvivalMatch"))
                {
                    gameModeName = "SurvivalMatch";
                }
                else if (roomName.Contains("TeamdeathMatch"))
                {
                    gameModeName = "TeamdeathMatch";
                }
                else if (roomName.Contains("HardcoreMode"))
                {
                    gameModeName = "HardcoreMode";
                }
                else if (roomName.Contains("FlagMode"))
                {
                    gameModeName = "FlagMode";
                }
                else if (roomName.Contains("SurvivalBySlotmode"))
                {
                    gameModeName = "SurvivalBySlotmode";
                }
                else if (roomName.Contains("BombMode"))
                {
                    gameModeName = "BombMode";
                }
            }
            return gameModeName;
        }
        public void CreatePrivateRoom()
        {
            // Only runs from the lobby. The room is hidden, so it can only be joined by name. A
            // zero TTL means the room closes once empty and leaving players are removed at once.
            if (PhotonNetwork.connected && PhotonNetwork.insideLobby)
            {
                RoomOptions roomOptions = new RoomOptions();
                roomOptions.MaxPlayers = MaxPlayersPerRoom;
                roomOptions.IsVisible = false;
                roomOptions.EmptyRoomTtl = 0;
                roomOptions.PlayerTtl = 0;
                roomOptions.CustomRoomPropertiesForLobby = new string[] { "gm" };
                roomOptions.CustomRoomProperties = SetRoomProperty();
                DateTime dateTime = DateTime.Now;
                // Time parts are not zero-padded: at 9:05:03.042 the device id is followed by
                // "95342", then "Pr_1" and the game mode.
                Roomname = SystemInfo.deviceUniqueIdentifier + dateTime.Hour + dateTime.Minute + dateTime.Second + dateTime.Millisecond + "Pr_1" + UIManager.Instance.online_ModeSelectPanel.CurrentGamemode;

                DebugHelper.Log("Created room :" + Roomname);
                PhotonNetwork.CreateRoom(Roomname, roomOptions, TypedLobby.Default);
                // Saved for RejoinRoom; OnPhotonJoinRoomFailed deletes it.
                PlayerPrefs.SetString("PrivateRoomname", Roomname);
            }
        }

        //Create Public Room Only by Players who has clicked on QuickJoin Button....
        public void CreatePublicRoom()
        {
            // Same lobby-only check as CreatePrivateRoom, but the room is visible and open, so
            // JoinRandomRoom can find it.
            if (PhotonNetwork.connected && PhotonNetwork.insideLobby)
            {
                RoomOptions roomOptions = new RoomOptions();
                // Must match the size JoinRandomRoom asks for in the same mode.
                if (IsQuickJoin)
                {
                    roomOptions.MaxPlayers = (byte)UpdateChecker.Instance.QuickPlayMaxPlayers;
                }
                else
                {
                    roomOptions.MaxPlayers = MaxPlayersPerRoom;
                }

                roomOptions.IsVisible = true;
                roomOptions.IsOpen = true;
                roomOptions.EmptyRoomTtl = 0;
                roomOptions.PlayerTtl = 0;
                //Custom Room Property
                roomOptions.CustomRoomPropertiesForLobby = new string[] { "gm" };
                roomOptions.CustomRoomProperties = SetRoomProperty();
                DateTime dateTime = DateTime.Now;
                Roomname = SystemInfo.deviceUniqueIdentifier + dateTime.Hour + dateTime.Minute + dateTime.Second + dateTime.Millisecond + "Pu_1" + UIManager.Instance.online_ModeSelectPanel.CurrentGamemode;
                DebugHelper.Log("Created room :" + Roomname);
                PhotonNetwork.CreateRoom(Roomname, roomOptions, TypedLobby.Default);
            }
        }


        /// <summary>
        /// When already in a room, it leaves and calls itself again once back in the lobby; the
        /// second call finds no room and joins. When not connected, nothing is sent.
        /// </summary>
        public void JoinInvitedRoom(string roomName)
        {
            UIManager.Instance.online_JoinPopupPanel.gameObject.SetActive(false);
            if (PhotonNetwork.inRoom)
            {
                LeaveRoom();
                MovementEffects.Timing.RunCoroutine(JoinInvitedRoomOnLobbyJoined(roomName));
                return;
            }

            if (PhotonNetwork.connected)
            {
                isInvited = true;
                PhotonNetwork.JoinRoom(roomName);
            }

        }

        /// <summary>
        /// Stops waiting if the connection drops; the following JoinInvitedRoom then does nothing
        /// because it is not connected.
        /// </summary>
        private IEnumerator<float> JoinInvitedRoomOnLobbyJoined(string roomName)
        {
            while (PhotonNetwork.connected && !PhotonNetwork.insideLobby)
            {
                yield return 0f;
            }
            JoinInvitedRoom(roomName);
        }
        /// <summary>
        /// Uses the saved private room name; when ReJoinRoom returns false, the saved name is
        /// deleted.
        /// </summary>
        private void RejoinRoom()
        {
            if (PlayerPrefs.HasKey("PrivateRoomname"))
            {
                if (PhotonNetwork.ReJoinRoom(PlayerPrefs.GetString("PrivateRoomname")))
                {
                    PhotonNetwork.JoinRoom(PlayerPrefs.GetString("PrivateRoomname"));
                    DebugHelper.Log("RejoinCalled");
                }
                else
                {
                    PlayerPrefs.DeleteKey("PrivateRoomname");
                }
            }
        }

        /// <summary>
        /// Replaces "GSD" with freshly serialized game data and pushes the room's property table
        /// back. Only runs in a room that already has "GSD".
        /// </summary>
        public void SetRoomProperties()
        {
            if (PhotonNetwork.connected && PhotonNetwork.inRoom && PhotonNetwork.room.CustomProperties.ContainsKey("GSD"))
            {
                ExitGames.Client.Photon.Hashtable expectedCustomRoomProperty = PhotonNetwork.room.CustomProperties;
                if (expectedCustomRoomProperty.ContainsKey("GSD"))
                {
                    DebugHelper.Log("GameData set from room properties change...");
                    expectedCustomRoomProperty["GSD"] = Ixnenor.MazeMilitia.Gameplaycode.DataManager.Instance.gameStartData.SerializeGameStartData();
                    PhotonNetwork.room.SetCustomProperties(expectedCustomRoomProperty);
                }
            }
        }

        /// <summary>
        /// Publishes the user id and an empty team for the given player.
        /// </summary>
        void SetCustomPlayerProperties(PhotonPlayer player, string status = null)
        {
            ExitGames.Client.Photon.Hashtable currentPlayerProperty = new ExitGames.Client.Photon.Hashtable()
            {
                { "uid", UserProfileInfo.UID },
                { "team", "" }
            };
            player.SetCustomProperties(currentPlayerProperty);
        }

        /// <summary>
        /// Returns the player flagged as master client, or null when the list has none.
        /// </summary>
        PhotonPlayer GetMasterPlayerInRoom()
        {
            PhotonPlayer[] playerlist = GetPlayerList();
            for (int i = 0; i < playerlist.Length; i++)
            {
                if (playerlist[i].IsMasterClient)
                {
                    return playerlist[i];
                }
            }
            return null;
        }

        //Actions
        public void QuickPlay()
        {
            // Only searches from the lobby; otherwise nothing happens.
            if (PhotonNetwork.connected && PhotonNetwork.insideLobby)
            {
                JoinRandomRoom();
            }
        }

        /// <summary>
        /// Only the master client publishes the time. Days are ignored, so 0:04:30 becomes 270
        /// seconds. In quick join, a threshold of 60 hides the room at 59 and shows it again at 61;
        /// exactly 60 leaves it unchanged.
        /// </summary>
        public void UpdateRoundTime(TimeSpan remainingTime)
        {
            if (PhotonNetwork.connected && PhotonNetwork.isMasterClient && PhotonNetwork.inRoom)
            {
                int roundTime = (remainingTime.Hours * 3600) + (remainingTime.Minutes * 60) + remainingTime.Seconds;
                PhotonPropertiesHelper.SetRoundTimeProperty(roundTime);

                if (IsQuickJoin)
                {
                    if (roundTime < UpdateChecker.Instance.HideRoomBeforeSeconds && PhotonNetwork.room.IsVisible)
                    {
                        PhotonNetwork.room.IsVisible = false;
                    }
                    else if (roundTime > UpdateChecker.Instance.HideRoomBeforeSeconds && !PhotonNetwork.room.IsVisible)
                    {
                        PhotonNetwork.room.IsVisible = true;
                    }

                }
            }
        }

        /// <summary>
        /// Tells in-game spawning, and the player list when it is visible, that the master has
        /// changed, so the new master can take over.
        /// </summary>
        public override void OnMasterClientSwitched(PhotonPlayer newMasterClient)
        {
            base.OnMasterClientSwitched(newMasterClient);

            if (PhotonPlayerInstantiation.Instance != null)
            {
                PhotonPlayerInstantiation.Instance.YouAreMasterClientInGame();
            }
            if (PhotonNetwork.connected && PhotonNetwork.inRoom && UIManager.Instance.online_playerListPanel.gameObject.activeInHierarchy)
            {
                UIManager.Instance.online_playerListPanel.BecameNewMasterClient();
            }

            DebugHelper.LogError("New Master client is : " + newMasterClient.NickName);
        }

        /// <summary>
        /// Asks Photon to make the local player the master client.
        /// </summary>
        public void MakeMeMasterClient()
        {
            PhotonNetwork.SetMasterClient(PhotonNetwork.player);
        }
    }
}
