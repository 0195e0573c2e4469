/*
 * Drives the pre-match lobby panel, which lists the players in the current Photon room, numbers
 * them and fills a row of lights to show the count. Rows arrive in two ways: from Photon connect
 * callbacks, and from a polling coroutine that catches players the cache has not seen yet. The
 * master client's Play button sets the room property "MPR" to true. Every client polls that flag,
 * runs a short countdown and then loads the maze scene. In quick-join mode the scene loads as soon
 * as a player is added. Enumerators are rebuilt by SetEnum before each start, and all row caches
 * are emptied together by ForGameEndProcess.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using torrelio.ui.mazemilitia;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using ExitGames.Client.Photon;
using MovementEffects;
using com.ixnenor.mazemilitia.interfaces;
using Ixnenor.MazeMilitia.Gameplaycode;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace com.ixnenor.mazemilitia
{
    public class OnlinePlayerListPanel : Photon.PunBehaviour
    {

        [Header("References")]
        public GameObject JoinedPlayerPrefab;
        public GameObject colorLight;
        public Button playButton;
        public Button fbFriendsInviteButton;
        public Transform content;
        public Image selectedMode;
        public Text selectedModeText;
        public Image selectedMap;
        public Text selectedMapText;
        public Text gameStartingText;

        [HideInInspector]
        public bool isInvitePanelEnable;
        /// <summary>
        /// Row objects in join order; the index plus one becomes each row's rank number.
        /// </summary>
        List<GameObject> JoinedPlayerList = new List<GameObject>();
        /// <summary>
        /// Keyed by player so a disconnect can find and destroy that player's row; Dictionary.Add
        /// throws on a repeat key, so callers check _photonPlayerList first.
        /// </summary>
        Dictionary<PhotonPlayer, JoinedPlayer> playerDict = new Dictionary<PhotonPlayer, JoinedPlayer>();
        /// <summary>
        /// MEC enumerators cannot be rerun once finished, so SetEnum replaces these before each
        /// start.
        /// </summary>
        private IEnumerator<float> Enum_CheckPlayerInRoom;
        private IEnumerator<float> Enum_CheckForReadyPlayer;
        CoroutineHandle Enum_CheckPlayerInRoomHandle;
        CoroutineHandle Enum_CheckPlayersInRoomHandle;
        CoroutineHandle Enum_CheckForReadyPlayerHandle;
        CoroutineHandle Enum_WaitTillMasterReadyHandle;
        Atlas gameDataLoad;
        Atlas commonUI;
        public int MinPlayerTostartGame = 2;

        public int countDownTimeBeforeGameStart = 2;
        public List<Image> lightImage = new List<Image>();
        /// <summary>
        /// Ids of invited friends who have not joined yet; each id has a placeholder row in
        /// waitingObject until a player with a matching "uid" arrives.
        /// </summary>
        List<string> waitingFriendListID = new List<string>();
        Dictionary<string, GameObject> waitingObject = new Dictionary<string, GameObject>();
        /// <summary>
        /// Set while GameStartCountdown runs, so a master-client handover does not restart the
        /// lobby coroutines mid-countdown.
        /// </summary>
        bool isGameStartCountDownRunning;
        /// <summary>
        /// Players that already have a row, used to skip repeats between the connect callback and
        /// CheckPlayerInRoom.
        /// </summary>
        List<PhotonPlayer> _photonPlayerList = new List<PhotonPlayer>();

        #region Mono Callbacks
        void OnEnable()
        {
            Analytics.LogScreenView("OnlinePlayerList");
            EnablePlayButton(!NetworkManager.Instance.IsPlay);
            gameStartingText.text = "Waiting for other players..";

            if (colorLight.activeInHierarchy)
            {
                // The lights stay hidden until CircleSprite lights the first one.
                colorLight.SetActive(false);
            }

            switch (GameManager.Instance.roomtype)
            {
                case RoomType.Private:
                    break;
                default:
                    if (PhotonNetwork.connected && PhotonNetwork.inRoom)
                    {
                        Hashtable roomCustomPro = PhotonNetwork.room.CustomProperties;
                    }
                    break;
            }

            // Starts the player polling before any rows exist; rows are built from callbacks and
            // polling rather than here.
            ForGameStartProcess();
            gameStartingText.gameObject.SetActive(true);

            if (!NetworkManager.Instance.IsQuickJoin)
            {
                string map = GameManager.Instance.Mazename;
                // Strips the trailing four characters when "Maze" occurs, e.g. "DesertMaze"
                // becomes "DESERT"; a name without it is only upper-cased.
                int temp = map.IndexOf("Maze");
                map = temp < 0 ? map.ToUpper() : map.Remove(map.Length - "Maze".Length, "Maze".Length).ToUpper();

                SetModeAndMapImages(UIManager.Instance.online_ModeSelectPanel.CurrentGamemode, map);
            }
        }


        void OnDisable()
        {
            DebugHelper.Log("Online player list OnDisable Called");
            ForGameEndProcess();
            Timing.KillCoroutines(Enum_CheckPlayerInRoomHandle);
            Timing.KillCoroutines(Enum_CheckForReadyPlayerHandle);
            // The atlases are only loaded on the non-quick-join path in OnEnable, so only that
            // path removes them.
            if (!NetworkManager.Instance.IsQuickJoin)
            {
                AtlasManager.Instance.RemoveAtlas("GUI/MultiPlayer/PlayerList");
                AtlasManager.Instance.RemoveAtlas("GUI/MultiPlayer/CommonUI");
            }
            Timing.KillCoroutines(Enum_CheckPlayersInRoomHandle);
            Timing.KillCoroutines(Enum_WaitTillMasterReadyHandle);
        }

        /// <summary>
        /// Must run before any LightCircleImage call, because CircleSprite draws its sprites from
        /// the gameDataLoad atlas loaded here.
        /// </summary>
        public void SetModeAndMapImages(string mode, string map)
        {
            gameDataLoad = AtlasManager.Instance.LoadAtlasAtPath("GUI/MultiPlayer/PlayerList");
            commonUI = AtlasManager.Instance.LoadAtlasAtPath("GUI/MultiPlayer/CommonUI");
            selectedModeText.text = ("" + mode);
            commonUI.AssignSprite(selectedMode, mode);
            selectedMapText.text = "" + map;
            gameDataLoad.AssignSprite(selectedMap, map);

        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Destroys the joined and waiting rows and empties every cache, so the next enable starts
        /// from an empty list.
        /// </summary>
        public void ForGameEndProcess()
        {
            for (int i = 0; i < JoinedPlayerList.Count; i++)
            {
                Destroy(JoinedPlayerList[i]);
            }
            for (int i = 0; i < waitingFriendListID.Count; i++)
            {
                Destroy(waitingObject[waitingFriendListID[i]].gameObject);
            }
            waitingFriendListID.Clear();
            waitingObject.Clear();
            JoinedPlayerList.Clear();
            _photonPlayerList.Clear();
            playerDict.Clear();
            DebugHelper.Log("EndGame Process Clearing cached List");

        }

        /// <summary>
        /// SetEnum has to come first, since the enumerator fields are run by value and a finished
        /// one would yield nothing.
        /// </summary>
        public void ForGameStartProcess()
        {
            DebugHelper.Log("GameStart Process Called Of onlinePlayer LIst");
            SetEnum();
            Enum_CheckPlayerInRoomHandle = Timing.RunCoroutine(Enum_CheckPlayerInRoom);
            Enum_CheckPlayersInRoomHandle = Timing.RunCoroutine(CheckForPlayersInRoom());
        }


        /// <summary>
        /// Restarts the lobby coroutines so the new master's CheckForPlayersInRoom drives the Play
        /// button. A countdown already in progress is left alone.
        /// </summary>
        public void BecameNewMasterClient()
        {
            if (!isGameStartCountDownRunning)
            {
                StopPlayerListCoroutines();
                ForGameStartProcess();
            }
        }

        /// <summary>
        /// Leaves Enum_WaitTillMasterReadyHandle running, so a client already waiting on "MPR"
        /// keeps waiting.
        /// </summary>
        public void StopPlayerListCoroutines()
        {
            Timing.KillCoroutines(Enum_CheckPlayerInRoomHandle);
            Timing.KillCoroutines(Enum_CheckForReadyPlayerHandle);
            Timing.KillCoroutines(Enum_CheckPlayersInRoomHandle);
        }

        void SetEnum()
        {

            Enum_CheckPlayerInRoom = CheckPlayerInRoom();
            Enum_CheckForReadyPlayer = CheckForReadyPlayer();
        }

        public void OnEnableInUI()
        {
            MainMenuManager.Instance.SetBackButtonPressEvent(() => { OnBackButtonClicked(); }, !NetworkManager.Instance.IsQuickJoin);
            gameObject.SetActive(true);
        }

        public void DisableInUi()
        {
            UIManager.Instance.online_CreateJoinPanel.EnableInUi();
            gameObject.SetActive(false);
        }
        public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
        {
            // CheckPlayerInRoom may already have added this player.
            if (!_photonPlayerList.Contains(newPlayer))
            {
                DebugHelper.Log("Adding photon Player from Photon player COnnected");
                SetPlayerInList(newPlayer);
            }
        }

        public override void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
        {
            if (playerDict.ContainsKey(otherPlayer))
            {
                JoinedPlayerList.Remove(playerDict[otherPlayer].gameObject);
                _photonPlayerList.Remove(otherPlayer);
                DebugHelper.Log("Removing photon player from cached Photon List");
                Destroy(playerDict[otherPlayer].gameObject);
                playerDict.Remove(otherPlayer);
            }

            // Clears the ready flag on each departure, so the master has to press Play again with
            // the new player count.
            if (PhotonNetwork.isMasterClient)
            {
                Hashtable HT = PhotonNetwork.room.CustomProperties;
                if (HT.ContainsKey("MPR"))
                {
                    HT["MPR"] = false;
                    PhotonNetwork.room.SetCustomProperties(HT);
                }
            }
            // Renumbers the remaining rows, e.g. after the second of three leaves, the others
            // become 1 and 2.
            ResetPlayerNumber();
        }

        public override void OnPhotonCustomRoomPropertiesChanged(Hashtable propertiesThatChanged)
        {
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// False when not in a room or when the room has no "MPR" key; otherwise the stored value
        /// is cast to bool.
        /// </summary>
        private bool IsMasterPlayerReady()
        {
            bool masterReady = false;
            if (PhotonNetwork.inRoom)
            {
                Hashtable HT = PhotonNetwork.room.CustomProperties;
                if (HT.ContainsKey("MPR"))
                {
                    masterReady = (bool) HT["MPR"];
                }
            }
            return masterReady;
        }
        private void OnGameIsGoingToStart()
        {
            // The flag lives on NetworkManager, so the scene load happens at most once even if
            // several paths reach here.
            if (!NetworkManager.Instance.gameIsGoingToStartAlreadyCalled)
            {
                NetworkManager.Instance.gameIsGoingToStartAlreadyCalled = true;
                StopPlayerListCoroutines();
                // Undoes any raise that CheckForReadyPlayer made to the minimum during this lobby.
                MinPlayerTostartGame = 2;

                if (NetworkManager.Instance.IsQuickJoin)
                {
                    DebugHelper.Log("Loading Quick Join Scene");
                    StartScreenUIManager.Instance.EnableLoadingScreenForQuickPlay(true, null, 0.5f, 0.5f, () =>
                    {
                        isGameStartCountDownRunning = false;
                        MainMenuManager.Instance.EnableMainUiObjects(false, false, true);
                        gameObject.SetActive(false);
                        Utility.LoadScene(GameManager.Instance.Mazename+"Online", false);
                    });
                }
                else
                {
                    StartScreenUIManager.Instance.EnableLoadingScreen(true, null, 0.5f, 0.5f, () =>
                    {
                        isGameStartCountDownRunning = false;
                        Utility.LoadScene(GameManager.Instance.Mazename + "Online", false);
                        gameObject.SetActive(false);
                        MainMenuManager.Instance.EnableMainUiObjects(false, false, true);
                    }, MainMenuManager.Instance.GetTempLoadingScreenNo());
                    MainMenuManager.Instance.SetTempLoadingScreenNo(MainMenuManager.Instance.GetTempLoadingScreenNo());
                }

                // Kept before replacing the back-button handler, so the new handler can hand
                // control back to the earlier one after leaving the match.
                System.Action backbuttonAction = MainMenuManager.Instance.backButtonDelegate;
                MainMenuManager.Instance.SetBackButtonPressEvent(() =>
                {
                    // Clears the handler first, so a second press during the loading screen does
                    // nothing.
                    MainMenuManager.Instance.SetBackButtonPressEvent(null, true);
                    StartScreenUIManager.Instance.EnableLoadingScreen(true, null, 1f, 1f, () =>
                    {
                        if (NetworkManager.Instance.IsQuickJoin)
                        {
                            NetworkManager.Instance.DisconnectPhoton();
                            DebugHelper.Log("Game End Process From Gameplay back button");
                            ForGameEndProcess();
                        }
                        MainMenuManager.Instance.scoreboardPanel.gameObject.SetActive(false);
                        MainMenuManager.Instance.inGamePlayui.gameObject.SetActive(false);
                        MainMenuManager.Instance.inGameRespawn.gameObject.SetActive(false);
                        OnDisconnectFromPhoton();
                        backbuttonAction();
                    }, MainMenuManager.Instance.GetTempLoadingScreenNo());
                    MainMenuManager.Instance.SetTempLoadingScreenNo(MainMenuManager.Instance.GetTempLoadingScreenNo());
                }, true);
            }
        }

        /// <summary>
        /// Does nothing when not connected. Otherwise it leaves the room and swaps the active scene
        /// for "Mainmenu".
        /// </summary>
        public void OnDisconnectFromPhoton() { 
            if (PhotonNetwork.connected) { 
                // Subscribed before the unload starts, so OnSceneUnload sees the maze scene go
                // away.
                SceneManager.sceneUnloaded +=OnSceneUnload; 
                if (PhotonNetwork.inRoom) {
                    NetworkManager.Instance.LeaveRoom(); 
                }
                SceneManager.UnloadSceneAsync(SceneManager.GetActiveScene().name);
                Utility.LoadScene("Mainmenu", false);
            }
        }

        void OnSceneUnload(Scene s) {
            
            // Other scene unloads are ignored; the handler unsubscribes only after the maze scene
            // has unloaded.
            if(s.name == GameManager.Instance.Mazename + "Online") {
                // Hides the loading screen two seconds after returning to the menu.
                Timing.RunCoroutine(Thamba(2f));
                SceneManager.sceneUnloaded -= OnSceneUnload;
                MainMenuManager.Instance.EnableInUi();
            }
        }

        IEnumerator<float> Thamba(float time)
        {
            yield return Timing.WaitForSeconds(time);
            StartScreenUIManager.Instance.EnableLoadingScreen(false, null, .5f, .5f,null,-1);
        }


        /// <summary>
        /// Adds a placeholder row for each invited friend id, with the value used as the row name;
        /// ids already waiting are skipped, so repeat calls add nothing.
        /// </summary>
        public void SetWaitingPlayerList(Dictionary<string, string>  waitingFriends)
        {
            foreach (KeyValuePair<string, string> item in waitingFriends)
            {
                if (!waitingFriendListID.Contains(item.Key))
                {
                    GameObject go = Instantiate(JoinedPlayerPrefab, content, false);
                    waitingObject.Add(item.Key, go);
                    waitingFriendListID.Add(item.Key);
                    JoinedPlayer jp = go.GetComponent<JoinedPlayer>();
                    jp.name = item.Value;
                    jp.SetData();
                }
            }
        }

        public void InviteFrinedButtonClick()
        {
            // The panel switch runs inside the fader's callback rather than at once.
            ScreenFader.Instance.StartFadeInOut(0.1f, 0.5f, null, () =>
            {
                if (!isInvitePanelEnable)
                {
                    UIManager.Instance.online_InviteFriendListPanel.gameObject.SetActive(true);
                    // When the invite panel is not flagged as enabled, the player list fades to
                    // transparent but stays active; otherwise it is deactivated.
                    LeanTween.alpha(UIManager.Instance.online_playerListPanel.GetComponent<RectTransform>(), 0, 0.5f);
                }
                else
                {
                    UIManager.Instance.online_InviteFriendListPanel.gameObject.SetActive(true);
                    UIManager.Instance.online_playerListPanel.gameObject.SetActive(false);
                }
            });
        }

        /// <summary>
        /// Chooses the light colour from the player count, 1 to 8; any other number changes no
        /// light.
        /// </summary>
        public void LightCircleImage(int _number)
        {
            switch (_number)
            {
                case 1:
                    CircleSprite(_number, "red", "white");
                    break;
                case 2:
                    CircleSprite(_number, "pink", "white");
                    break;
                case 3:
                    CircleSprite(_number, "orange", "white");
                    break;
                case 4:
                    CircleSprite(_number, "yellow", "white");
                    break;
                case 5:
                    CircleSprite(_number, "blue", "white");
                    break;
                case 6:
                    CircleSprite(_number, "lblue", "white");
                    break;
                case 7:
                    CircleSprite(_number, "lgreen", "white");
                    break;
                case 8:
                    CircleSprite(_number, "green", "white");
                    break;
            }
        }


        /// <summary>
        /// Lights the first num images in the colour and sets the rest to white, e.g. num 3 with
        /// eight images gives indices 0–2 coloured and 3–7 white.
        /// </summary>
        public void CircleSprite(int num, string colorSprite, string whiteSprite)
        {
            for (int i = 0; i < lightImage.Count; i++)
            {
                if (num > i)
                {
                    gameDataLoad.AssignSprite(lightImage[i], colorSprite);
                }
                else
                {
                    gameDataLoad.AssignSprite(lightImage[i], whiteSprite);
                }
            }
            if (!colorLight.activeInHierarchy)
            {
                colorLight.SetActive(true);
            }
        }

        public void SetPlayerInList(PhotonPlayer newPlayer)
        {
            Hashtable hashtable = newPlayer.CustomProperties;

            if (hashtable.ContainsKey("uid"))
            {
                string id = hashtable["uid"].ToString();
                // A joining player whose "uid" matches an invited friend replaces that friend's
                // placeholder row.
                if (waitingObject.ContainsKey(id))
                {
                    Destroy(waitingObject[id]);
                    waitingObject.Remove(id);
                }
                if (waitingFriendListID.Contains(id))
                {
                    waitingFriendListID.Remove(id);
                }
            }

            GameObject go = Instantiate(JoinedPlayerPrefab, content, false);
            // New rows go to the bottom, matching their index in JoinedPlayerList.
            go.transform.SetAsLastSibling();

            JoinedPlayerList.Add(go);
            DebugHelper.Log("Adding photon Player to Cached List");
            _photonPlayerList.Add(newPlayer);

            JoinedPlayer jp = go.GetComponent<JoinedPlayer>();
            playerDict.Add(newPlayer, jp);
            jp.Player = newPlayer;
            jp.name = newPlayer.NickName;
            jp.SetData();
            DebugHelper.Log("Player list ma player add thayo pan quick join  : " + NetworkManager.Instance.IsQuickJoin + " :  is play " + NetworkManager.Instance.IsPlay);
            if (!NetworkManager.Instance.IsQuickJoin)
            {
                // A local player joining a match already in play skips the lobby and just waits
                // for the master's ready flag; the old wait is killed so only one runs.
                if(NetworkManager.Instance.IsPlay && newPlayer.IsLocal)
                {
                    Timing.KillCoroutines(Enum_WaitTillMasterReadyHandle);
                    Enum_WaitTillMasterReadyHandle = Timing.RunCoroutine(WaitTillMasterClientBecomesReady());
                }
                else {
                    int count = NetworkManager.Instance.GetNumberofPlayerInRoom();
                    // At or above the minimum, the ready check runs. Below it, any running check
                    // is stopped.
                    if (count >= MinPlayerTostartGame)
                    {
                        Enum_CheckForReadyPlayerHandle = Timing.RunCoroutine(Enum_CheckForReadyPlayer);
                    }
                    else {
                        Timing.KillCoroutines(Enum_CheckForReadyPlayerHandle);
                    }
                }
            }
            else
            {
                // Quick join starts loading as soon as any player is added.
                OnGameIsGoingToStart();
            }
            ResetPlayerNumber();
        }

        public void ExitButtonAfterMatch()
        {
            MainMenuManager.Instance.inGamePlayui.respawningUiPanel.OnDisconnectButton();
        }

        public void ResetPlayerNumber()
        {
            JoinedPlayer jp = null;
            // Ranks follow list order. LightCircleImage runs for every row, so the last call, with
            // the full count, decides the final light pattern.
            for (int i = 0; i < JoinedPlayerList.Count; i++)
            {
                jp = JoinedPlayerList[i].GetComponent<JoinedPlayer>(); ;
                if (jp != null)
                {
                    jp.rankNo = ""+(i + 1);
                    jp.SetData();
                    if (!NetworkManager.Instance.IsQuickJoin)
                    {
                        LightCircleImage(i + 1);
                    }
                }
            }
        }

        #endregion

        #region Coroutines

        /// <summary>
        /// With countDownTimeBeforeGameStart = 2 it shows "Starts in 3", "2", "1" one second apart,
        /// then starts the match.
        /// </summary>
        IEnumerator<float> GameStartCountdown()
        {
            isGameStartCountDownRunning = true;
            for (int i = countDownTimeBeforeGameStart; i >= 0; i--)
            {
                gameStartingText.text = "Starts in " + (i + 1);
                yield return Timing.WaitForSeconds(1f);

            }
            OnGameIsGoingToStart();
        }


        /// <summary>
        /// Run by the master after Play and by clients joining an active match; it polls "MPR" once
        /// a second, then hands off to the countdown.
        /// </summary>
        IEnumerator<float> WaitTillMasterClientBecomesReady()
        {
            StartScreenUIManager.Instance.EnableLoadingScreen(false);

            while (!IsMasterPlayerReady())
            {
                yield return Timing.WaitForSeconds(1f);
            }
            Timing.RunCoroutine(GameStartCountdown());
        }

        /// <summary>
        /// Records the room count on NetworkManager each pass. It ends once the count reaches the
        /// minimum and rebuilds the enumerators for later starts.
        /// </summary>
        IEnumerator<float> CheckForReadyPlayer()
        {
            yield return 0;
            while (true)
            {

                int total = NetworkManager.Instance.GetNumberofPlayerInRoom();
                NetworkManager.Instance.totalReadyPlayers = total;
                if (total < MinPlayerTostartGame)
                {

                    yield return Timing.WaitForSeconds(0.1f);
                    // If the room grows to the minimum during the wait, the minimum is raised to
                    // the current count. The next pass then sees total >= minimum and exits. For
                    // example, with a minimum of 2 and three players present, the minimum becomes
                    // 3.
                    bool isRoomStarted = StartGameAfterJoinPlayer();
                    if (isRoomStarted)
                    {
                        MinPlayerTostartGame = NetworkManager.Instance.GetNumberofPlayerInRoom();
                    }
                }
                else
                {
                    SetEnum();
                    yield break;
                }
            }
        }

        /// <summary>
        /// A backup for missed connect callbacks. Every two seconds it adds players that Photon
        /// lists but the cache lacks, and it stops once the cache count catches up.
        /// </summary>
        IEnumerator<float> CheckPlayerInRoom()
        {
            yield return Timing.WaitForSeconds(1f);

            while (true)
            {
                PhotonPlayer[] players = NetworkManager.Instance.GetPlayerList();
                DebugHelper.Log("PhotonPlayers : " + players.Length + "And cached photonplayers : " +_photonPlayerList.Count);
                if (players.Length > _photonPlayerList.Count)
                {
                    for (int i = 0; i < players.Length; i++)
                    {
                        if (!_photonPlayerList.Contains(players[i]))
                        {
                            DebugHelper.Log("Adding photon player to cached Photon List in  check for Player ");
                            SetPlayerInList(players[i]);
                        }
                    }
                    yield return Timing.WaitForSeconds(2f);
                }
                else
                {
                    yield break;
                }
            }
        }

        /// <summary>
        /// Waits eleven one-second ticks, time 10 down to 0, then leaves the room.
        /// </summary>
        IEnumerator RefreshingRoomEveryMinutes()
        {
            int time = 10;
            while (time >= 0)
            {
                yield return new WaitForSeconds(1);
                time--;
            }
            NetworkManager.Instance.LeaveRoom();
        }

        IEnumerator<float> CheckForPlayersInRoom()
        {
            yield return 0;
            // Only a client that is master when this starts keeps polling; for others the
            // coroutine ends after one frame.
            if (PhotonNetwork.connected && PhotonNetwork.inRoom && PhotonNetwork.isMasterClient)
            {
                while (true)
                {

                    // Runs every frame, showing Play only while the room holds at least
                    // MinPlayerTostartGame players.
                    int total = NetworkManager.Instance.GetNumberofPlayerInRoom();
                    if (total >= MinPlayerTostartGame)
                    {
                        EnablePlayButton(true);
                    }
                    else
                    {
                        EnablePlayButton(false);
                    }
                    yield return 0;
                }
            }
        }

        #endregion

        #region Click Funtions
        private bool StartGameAfterJoinPlayer()
        {
            bool isGameStart = false;

            if (PhotonNetwork.connected && PhotonNetwork.inRoom)
            {
                int total = NetworkManager.Instance.GetNumberofPlayerInRoom();

                // True only when connected, in a room and at or above the current minimum.
                isGameStart = total >= MinPlayerTostartGame;
            }
            return isGameStart;
        }

        public void OnBackButtonClicked()
        {
            // Leaves the room only from a lobby that is not quick join and not already in play.
            // The master clears the ready flag first, so other clients do not start on it.
            if (!NetworkManager.Instance.IsQuickJoin && !NetworkManager.Instance.IsPlay && PhotonNetwork.connected)
            {
                if (PhotonNetwork.isMasterClient)
                {
                    Hashtable HT = PhotonNetwork.room.CustomProperties;
                    if (HT.ContainsKey("MPR"))
                    {
                        HT["MPR"] = false;
                        PhotonNetwork.room.SetCustomProperties(HT);
                    }
                }
                NetworkManager.Instance.LeaveRoom();
            }

            UIManager.Instance.online_InviteFriendListPanel.gameObject.SetActive(false);
            UIManager.Instance.online_CreateJoinPanel.EnableInUi();
            DisableInUi();
        }

        public void EnablePlayButton(bool onEnable)
        {
            playButton.gameObject.SetActive(onEnable);
            // The invite button stays visible for the master client even while Play is hidden.
            fbFriendsInviteButton.gameObject.SetActive(PhotonNetwork.isMasterClient || onEnable);
        }

        public void OnPlayButtonClicked()
        {
            // Only the master stops polling and sets "MPR". Any client that clicks still hides
            // Play and Back and waits for the flag.
            if (PhotonNetwork.connected && PhotonNetwork.inRoom && PhotonNetwork.isMasterClient)
            {
                StopPlayerListCoroutines();

                Hashtable HT = PhotonNetwork.room.CustomProperties;
                if (HT.ContainsKey("MPR"))
                {
                    HT["MPR"] = true;
                    PhotonNetwork.room.SetCustomProperties(HT);
                }
            }
            EnablePlayButton(false);
            MainMenuManager.Instance.mainMenuHeading.Backbuttons.gameObject.SetActive(false);

            Timing.KillCoroutines(Enum_WaitTillMasterReadyHandle);
            Enum_WaitTillMasterReadyHandle = Timing.RunCoroutine(WaitTillMasterClientBecomesReady());
        }

        #endregion
    }
}
