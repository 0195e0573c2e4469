/*
 * Runs one level's match on this device. It keeps the players in two maps, one keyed by a string
 * identifier and one by integer id, and deals spawn points from the current maze without repeats.
 * It switches the local player's camera and drives each round through start, freeze time, round
 * end and restart. Outgoing network actions go through the Mediator, while the public "Received"
 * methods do the local work. A Photon connection inside a room selects the online path; otherwise
 * the server and client flags coordinate a LAN restart. Local-player setup runs once and starts
 * the first round's timing coroutines.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using MovementEffects;
using System.Linq;
using Amazon.CognitoSync.SyncManager;
using com.ixnenor.mazemilitia;
using torrelio.ui.mazemilitia;
using UnityEngine.SceneManagement;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    /// <summary>
    /// An Instance of this GameManager is created for each level when the level is loaded.
    /// It is used to set up the level.
    /// </summary>
    public class GameManager : MonoBehaviour, IGameManagerParticipant
    {
        /// <summary>
        /// Every outgoing network wrapper in this class calls through this property without a null
        /// check, so it must be assigned before any of them runs.
        /// </summary>
        public GameManagerMediator Mediator { get; set; }
        
        //Observables
        ///////////////////////////////////////////////////////////////////////////////
        public Dictionary<string, PlayerManager> playerList = new Dictionary<string, PlayerManager>();
        /// <summary>
        /// Keyed by playerId.Id. It is the map used when position messages arrive with an integer
        /// id.
        /// </summary>
        public Dictionary<int, PlayerManager> playerListWithId = new Dictionary<int, PlayerManager>();
        ///////////////////////////////////////////////////////////////////////////////


        private static GameManager _instance;
        public CameraMode defaultCameraMode = CameraMode.FPS;

        public List<WeaponCategory> switchableWeaponCategories = new List<WeaponCategory>() { WeaponCategory.Primary, WeaponCategory.Secondary };

        /// <summary>
        /// Both flags start on. Their setters also push the new value to the local player's laser
        /// beam or player detector when one exists.
        /// </summary>
        private bool _autoFireOn = true;
        private bool _autoAimOn = true;

        [HideInInspector]
        public bl_MiniMap minimap;
        public Transform target;
        public Transform spawnPointsParent;

        [SerializeField]
        private PlayerManager _localPlayer;

        /// <summary>
        /// Threshold for CheckForNotification. Once more than this many registered players are
        /// alive, no notification is given.
        /// </summary>
        [SerializeField]
        private int _playerCounterForNotification = 1;
        /// <summary>
        /// Set by CheckForNotification and cleared on respawn and on each restart. It is one of the
        /// two ways IsPlayerAllowedToOpenGate returns true.
        /// </summary>
        public bool isNotificationGiven = false;
        /// <summary>
        /// Keyed by the names of the spawn-point parent's children. GetSpawnPositionAt builds index
        /// plus one as a string, so lookups expect children named "1" up to the child count.
        /// </summary>
        private Dictionary<string, Transform> spawnPoints = new Dictionary<string, Transform>();

        [Space]
        [SerializeField]
        protected bool _running = true;

        /// <summary>
        /// Seeded in Awake to RoundTime minutes times 60, then overwritten by ReceiveRemainingTime,
        /// StartRound and round end. WaitForServerToStartGame compares it with the full round
        /// length.
        /// </summary>
        public int secondsRemainingInRound;
        /// <summary>
        /// Indexes already dealt in the current cycle. GetNextSpawnPositionIndex uses it so no
        /// index repeats until every spawn point has been used once.
        /// </summary>
        private List<int> _positionIndexes = new List<int>();

        public Maze maze;
        private int _noOfRoundsPlayed = 0;
        private DateTime timeWhenGoingInBackground;

        #region Game Events Observer
        /// <summary>
        /// gameStart belongs to the instance. gameRestart and cameraModeChanged are static, so
        /// Awake nulls them to drop handlers left from an earlier level.
        /// </summary>
        public delegate void GameEvent();
        public GameEvent gameStart;
        public static GameEvent gameRestart;
        public static GameEvent cameraModeChanged;
        #endregion


        #region Instance of GameManager    
        public static GameManager Instance
        {
            get { return _instance; }
        }
        #endregion

        #region Local Player
        /// <summary>
        /// Assigning through this property runs OnLocalPlayerSet. Writing _localPlayer directly, as
        /// SetLocalPlayer does before the game has started, skips that one-time setup.
        /// </summary>
        public PlayerManager LocalPlayer
        {
            get
            {
                return _localPlayer;
            }
            set
            {
                _localPlayer = value;
                DebugHelper.Log("Local Player ni property set thai atyare");
                OnLocalPlayerSet();

            }
        }

        /// <summary>
        /// CurrentCamera of Local Player
        /// </summary>
        /// <value>The current player camera.</value>
        public Transform CurrentPlayerCamera
        {
            get
            {
                // In top view with a 2D player camera present, this returns that camera's
                // transform; otherwise it returns the local player's own camera. Unlike the
                // CameraMode property, it needs CameraManager.Instance to exist.
                if (CameraManager.Instance.cameraMode == CameraMode.TopView && CameraManager.Instance.playerCamera2D != null)
                {
                    return CameraManager.Instance.playerCamera2D.myTransform;
                }
                else
                {
                    return LocalPlayer.GetCurrentCamera();
                }

            }
        }
        #endregion

        public bool AutoFireOn
        {
            get { return _autoFireOn; }
            set
            {
                _autoFireOn = value;
                // The bool cast uses Unity's object conversion, which is false for a missing or
                // destroyed player, so the flag is only stored until a player exists.
                if ((bool)LocalPlayer && LocalPlayer.weaponManager.laserBeam != null)
                {
                    LocalPlayer.weaponManager.laserBeam.IsAutoFireOn = value;
                }
            }
        }

        public bool AutoAimOn
        {
            get { return _autoAimOn; }
            set
            {
                _autoAimOn = value;
                if ((bool)LocalPlayer && LocalPlayer.playerDetector != null)
                {
                    LocalPlayer.playerDetector.isAutoAimEnabled = value;
                }
            }
        }

        bool _startPositionReceivedForLocalPlayer = false;
        private bool _isLocalPlayerSet = false;

        public CameraMode CameraMode
        {
            get
            {
                // Falls back to defaultCameraMode when there is no CameraManager, so callers
                // always get a mode.
                if (CameraManager.Instance != null)
                {
                    return CameraManager.Instance.cameraMode;
                }
                else
                {
                    return defaultCameraMode;
                }
            }
        }

        

        

        /// <summary>
        /// Invoked once per round end with the result of IsLocalPlayerWinner.
        /// </summary>
        public System.Action<bool> winMission;

        public System.Action roundLimitReached;

        protected virtual void OnWinMission(bool obj)
        {
            if (winMission != null)
            {
                winMission(obj);
            }
        }

        private void OnRoundLimitReachedEvent()
        {

            if (roundLimitReached != null)
            {
                roundLimitReached();

            }
        }

        /// <summary>
        /// Raised by WaitTillFreezeTimeForEachRound: freezeTimeStart fires 0.5 seconds into a round
        /// and freezeTimePassed fires after the configured freeze time.
        /// </summary>
        public System.Action freezeTimePassed;
        public System.Action freezeTimeStart;

        private void OnFreezeTimePassed()
        {
            if (freezeTimePassed != null)
            {
                freezeTimePassed();
            }
        }
        private void OnFreezeTimeStart()
        {
            if (freezeTimeStart != null)
            {
                freezeTimeStart();
            }
        }

        /// <summary>
        /// Static because the delegate it raises is static; it is raised even when SetCameraMode
        /// finds the mode already active.
        /// </summary>
        private static void OnCameraModeChanged()
        {
            if (cameraModeChanged != null)
            {
                cameraModeChanged();
            }
        }
        private void OnGameStart()
        {
            if (gameStart != null)
            {
                gameStart();
            }
        }

        private static void OnGameRestart()
        {
            if (gameRestart != null)
            {
                gameRestart();
            }
        }

        /// <summary>
        /// Makes ActionOnGameStart run its body once per GameManager. After that, SetLocalPlayer
        /// always assigns through the LocalPlayer property.
        /// </summary>
        private bool _isGameStartedOnce = false;


        /// <summary>
        /// LAN restart handshake. _isServerInGame is set when the server's restart-after-round
        /// message arrives; _isPlayerInGame is set when this client chooses to restart. Round end
        /// clears both.
        /// </summary>
        private bool _isServerInGame;
        private bool _isPlayerInGame;

        public void OnAutoFirePropertyChanged(bool on)
        {
            AutoFireOn = on;
        }

        /// <summary>
        /// Clearing the notification flag means the gate stays closed after a respawn until
        /// CheckForNotification grants it again, unless the player is alone.
        /// </summary>
        public void OnLocalPlayerRespawn()
        {
            AudioManager.Instance.PlayMusicThoughPlaying("Game Play Live Music");
            isNotificationGiven = false;
        }

        /// <summary>
        /// Subscribed in OnEnable and run on every gameRestart raise. The server re-deals all spawn
        /// positions, then both freeze and buy timing coroutines start for the new round.
        /// </summary>
        private void OnGameRestartListener()
        {
            DebugHelper.Log("AudioManager in GameRestartListener : " + AudioManager.Instance);
            AudioManager.Instance.PlayMusicThoughPlaying("Game Play Live Music");
            isNotificationGiven = false;
            DebugHelper.Log("LocalPlayer in GameRestartListener : " + LocalPlayer);
            // LocalPlayer must be set here; CallRestartEvent only raises gameRestart after
            // local-player setup, which is what makes this safe to dereference.
            if (LocalPlayer.IsServer())
            {
                ResetAllPlayersPosition();
            }
            if (MainMenuManager.Instance != null)
            {
                MainMenuManager.Instance.inGamePlayui.StopNotificationText();
            }
            Timing.RunCoroutine(WaitTillFreezeTimeForEachRound());
            Timing.RunCoroutine(WaitTillBuyTimeForEachRound());
        }

        /// <summary>
        /// This and the three lookups below return null for an unknown key instead of throwing.
        /// </summary>
        public GameObject GetPlayerObjectOfId(string uniqueId)
        {
            if (playerList.ContainsKey(uniqueId))
            {
                return playerList[uniqueId].gameObject;
            }
            return null;
        }

        public GameObject GetPlayerObjectOfId(int uniqueId)
        {
            if (playerListWithId.ContainsKey(uniqueId))
            {
                return playerListWithId[uniqueId].gameObject;
            }
            return null;
        }

        public PlayerManager GetPlayerOfId(string uniqueId)
        {
            if (playerList.ContainsKey(uniqueId))
            {
                return playerList[uniqueId];
            }
            return null;
        }

        public PlayerManager GetPlayerOfId(int uniqueId)
        {
            if (playerListWithId.ContainsKey(uniqueId))
            {
                return playerListWithId[uniqueId];
            }
            return null;
        }

        /// <summary>
        /// Passing 255 as weaponId means "use the current weapon". When that weapon does not
        /// support the requested mode and checkSupport is true, the call advances CameraManager to
        /// its next mode and returns without raising cameraModeChanged.
        /// </summary>
        public void SetCameraMode(CameraMode cameraMode, bool checkSupport = true, byte weaponId = 255)
        {
            if (LocalPlayer != null && CameraManager.Instance != null)
            {
                // Requesting the active mode changes nothing but still notifies listeners.
                if (CameraManager.Instance.cameraMode == cameraMode)
                {
                    OnCameraModeChanged();
                    return;
                }

                // Support is only checked while a weapon is equipped; with none, any mode is
                // accepted.
                if (_localPlayer.weaponManager.currentWeapon)
                {
                    if (weaponId == 255)
                    {
                        weaponId = _localPlayer.weaponManager.currentWeapon.weaponId;
                    }

                    if (checkSupport && !_localPlayer.weaponManager.SupportsCameraMode(weaponId, cameraMode))
                    {
                        CameraManager.Instance.GotoNextCameraMode();
                        return;
                    }
                }

                // The mode is stored before the cameras are toggled, so anything reading
                // CameraMode during the toggling already sees the new value.
                CameraManager.Instance.cameraMode = cameraMode;

                switch (cameraMode)
                {
                    // Top view turns off both first- and third-person cameras and points the 2D
                    // camera, if present, at the local player.
                    case CameraMode.TopView:
                        _localPlayer.EnableFPSCamera(false);
                        _localPlayer.EnableThirdPersonCamera(false);
                        if (CameraManager.Instance.playerCamera2D != null)
                        {
                            CameraManager.Instance.playerCamera2D.EnableCamera(true);
                            CameraManager.Instance.playerCamera2D.target = _localPlayer.myTransform;
                        }
                        _localPlayer.EnableTopViewCamera();
                        break;

                    case CameraMode.FPS:
                        _localPlayer.EnableThirdPersonCamera(false);
                        _localPlayer.EnableFPSCamera(true);
                        if (CameraManager.Instance.playerCamera2D != null)
                        {
                            CameraManager.Instance.playerCamera2D.EnableCamera(false);
                        }
                        break;
                    case CameraMode.ThirdPerson:
                        _localPlayer.EnableFPSCamera(false);
                        _localPlayer.EnableThirdPersonCamera(true);
                        if (CameraManager.Instance.playerCamera2D != null)
                        {
                            CameraManager.Instance.playerCamera2D.EnableCamera(false);
                        }
                        break;
                }
                OnCameraModeChanged();
            }
        }

        /// <summary>
        /// A string identifier that is already registered is ignored, but the waiting-for-others UI
        /// is still refreshed. When the registered player is the server, its spawn index is
        /// broadcast after a 1-second delay through InvokeActionCancelEnabled.
        /// </summary>
        public void RegisterPlayer(string uniqueIdentifier, PlayerManager pManager)
        {
            if (!playerList.ContainsKey(uniqueIdentifier))
            {
                DebugHelper.Log(pManager.playerId.PlayerName + " is registered in GameManager");

                // Sending position of new player to all existing players
                if (pManager.IsServer())
                {
                    this.InvokeActionCancelEnabled(()=>
                    {
                        RpcSetPlayersPosition(pManager.playerId.Id, GetNextSpawnPositionIndex());
                    },
                    1f);
                }

                playerList.Add(uniqueIdentifier, pManager);
                playerListWithId.Add(pManager.playerId.Id, pManager);
            }

            PlayerListUpdatePostProcess();
        }

        /// <summary>
        /// Only used online. With one or zero registered players it shows the waiting-for-others
        /// UI, and with two or more it hides it.
        /// </summary>
        private void PlayerListUpdatePostProcess()
        {
            if (PhotonNetwork.connected && PhotonNetwork.inRoom)
            {
                if (playerList.Count <= 1)
                {
                    MainMenuManager.Instance.inGamePlayui.WaitingForOtherEnable();
                }
                else
                {
                    MainMenuManager.Instance.inGamePlayui.WaitingForOtherDisable();
                }
            }
        }

        /// <summary>
        /// The integer id is read from the stored manager before the string entry is removed, so
        /// both maps lose the player together. Unknown identifiers only refresh the UI.
        /// </summary>
        public void UnRegisterPlayer(string uniqueIdentifier)
        {
            if (playerList.ContainsKey(uniqueIdentifier))
            {
                playerListWithId.Remove(playerList[uniqueIdentifier].playerId.Id);
                playerList.Remove(uniqueIdentifier); ;
            }
            PlayerListUpdatePostProcess();
        }
        #region Player Spawn Point braodcasting
        // For predefined spawn points
        public Vector3 GetSpawnPositionAt(int index)
        {
            // Indexes are zero-based but child names start at "1": index 0 reads child "1". A
            // missing name throws KeyNotFoundException.
            return spawnPoints[(index + 1) + string.Empty].position;
        }

        /// <summary>
        /// Picks a random spawn index not yet dealt in this cycle. For example, with 4 spawn points
        /// after 2, 0 and 3 have been dealt, the loop retries until it draws 1; the next call finds
        /// 4 used and starts a fresh cycle. With no spawn points, Range returns 0.
        /// </summary>
        public int GetNextSpawnPositionIndex()
        {
            int positionIndex = UnityEngine.Random.Range(0, spawnPoints.Count);

            // Clearing before the retry loop is what lets the loop exit; with every index already
            // used, no draw could succeed.
            if (_positionIndexes.Count >= spawnPoints.Count)
            {
                _positionIndexes.Clear();
            }

            while (_positionIndexes.Contains(positionIndex))
            {

                positionIndex = UnityEngine.Random.Range(0, spawnPoints.Count);

            }
            _positionIndexes.Add(positionIndex);
            return positionIndex;
        }

        public Vector3 GetNextSpawnPosition()
        {
            return GetSpawnPositionAt(GetNextSpawnPositionIndex());
        }
        #endregion



        /// <summary>
        /// Clears any in-game notification before raising gameStart.
        /// </summary>
        public void StartGame()
        {
            if (MainMenuManager.Instance != null)
            {
                MainMenuManager.Instance.inGamePlayui.StopNotificationText();
            }
            OnGameStart();
        }
        #region Notification In GamePLay Methods
        /// <summary>
        /// The gate opens after a notification has been given, or at once when this is the only
        /// registered player.
        /// </summary>
        public bool IsPlayerAllowedToOpenGate()
        {
            return (isNotificationGiven || playerList.Count == 1);
        }

        /// <summary>
        /// Counts alive players and returns as soon as the count exceeds
        /// _playerCounterForNotification. With the threshold at 1, two alive players stop it at the
        /// second; one alive player sets the flag and may show the blink. Null entries, including
        /// destroyed Unity objects, are skipped.
        /// </summary>
        public void CheckForNotification()
        {
            List<PlayerManager> playersList = new List<PlayerManager>(playerList.Values);
            int counter = 0;
            for (int i = 0; i < playersList.Count; i++)
            {
                if (playersList[i] != null)
                {
                    if (playersList[i].IsAlive())
                    {
                        counter++;
                        if (counter > _playerCounterForNotification)
                        {
                            return;
                        }
                    }

                }
            }

            // With nobody alive in a multi-player room, the restart request is sent if the local
            // player can open the gate. The flag below is set either way.
            if (counter == 0 && playerList.Count > 1 && LocalPlayer != null)
            {
                if (LocalPlayer.playerAbilityParameters.CanPlayerOpenGate())
                {
                    DebugHelper.Log("Calling Game Restart from CheckNotification in GameManager ");
                    RpcRedirectToGameRestart();
                }

            }

            isNotificationGiven = true;
            // The on-screen message is shown only to a local player who is alive and able to open
            // the gate.
            if (LocalPlayer != null && LocalPlayer.IsAlive() && LocalPlayer.playerAbilityParameters.CanPlayerOpenGate())
            {
                if (MainMenuManager.Instance != null)
                {
                    MainMenuManager.Instance.inGamePlayui.ShowNotificationBlink("Now you can reach target", 1f, 3);
                }
            }
        }
        #endregion
        /// <summary>
        /// Runs only when a maze is assigned. It registers that maze's spawn-point parent, or else
        /// the GameObject named "SpawnPoints", then sets the minimap texture.
        /// </summary>
        public void InitializeMazeData()
        {
            if (maze != null)
            {
                MazeManager.Instance.SetCurrentMaze(maze);
                spawnPointsParent = MazeManager.Instance.GetCurrenMazeSpawnPointsParent();
                if (spawnPointsParent == null)
                {
                    spawnPointsParent = GameObject.Find("SpawnPoints").transform;
                }
                for (int i = 0; i < spawnPointsParent.childCount; i++)
                {
                    // Child names are the keys, so two children with the same name make
                    // Dictionary.Add throw.
                    spawnPoints.Add(spawnPointsParent.GetChild(i).name, spawnPointsParent.GetChild(i));
                }
                MazeManager.Instance.SetMiniMapTexture();
            }
        }

        /// <summary>
        /// Online only. It stores the round length in seconds; a roundTime of 5 becomes 300.
        /// </summary>
        public void ResetOnlineTimer()
        {
            if (PhotonNetwork.connected && PhotonNetwork.inRoom)
            {
                PhotonPropertiesHelper.SetRoundTimeProperty((DataManager.Instance.gameStartData.roundTime) * 60);
            }
        }

        public void RoundTimeUpdated(TimeSpan timeSpan)
        {
            // Whole seconds from hours, minutes and seconds; days and milliseconds are dropped.
            // For example, 0:02:30 gives 150.
            SendRemainingTime((timeSpan.Hours * 60 * 60 + timeSpan.Minutes * 60 + timeSpan.Seconds));
        }

        /// <summary>
        /// A player who has won the round wins outright. Otherwise a copy of the player list is
        /// sorted with PlayerManagerOrderingClassOnKillCount, and index 0 is treated as the leader.
        /// A true result also increments the stored Victories and sassonVictory counters, so it
        /// should run once per round.
        /// </summary>
        public bool IsLocalPlayerWinner()
        {
            bool valueToReturn = false;
            if (LocalPlayer)
            {
                valueToReturn = LocalPlayer.HasWonRound();
                if (!valueToReturn)
                {
                    List<PlayerManager> plManagers = new List<PlayerManager>(playerList.Values);
                    if (plManagers.Count > 0)
                    {
                        plManagers.Sort(new PlayerManagerOrderingClassOnKillCount());
                        valueToReturn = LocalPlayer == plManagers[0];

                        // A non-leader with any kills or deaths still wins by tying the leader's
                        // kills with no more deaths: 3 kills and 1 death against the leader's 3
                        // kills and 2 deaths gives true.
                        if (!valueToReturn && (LocalPlayer.playerMissionProgress.NoOfDeaths != 0 ||
                                                LocalPlayer.playerMissionProgress.NoOfKills != 0))
                        {
                            valueToReturn = LocalPlayer.playerMissionProgress.NoOfKills == plManagers[0].playerMissionProgress.NoOfKills
                                            && LocalPlayer.playerMissionProgress.NoOfDeaths <= plManagers[0].playerMissionProgress.NoOfDeaths;
                        }
                        else if (plManagers.Count > 1)
                        {
                            // Reached when the local player leads or has no kills and no deaths.
                            // Since && binds first, any kill or death wins; with 0/0, the local
                            // player wins only with kills at or above the second player's and
                            // fewer deaths, for example 0/0 against 0 kills and 2 deaths.
                            valueToReturn = LocalPlayer.playerMissionProgress.NoOfKills != 0 ||
                                                LocalPlayer.playerMissionProgress.NoOfDeaths != 0 ||
                                                        LocalPlayer.playerMissionProgress.NoOfKills >= plManagers[1].playerMissionProgress.NoOfKills
                                                        && LocalPlayer.playerMissionProgress.NoOfDeaths < plManagers[1].playerMissionProgress.NoOfDeaths;
                        }
                        else if ((plManagers.Count == 1))
                        {
                            // Alone in the room, the local player wins only with at least one
                            // kill.
                            valueToReturn = (LocalPlayer.playerMissionProgress.NoOfKills != 0);
                        }
                    }

                }
                if (valueToReturn)
                {
                    torrelio.ui.mazemilitia.DataManager.Instance.Gamedata.Victories++;
                    torrelio.ui.mazemilitia.DataManager.Instance.sassonVictory++;
                }
            }
            return valueToReturn;
        }

        /// <summary>
        /// Starts a fresh spawn cycle, then deals every registered player a new index and
        /// broadcasts each one.
        /// </summary>
        public void ResetAllPlayersPositionReceived()
        {
            int positionIndex = UnityEngine.Random.Range(0, spawnPoints.Count);
            _positionIndexes.Clear();
            List<PlayerManager> playersList = new List<PlayerManager>(playerList.Values);
            for (int i = 0; i < playersList.Count; i++)
            {
                PlayerManager pManager = playersList[i];
                positionIndex = GetNextSpawnPositionIndex();
                RpcSetPlayersPosition((short)pManager.playerId.Id, positionIndex);
            }

        }

        public void RpcRedirectToGameRestartReceived()
        {
           
            RpcRestartGame();
        }

        public void LogRoundLimitReachedEventReceived()
        {
            Analytics.LogEvent("RoundLimitReached");
        }



        /// <summary>
        /// Unknown ids are ignored. For the local player, a position is applied before local setup,
        /// or after a start position has already arrived. The first message after setup only marks
        /// the flag, because OnLocalPlayerSet has already placed the player at its own index.
        /// </summary>
        public void RpcSetPlayersPositionReceived(int id, int positionIndex)
        {
            
            if(playerListWithId.ContainsKey(id))
            {
                if (playerListWithId[id].playerId.IsLocalPlayer())
                {
                    if (!_isLocalPlayerSet || _startPositionReceivedForLocalPlayer)
                    {
                        playerListWithId[id].ResetPlayerPosition(positionIndex);
                    }

                    _startPositionReceivedForLocalPlayer = true;
                }
                else
                {
                    playerListWithId[id].ResetPlayerPosition(positionIndex);
                }
            }
        }

        public void RpcRestartGameReceived()
        {
            RestartGame();
        }

        public void SendGameStartMessageReceived()
        {
            RpcStartGame();
        }

        public void RpcStartGameReceived()
        {
            ActionOnGameStart();
        }



        public void ReceiveRemainingTime(int seconds)
        {
            secondsRemainingInRound = seconds;
        }

        public void SendRemainingTime(int seconds)
        {
            Mediator.SendRemainingTime(seconds);
        }
        #region Restart After Round Complete
        public void RpcGameRestartAfterRoundComplete()
        {
            Mediator.RpcGameRestartAfterRoundComplete();
        }

        /// <summary>
        /// LAN client side. If this player has already asked to restart, it restarts now. The
        /// server is always marked as in game, so a later RestartRoundAgain or
        /// WaitForServerToStartGame can go ahead.
        /// </summary>
        public void RpcGameRestartAfterRoundCompleteReceived()
        {
            MainMenuManager.Instance.inGamePlayui.StopNotificationText();
            if (_isPlayerInGame)
            {
                LocalPlayer.ShowPlayer();
                CallRestartEvent();
                DebugHelper.Log("Server is Now becoming online");

            }
            _isServerInGame = true;
        }


        /// <summary>
        /// Online, the scoreboard is hidden and the restart is raised at once, and a quick-play
        /// master client also increments the room's rounds-played count. On LAN, the server
        /// restarts after 0.5 seconds, while a client restarts at once only if the server is
        /// already in game and otherwise waits.
        /// </summary>
        public void RestartRoundAgain()
        {
            DebugHelper.Log("Restarting Round in Restartroundagain");
            if (PhotonNetwork.connected && PhotonNetwork.inRoom)
            {
                MainMenuManager.Instance.scoreboardPanel.gameObject.SetActive(false);
                LocalPlayer.ShowPlayerToOthersOnly();
                LocalPlayer.ShowPlayer();
                CallRestartEvent();
                if (NetworkManager.Instance.IsQuickJoin)
                {
                    if (PhotonNetwork.isMasterClient)
                    {
                        DebugHelper.Log("Setting Rounds Played : " + PhotonPropertiesHelper.GetNoOfRoundsPlayedProperty() + " + 1");
                        PhotonPropertiesHelper.SetNoOfRoundsPlayedProperty(PhotonPropertiesHelper.GetNoOfRoundsPlayedProperty() + 1);
                    }

                }
            }
            else
            {
                if (LocalPlayer.IsServer())
                {
                    this.InvokeActionCancelEnabled(ServerIsInGame, 0.5f);
                }
                else
                {
                    MainMenuManager.Instance.scoreboardPanel.gameObject.SetActive(false);
                    _isPlayerInGame = true;
                    if (_isServerInGame)
                    {
                        DebugHelper.Log("Server is Online and player also online");
                        LocalPlayer.ShowPlayerToOthersOnly();
                        LocalPlayer.ShowPlayer();
                        CallRestartEvent();
                    }
                    else
                    {
                        DebugHelper.Log("Server is not Online but player is Online ");
                        Timing.RunCoroutine(WaitForServerToStartGame());
                    }



                }
            }
        }


        #endregion

        /// <summary>
        /// Does nothing while the scoreboard panel is active; RestartRoundAgain and ServerIsInGame
        /// hide it for the next round. Otherwise it logs round analytics, syncs data and stops the
        /// countdown before the round-end handling.
        /// </summary>
        private void RestartGame()
        {
            if (!MainMenuManager.Instance.scoreboardPanel.gameObject.activeInHierarchy)
            {

                if (InGameEvents.Instance)
                {
                    InGameEvents.Instance.ResetAllValues();
                }
                if (LocalPlayer != null)
                {
                    Analytics.LogCummulativeValue("Kills", LocalPlayer.playerRoundProgress.NoOfKills);
                }
                Analytics.LogEvent(PhotonNetwork.connected ? "Round_Online" : "Round_LAN");
                AWSManager.Instance.SynchronizeCognitoData(null, false);
                DebugHelper.Log("Restart Called and RoundLimit is : " + DataManager.Instance.gameStartData.roundLimit + " : " + _noOfRoundsPlayed);

                if (MainMenuManager.Instance != null)
                {
                    MainMenuManager.Instance.inGamePlayui.StopRoundTimeCountDown();
                }
                if (PhotonNetwork.connected && PhotonNetwork.inRoom && NetworkManager.Instance.IsQuickJoin)
                {
                    DebugHelper.Log("No of Rounds in room Properties :" + PhotonPropertiesHelper.GetNoOfRoundsPlayedProperty() + " : " + torrelio.ui.mazemilitia.DataManager.Instance.continousRoundsInQuickPlay);
                    // In quick play, reaching the configured number of continuous rounds moves the
                    // player to another room. The round-end handling below still runs.
                    if (PhotonPropertiesHelper.GetNoOfRoundsPlayedProperty() >= torrelio.ui.mazemilitia.DataManager.Instance.continousRoundsInQuickPlay)
                    {
                        NetworkManager.Instance.JoinAnotherRoom();
                    }
                }
                OnRoundLimitReachedMethod();
            }
        }

        private static System.Action cos;

        private CoroutineHandle _restarter;

        /// <summary>
        /// Ends the round locally. The stored "Feedback" count stops at 2: reads of 0 and 1 store 1
        /// and 2, and a read of 2 stores nothing. It cancels the restart poller, resets the timer,
        /// raises roundLimitReached and winMission, and clears the LAN handshake flags.
        /// </summary>
        private void OnRoundLimitReachedMethod()
        {
            int value = PlayerPrefs.GetInt("Feedback", 0);
            value++;
            if (value < 3)
            {
                PlayerPrefs.SetInt("Feedback", value);
            }
            MyFB.Instance.SaveMyScoreToFbLeaderboard(torrelio.ui.mazemilitia.DataManager.Instance.Gamedata.Kills);
            AudioManager.Instance.PlaySFX("Round Complete");
            if (LocalPlayer != null)
            {
                LocalPlayer.SwitchOnLaser(false);
                if (LocalPlayer.playerMissionProgress.NoOfKills <= 0)
                    BannerEvents.Instance.SetZeroKill();
                if (LocalPlayer.IsServer())
                {
                    Analytics.LogEvent("Mode_" + GameModeManager.Instance.GameMode);
                }
            }
            // Stops any pending RestartTimeout, so it cannot fire a second restart into the next
            // round.
            Timing.KillCoroutines(_restarter);
            secondsRemainingInRound = DataManager.Instance.gameStartData.RoundTime * 60;
            MainMenuManager.Instance.inGamePlayui.respawningUiPanel.DisableInUi();
            OnRoundLimitReachedEvent();
            OnWinMission(IsLocalPlayerWinner());
            this._isServerInGame = false;
            this._isPlayerInGame = false;
            // Only the master client clears the room's game-start property, matching StartRound
            // where only the master sets it.
            if (PhotonNetwork.connected && PhotonNetwork.inRoom && PhotonNetwork.isMasterClient)
            {
                PhotonPropertiesHelper.SetGameStartProperty(false);
            }
            LogRoundLimitReachedEvent();
            torrelio.ui.mazemilitia.DataManager.Instance.Gamedata.GamesPlayed++;
            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// LAN server restart, run 0.5 seconds after RestartRoundAgain. Clients are told through
        /// RpcGameRestartAfterRoundComplete before the server raises its own restart.
        /// </summary>
        private void ServerIsInGame()
        {
            LocalPlayer.ShowPlayerToOthersOnly();
            LocalPlayer.ShowPlayer();
            MainMenuManager.Instance.scoreboardPanel.gameObject.SetActive(false);
            RpcGameRestartAfterRoundComplete();
            CallRestartEvent();
        }

        

        private float GetFreezeTime()
        {
            return DataManager.Instance.gameStartData.freezeTime;
        }

        /// <summary>
        /// Online, it may take over as master client first, then continues the room's remaining
        /// time; a room value of 0 starts the default timer. On LAN, it uses
        /// secondsRemainingInRound, and with 0 the scene named "corridors" passes 2 to
        /// StartRoundTimer.
        /// </summary>
        private void StartRound()
        {

            if (InGameEvents.Instance != null)
            {
                InGameEvents.Instance.ResetAllValues();
            }

            if (PhotonNetwork.connected && PhotonNetwork.inRoom)
            {
                PhotonPropertiesHelper.MakeMeMasterClientIfNeeded();
                secondsRemainingInRound = PhotonPropertiesHelper.GetRemainingTimePropety();
                switch (secondsRemainingInRound)
                {
                    case 0:
                        // If room timer is 0 then start round with its own timer
                        GameModeManager.Instance.StartRoundTimer();
                        break;
                    default:
                        GameModeManager.Instance.StartRoundTimer(secondsRemainingInRound);
                        break;
                }
                

                if (PhotonNetwork.isMasterClient)
                {
                    PhotonPropertiesHelper.SetGameStartProperty(true);
                }
            }
            else
            {
                if (secondsRemainingInRound == 0)
                {
                    if (SceneManager.GetActiveScene().name == "corridors")
                    {
                        GameModeManager.Instance.StartRoundTimer(2);
                    }
                    else
                    {
                        GameModeManager.Instance.StartRoundTimer();
                    }
                }
                else
                {
                    GameModeManager.Instance.StartRoundTimer(secondsRemainingInRound);
                }
            }
        }

        #region Restarting Round Methods
      
        /// <summary>
        /// Rpcs the redirect to game restart
        /// </summary>
        public void RpcRedirectToGameRestart()
        {
            if (PhotonNetwork.connected && PhotonNetwork.inRoom)
            {
                Timing.KillCoroutines(_restarter);
                _restarter = Timing.RunCoroutine(RestartTimeout().CancelWith(this.gameObject));
            }
            else if (LocalPlayer.IsServer())
            {
                Mediator.RpcRedirectToGameRestart();
            }
        }
        #endregion

        #region  General Timings
        /// <summary>
        /// Polls once per second. Only the master client acts, when the displayed time shows 0
        /// minutes and 2 seconds or less: 0:03 keeps waiting, 0:02 sends the restart and stops. On
        /// other clients it loops until killed or cancelled.
        /// </summary>
        private System.Collections.Generic.IEnumerator<float> RestartTimeout()
        {
            while (true)
            {
                if (PhotonNetwork.isMasterClient && MainMenuManager.Instance != null && MainMenuManager.Instance.inGamePlayui.remainingTime.Minutes == 0 && MainMenuManager.Instance.inGamePlayui.remainingTime.Seconds <= 2)
                {
                    Mediator.RpcRedirectToGameRestart();
                    yield break;
                }
                yield return Timing.WaitForSeconds(1);
            }
        }

        /// <summary>
        /// Polls every second frame until the server is marked in game and the timer has moved off
        /// the full round length. Then it makes the player visible to others and raises the
        /// restart.
        /// </summary>
        private IEnumerator<float> WaitForServerToStartGame()
        {

            LocalPlayer.ShowPlayer();
            while (secondsRemainingInRound == DataManager.Instance.gameStartData.roundTime * 60 || !_isServerInGame)
            {
                yield return 0;
                yield return 0;
            }

            LocalPlayer.ShowPlayerToOthersOnly();
            _isServerInGame = true;
            _isPlayerInGame = true;
            CallRestartEvent();

        }


        /// <summary>
        /// Both the start event and StartRound come 0.5 seconds into the round. The freeze time is
        /// read before StartRound, and freezeTimePassed fires once that many seconds have passed.
        /// </summary>
        IEnumerator<float> WaitTillFreezeTimeForEachRound()
        {

            yield return Timing.WaitForSeconds(0.5f);
            OnFreezeTimeStart();
            float freezeTime = GetFreezeTime();
            StartRound();
            yield return Timing.WaitForSeconds(freezeTime);
            OnFreezeTimePassed();
        }

        IEnumerator<float> WaitTillBuyTimeForEachRound()
        {

            yield return Timing.WaitForSeconds(0.5f);
            yield return Timing.WaitForSeconds(DataManager.Instance.gameStartData.buyTime);
        }

        #endregion

        /// <summary>
        /// Sets the local player.
        /// </summary>
        /// <param name="setProperty">If set to <c>true</c> set property.</param>
        public void SetLocalPlayer(bool setProperty = true)
        {
            PlayerManager[] availabelPlayers = GameObject.FindObjectsOfType<PlayerManager>();
            for (int i = 0; i < availabelPlayers.Length; i++)
            {
                if (availabelPlayers[i].playerId.IsLocalPlayer())
                {
                    if (setProperty || _isGameStartedOnce)
                    {
                        DebugHelper.Log("Set Local Player mathi Property Set thai");
                        LocalPlayer = availabelPlayers[i];
                    }
                    else
                    {
                        DebugHelper.Log("Set Local Player mathi Local Variable Set thai");
                        _localPlayer = availabelPlayers[i];
                    }
                    return;
                }
            }
        }


        /// <summary>
        /// Runs its body once, guarded by _isLocalPlayerSet, and only with a non-null local player.
        /// It sets up the UI, minimap, camera and audio listener, and the server or master client
        /// sends the start message. It places the player if no start position has arrived, closes
        /// the loading screen and starts the first round's coroutines.
        /// </summary>
        private void OnLocalPlayerSet()
        {
            DebugHelper.Log("LocalPlayer set called ");
            if (_localPlayer != null && !_isLocalPlayerSet)
            {
                DebugHelper.Log("LocalPlayer set ");
                if (MainMenuManager.Instance != null)
                {
                    MainMenuManager.Instance.inGamePlayui.ShowHealth(false);
                    MainMenuManager.Instance.inGamePlayui.ShowKevlarHealth();
                    MainMenuManager.Instance.inGamePlayui.gunStatus.SetGunAmmoText();
                }

                if (minimap != null)
                {
                    minimap.m_Target = _localPlayer.myTransform;
                    minimap.SetMinimap();
                }

                // SetCameraMode needs LocalPlayer already assigned, which is why this comes after
                // the field is set.
                SetCameraMode(defaultCameraMode);
                AudioListenerInstance.Instance.target = _localPlayer.transform;

                // Both branches set the flag, and it must be true before SendGameStartMessage,
                // because restart events are gated on it. Only the server or master client
                // announces the game start.
                if (LocalPlayer.IsServer() || PhotonNetwork.isMasterClient)
                {
                    _isLocalPlayerSet = true;

                    DebugHelper.Log("Sending Game Start message from GameManager <<<<<<<<<<<<<<<<<<<----------------------------------");
                    SendGameStartMessage();
                }
                else
                {
                    _isLocalPlayerSet = true;

                }

                // When no broadcast position has arrived, the player takes its own spawn index;
                // tutorial players keep their placement.
                if (!_startPositionReceivedForLocalPlayer)
                {
                    if (!LocalPlayer.isInTutorial)
                    {

                        LocalPlayer.ResetPlayerPosition(GetNextSpawnPositionIndex());
                    }
                }
                DebugHelper.Log("Local Player position received and closing loading panel");


                if (UIManager.Instance != null)
                {
                    UIManager.Instance.lan_PlayerListPanel.DisableThisPanel();
                }

                StartScreenUIManager.Instance.EnableLoadingScreen(false, null, 0.5f, 1f, () =>
                {
                    AudioManager.Instance.PlayMusic("Game Play Live Music");
                });




                Timing.RunCoroutine(WaitTillFreezeTimeForEachRound());
                Timing.RunCoroutine(WaitTillBuyTimeForEachRound());
            }
        }

        /// <summary>
        /// One-shot handler for the game-start message. An unknown local player is found and
        /// assigned through the property, which runs setup; a known one runs OnLocalPlayerSet
        /// directly, which does nothing if setup has already run. A quick-play master client then
        /// sets rounds played to 1.
        /// </summary>
        private void ActionOnGameStart()
        {
            DebugHelper.Log("Receiving GameStart call in GameManager<<<<<<<<<--------------------------------------------------- : " + _isGameStartedOnce);
            if (!_isGameStartedOnce)
            {
                MainMenuManager.Instance.PlayerIsInGamePlayScene();
                _isGameStartedOnce = true;

                if (_localPlayer == null)
                {
                    DebugHelper.Log("Set LocalPlayer OnGameStart");
                    this.SetLocalPlayer(true);
                }
                else
                {
                    DebugHelper.Log("LocalPlayer Set OnGameStart");
                    OnLocalPlayerSet();
                }
                StartGame();

                if (PhotonNetwork.connected && PhotonNetwork.inRoom)
                {
                    if (PhotonNetwork.isMasterClient)
                    {
                        if (NetworkManager.Instance.IsQuickJoin)
                        {
                            DebugHelper.Log("Setting Round played property to 1 in room ");
                            PhotonPropertiesHelper.SetNoOfRoundsPlayedProperty(1);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This and the wrappers below only forward to the Mediator; the matching "Received"
        /// methods above do the local work.
        /// </summary>
        public void ResetAllPlayersPosition()
        {
            Mediator.ResetAllPlayersPosition();
        }

        public void LogRoundLimitReachedEvent()
        {
            Mediator.LogRoundLimitReachedEvent();
        }

        public void RpcSetPlayersPosition(int id, int positionIndex)
        {
            Mediator.RpcSetPlayersPosition(id, positionIndex);
        }

        public void RpcRestartGame()
        {
            Mediator.RpcRestartGame();
        }

        public void SendGameStartMessage()
        {
            Mediator.SendGameStartMessage();
        }

        public void RpcStartGame()
        {
            Mediator.RpcStartGame();
        }

        /// <summary>
        /// Restart listeners use LocalPlayer, so gameRestart is raised only after local-player
        /// setup has finished.
        /// </summary>
        private void CallRestartEvent()
        {
            if (_isLocalPlayerSet)
            {
                OnGameRestart();
            }
        }

        #region Monobehaviour methods
        /// <summary>
        /// Clears players, spawn points and dealt indexes, so a new level does not inherit entries.
        /// </summary>
        private void ResetAllData()
        {
            playerList.Clear();
            playerListWithId.Clear();
            spawnPoints.Clear();
            _positionIndexes.Clear();
        }

        private void Awake()
        {
            ResetAllData();
            if (_instance == null)
            {
                _instance = this;
            }
            // Unity calls OnEnable after Awake on the same object, so these statics are cleared
            // before this instance subscribes its own restart listener.
            GameManager.gameRestart=null;
            GameManager.cameraModeChanged=null;
            GameManagerMediator.CreateInstance(this);
            // Keeps the device screen from sleeping during play.
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            secondsRemainingInRound = DataManager.Instance.gameStartData.RoundTime * 60;
        }

        

        void OnEnable()
        {
            GameManager.gameRestart += OnGameRestartListener;
        }

        void OnDisable()
        {
            GameManager.gameRestart -= OnGameRestartListener;
        }

        private static bool applicationIsQuitting = false;
        public void OnDestroy()
        {
            applicationIsQuitting = true;
        }

        private void Start()
        {
            // Runs after Awake has cleared spawnPoints, so the maze's spawn points are registered
            // into an empty map.
            InitializeMazeData();
        }
        #endregion
    }
}
