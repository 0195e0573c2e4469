/*
 * Runs one player's life cycle in a networked, round-based shooter. It sets the player up as local
 * or remote in Start, tracks alive, hidden and round-won state, and handles death, respawn and
 * round restarts. Network traffic goes through Mediator, and each state change is raised through a
 * delegate or Action field that is null-checked first. Death goes through MakePlayerDead and
 * revival through MakePlayerLive, reached from OnGameRestart or OnPlayerRespawnedListener. Kills
 * flow through YouKilledEnemy into the counters and in-game event calls. Start waits two frames
 * and registers GameManager events 0.5 s later; Initialization later makes the player the game's
 * LocalPlayer.
 */
using torrelio.ui.mazemilitia;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MovementEffects;
using System;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class PlayerManager : MonobehaviorBase, IPlayerManagerParticipant, IPlayerParticipant
    {
        /// <summary>
        /// OnNotificationCall passes only the text, so its listeners get the defaults of 1 s per
        /// blink and 3 blinks.
        /// </summary>
        public delegate void NotificationCall(string text, float timeForSingleBlink = 1f, int noOfBlinks = 3);

        public delegate void OnePlayerDied(string deadPlayer, string shooterPlayer, string weaponUsed);

        public delegate void PlayerDied();

        public delegate void PlayerRespawned();

        /// <summary>
        /// Holds plain counters. playerMissionProgress totals across rounds and is sent to other
        /// peers. playerRoundProgress counts kills since the last death and drives the multi-kill
        /// streaks in ProcessRoundProgress.
        /// </summary>
        public class PlayerMissionProgressData
        {
            private int _noOfDeaths;

            private int _noOfKills;

            private int _noOfWins;

            public int NoOfKills
            {
                get { return _noOfKills; }
                set { _noOfKills = value; }
            }

            public int NoOfDeaths
            {
                get { return _noOfDeaths; }
                set { _noOfDeaths = value; }
            }

            public int NoOfWins
            {
                get { return _noOfWins; }
                set { _noOfWins = value; }
            }

            /// <summary>
            /// Zeroes all three counters. MakePlayerDead calls it on round progress, and
            /// OnGameRestart calls it on mission progress once the round limit has been reached.
            /// </summary>
            public void ResetData()
            {
                NoOfKills = 0;
                NoOfDeaths = 0;
                NoOfWins = 0;
            }
        }

        public CameraController fpsCamera;

        public CameraController thirdPersonCamera;

        public PlayerAnimationController animationController;

        public PlayerHealth playerHealth;

        public playercontroller fpsController;

        public PlayerId playerId;

        public WeaponManager weaponManager;

        public bl_MiniMapItem miniMapItem;

        public MinimapsItemsController minimapsItemsController;

        public EventRegister eventRegister;

        public PlayerViewManager playerViewManager;

        /// <summary>
        /// OnTriggerEnter and IsRespawnable call into this without a null check, so it has to be
        /// assigned before a gate is touched or respawnability is asked.
        /// </summary>
        public IPlayerAbilityParameters playerAbilityParameters;

        public bool gameethaydamagenailevanu;

        public PlayerRotation playerRotation;

        public playercontroller playercontroller;

        public Transform aimTarget;

        public GameObject shadow;

        public PlayerDetector playerDetector;

        public PlayerDamageHandler damageHandler;

        public PlayerUiManager playerUiManager;

        public RagdollController ragdollController;

        public PropackEffector propackEffector;

        public PlayerConfig playerConfig;

        public WeaponsInputTrigger inputTrigger;

        public PlayerCollisionResponse playerCollisionResponse;

        public PlayerBoneColliderManager playerBoneColliderManager;

        /// <summary>
        /// Set by MotaSutaliyaThiVagyu. MakePlayerDead reads it to report "FragGrenade" as the
        /// weapon, and the killer's YouKilledEnemy reads it to pick the grenade kill event. It is
        /// cleared on restart, on respawn and after that event fires.
        /// </summary>
        public bool gonnaBeKilledByGrenade;

        /// <summary>
        /// Recomputed by PlayerVisible: true while playersInMyView holds at least one entry.
        /// </summary>
        public bool autoFireRequired;

        private bool _hasWonRound;

        /// <summary>
        /// Assigned only by SetCameraConfig when a camera is enabled, so it stays null until
        /// EnableFPSCamera or EnableThirdPersonCamera is called with true. GetCurrentCamera and
        /// ChangeSpectatorTargetForDeadCamera dereference it without a check.
        /// </summary>
        private CameraController _currentCamera;

        [SerializeField]
        private AudioListener _audioListener;

        /// <summary>
        /// Seconds after the dead animation starts before DeadAnimation stops the animator.
        /// </summary>
        [SerializeField]
        private float _deathAnimationLength = 1.15f;

        /// <summary>
        /// Resolved from the "Body" layer in Start. HasLaserHitTarget compares hits against it, so
        /// before Start reaches that line it holds the int default 0.
        /// </summary>
        private int _layerOfTarget;

        public ICommand setDeadEffectCameraCommand;

        [SerializeField]
        private bool _isAi;

        public Action resetCallOnGameRestart;

        public Action wonRound;

        public System.Action winnigCelebrationCompleted;

        /// <summary>
        /// Sent to other peers as shorts through SendKillCount and SendDeathCount, and overwritten
        /// by ReceiveKillCount and ReceiveDeathCount on the receiving side.
        /// </summary>
        public PlayerMissionProgressData playerMissionProgress = new PlayerMissionProgressData();

        public PlayerMissionProgressData playerRoundProgress = new PlayerMissionProgressData();

        /// <summary>
        /// waitTime and serverExtraWaitTime set the delay in DelayedInitialization.
        /// </summary>
        public float waitTime = 6f;

        public float serverExtraWaitTime = 2f;

        /// <summary>
        /// Applied evenly to the local player's transform in Start: 1.8 gives a scale of (1.8, 1.8,
        /// 1.8).
        /// </summary>
        public float localPlayerScaleFactor = 1.8f;

        public float playerheight = 5f;

        public float deathTimeForce = 200f;

        public IPlayerObjectProvider playerObjectProvider = new PlayerObjectProviderFromGameManager();

        public NotificationCall notificationCall;

        public PlayerDied playerDied;

        public PlayerDied prePlayerDiedEvent;

        public OnePlayerDied onePlayerDied;

        public PlayerRespawned playerRespawned;

        public Action<string, object> killedEnemiesWithoutDeath;

        /// <summary>
        /// Set by OnRoundLimitReached. OnGameRestart reads it to decide whether mission totals are
        /// wiped and clears it afterwards; a respawn also clears it.
        /// </summary>
        private bool isRoundLimitReached;

        /// <summary>
        /// PlayerVisible keeps it free of duplicates by checking Contains before Add.
        /// </summary>
        public List<GameObject> playersInMyView = new List<GameObject>();

        private RaycastHit _childHit;

        /// <summary>
        /// The root object the laser last hit on the target layer. HasLaserHitTarget clears it
        /// whenever the laser touches anything on another layer.
        /// </summary>
        private GameObject _lastTargetPlayer;

        private GameObject targetPlayer;

        private Transform targetTransform;

        public bool isInTutorial;

        /// <summary>
        /// Set only on the local player in MakePlayerDead, to the last shooter when that shooter is
        /// not this player. YouKilledEnemy raises a revenge event when the victim matches it and
        /// then clears it. OnGameRestart also clears it.
        /// </summary>
        [SerializeField]
        private GameObject _myLastKiller;

        /// <summary>
        /// Starts true. Only MakePlayerDead sets it false, and only MakePlayerLive sets it true
        /// again.
        /// </summary>
        private bool _isAlive = true;

        /// <summary>
        /// Guards Hideplayer and ShowPlayer, so repeated calls in the same direction do nothing
        /// after the first.
        /// </summary>
        public bool isPlayerHidden;

        private SkinnedMeshRenderer[] _skinnedMeshRenderers;

        private MeshRenderer[] _meshes;

        /// <summary>
        /// Snapshot that DisableColldiers takes. EnableColldiers re-enables exactly these colliders
        /// and then drops the array.
        /// </summary>
        private Collider[] _colliders;

        /// <summary>
        /// How many respawn requests RespawnCallRepeatation sends.
        /// </summary>
        public int noOfTimeRespawnCall = 3;

        /// <summary>
        /// IsLocalPlayer ANDs this with Mediator.IsLocalPlayer(). Start's local branch sets it
        /// false, and DelayedInitialization sets it true again. In between, IsLocalPlayer reports
        /// false for the local player, while code that asks Mediator.IsLocalPlayer() directly still
        /// sees it as local.
        /// </summary>
        private bool _isLocalPlayer = true;

        /// <summary>
        /// Run once at the end of EventRegisterDelay, for local players only, and only if it has
        /// been assigned by then.
        /// </summary>
        public System.Action actionToPerformFromInjector;

        public bool eventRegistered;

        /// <summary>
        /// Every network-facing method forwards to this without a null check. Awake calls
        /// PlayerManagerMediator.CreateInstance(this) before any of them can run from Start.
        /// </summary>
        public PlayerManagerMediator Mediator
        {
            get;
            set;
        }

        public bool IsAI
        {
            get { return _isAi; }
            set { _isAi = value; }
        }

        /// <summary>
        /// Forwards a streak name and a count of 1 to the listener, but stays silent in the
        /// tutorial or when nobody listens.
        /// </summary>
        private void OnKilledEnemyWithoutDeath(string property, object totalKill)
        {
            if (this.killedEnemiesWithoutDeath != null && !isInTutorial)
            {
                this.killedEnemiesWithoutDeath(property, totalKill);
                return;
            }
        }

        /// <summary>
        /// Each of the On* raisers below invokes its delegate only when it has subscribers, so
        /// raising an event with no listeners does nothing.
        /// </summary>
        public void OnPlayerDied()
        {
            if (playerDied != null)
            {
                playerDied();
            }
        }

        public void OnPrePlayerDiedEvent()
        {
            if (prePlayerDiedEvent != null)
            {
                prePlayerDiedEvent();
            }
        }

        public void OnOnePlayerDied(string deadPlayer, string shooterPlayer, string weaponUsed)
        {
            if (onePlayerDied != null)
            {
                onePlayerDied(deadPlayer, shooterPlayer, weaponUsed);
            }
        }

        public void OnPlayerRespawned()
        {
            if (playerRespawned != null)
            {
                playerRespawned();
            }
        }

        public void OnResetCallOnGameRestart()
        {
            if (resetCallOnGameRestart != null)
            {
                resetCallOnGameRestart();
            }
        }

        public void OnRoundVictory()
        {
            if (this.wonRound != null)
            {
                this.wonRound();
            }
        }

        public void OnNotificationCall(string message)
        {
            if (notificationCall != null)
            {
                notificationCall(message);
            }
        }

        public void OnWinningCelebrationCompleted()
        {
            if (this.winnigCelebrationCompleted != null)
            {
                this.winnigCelebrationCompleted();
            }
        }

        /// <summary>
        /// Sets the flag and hides the player 0.8 s later through InvokeActionCancelEnabled.
        /// </summary>
        public void OnRoundLimitReached()
        {
            this.isRoundLimitReached = true;
            this.InvokeActionCancelEnabled(Hideplayer, 0.8f);
        }

        void OnCameraModeChnaged()
        {
            if (IsLocalPlayer() && playerUiManager != null)
            {
                playerUiManager.OnCameraModeChanged();
            }
        }

        /// <summary>
        /// Subscribed to GameManager.gameRestart in EventRegisterDelay. A dead player is revived
        /// first. A local player also clears its last killer, turns auto-shoot and the laser back
        /// on, advances the currency round and resets damage handling. Every instance then resets
        /// weapons, the round-won flag and the ragdoll. Mission totals are wiped only when the
        /// round limit was hit, so they carry over ordinary restarts. The flag is read before being
        /// cleared at the end.
        /// </summary>
        void OnGameRestart()
        {
            this.gonnaBeKilledByGrenade = false;
            if (!IsAlive())
            {
                MakePlayerLive();
                {
                    if (IsLocalPlayer())
                    {
                        DebugHelper.Log("Enabling lase Beam Line for on Game Restart : " + base.name, this.GetType().Name);
                    }
                }
            }
            if (IsLocalPlayer())
            {
                _myLastKiller = null;
                SwitchOnAutoShoot(true);
                OnResetCallOnGameRestart();
                CurrencyManager.Instance.NextRound();
                DebugHelper.Log("Enabling LaserLine", this.GetType().Name);
                SwitchOnLaser(true);
                damageHandler.OnGameRestart();
            }
            if (this.isRoundLimitReached)
            {
                playerMissionProgress.ResetData();
            }
            weaponManager.OnGameRestart();
            this._hasWonRound = false;
            this.isRoundLimitReached = false;
            this.ragdollController.DisableRagdoll();
        }

        /// <summary>
        /// Revives like a restart but keeps mission totals and does not touch auto-shoot or
        /// currency. The reset callback fires only for a local player who was dead. The laser,
        /// damage handler and laser beam are reset for local players even if already alive.
        /// </summary>
        public void OnPlayerRespawnedListener()
        {
            this.gonnaBeKilledByGrenade = false;
            if (!IsAlive())
            {
                if (IsLocalPlayer())
                {
                    OnResetCallOnGameRestart();
                }
                MakePlayerLive();
            }
            if (IsLocalPlayer())
            {
                DebugHelper.Log("Enabling LaserLine", this.GetType().Name);
                SwitchOnLaser(true);
                damageHandler.OnPlayerRespawned();
                weaponManager.laserBeam.OnPlayerRespawned();
            }
            this._hasWonRound = false;
            this.isRoundLimitReached = false;
            this.ragdollController.DisableRagdoll();
        }

        public void OnFreezeTimePassed()
        {
            damageHandler.EnableTakeDamage();
        }

        /// <summary>
        /// Ignored while the player is alive, so duplicate respawn requests (RespawnCallRepeatation
        /// sends three by default) revive the player only once. A local player is moved to the next
        /// spawn position before being revived, and listeners are then told of the respawn.
        /// </summary>
        public void RespawnPlayerReceived()
        {
            DebugHelper.Log("Respawn call Received : " + gameObject.name+"and is Alive : "+IsAlive());
            if (!IsAlive())
            {
                if (IsLocalPlayer())
                {
                    ResetPlayerPosition(GameManager.Instance.GetNextSpawnPositionIndex());
                }
                OnPlayerRespawnedListener();
                OnPlayerRespawned();
            }
        }

        /// <summary>
        /// Replaces the local total with the received value; the short widens to int without loss.
        /// </summary>
        public void ReceiveKillCount(short killCount)
        {
            playerMissionProgress.NoOfKills = killCount;
        }

        public void ReceiveDeathCount(short deathCount)
        {
            playerMissionProgress.NoOfDeaths = deathCount;
        }

        public void ReceivedAvailabilityMessage()
        {
            ShowPlayer();
        }

        public void SendAvailabilityMessage()
        {
            Mediator.SendAvailabilityMessage();
        }

        public void RespawnPlayer()
        {
            DebugHelper.Log("Respawn calling : " + gameObject.name);
            RespawnPlayerReceived();
        }

        /// <summary>
        /// With noOfTimeRespawnCall = 3, count runs 1, 2, 3, so three requests go out, each
        /// followed by a 0.2 s wait. A value of 0 or less sends none. It is driven by the Timing
        /// coroutine runner, hence IEnumerator&lt;float&gt;.
        /// </summary>
        IEnumerator<float> RespawnCallRepeatation()
        {
            var count = 1;
            while (count <= noOfTimeRespawnCall)
            {
                Mediator.RespawnPlayer();
                count++;
                yield return Timing.WaitForSeconds(0.2f);
            }
        }


        public void RestartGame()
        {
            Mediator.RestartGame();
        }

        public bool IsServer()
        {
            return Mediator.IsServer();
        }

        public bool IsLocalPlayer()
        {
            return _isLocalPlayer && Mediator.IsLocalPlayer();
        }

        public void SendKillCount(short killCount)
        {
            Mediator.SendKillCount(killCount);
        }

        public void SendDeathCount(short deathCount)
        {
            Mediator.SendDeathCount(deathCount);
        }

        /// <summary>
        /// Example: two players visible, one reported not visible, leaves a count of 1, so
        /// autoFireRequired stays true. Removing a player not in the list changes nothing.
        /// </summary>
        public void PlayerVisible(GameObject player, bool visible)
        {
            if (visible)
            {
                if (!playersInMyView.Contains(player))
                {
                    playersInMyView.Add(player);
                }
            }
            else
            {
                playersInMyView.Remove(player);
            }
            autoFireRequired = (playersInMyView.Count > 0);
        }

        /// <summary>
        /// In the tutorial each fire event also adds one ammo of the current weapon through
        /// AmmoPurchased.
        /// </summary>
        public void FireEvent()
        {
            playerUiManager.FireEvent();
            if (isInTutorial)
            {
                weaponManager.AmmoPurchased(weaponManager.currentWeapon.weaponName, 1);
            }
        }

        public void MotaSutaliyaThiVagyu()
        {
            this.gonnaBeKilledByGrenade = true;
        }

        // Use this for initialization

        private void Awake()
        {
            // Creating the mediator and damage handler here, before any Start runs, means Start
            // and its coroutines can use Mediator and damageHandler straight away.
            PlayerManagerMediator.CreateInstance(this);
            damageHandler = new PlayerDamageHandler(this);
        }

        /// <summary>
        /// Waits two end-of-frames before reading local status and branching into remote or local
        /// setup.
        /// </summary>
        IEnumerator Start()
        {
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            // Copies the combined local flag. For a local player, SetLocalStatus(false) below
            // overrides it again until DelayedInitialization.
            _isLocalPlayer = IsLocalPlayer();

            _layerOfTarget = LayerMask.NameToLayer("Body");

            StartCoroutine(EventRegisterDelay());

            // The laser stays off until DelayedInitialization, a restart or a respawn turns it on.
            SwitchOnLaser(false);

            if (ragdollController != null)
            {
                ragdollController.DisableRagdoll();
            }

            // Remote players start hidden and go on the "Body" layer so the local laser's
            // HasLaserHitTarget matches them. They are tagged "Enemy", lose their cameras, and
            // lose their rotation, input-trigger and detector components.
            if (!Mediator.IsLocalPlayer())
            {
                Hideplayer();
                playerViewManager.NotLocalPlayer();
                weaponManager.NotLocalPlayer();
                weaponManager.OnPlayerViewChanged(false);
                gameObject.SetLayer(_layerOfTarget, true);
                // Moves the collision responder onto the first bone collider, so boneColliders
                // needs at least one entry here.
                playerCollisionResponse.transform.SetParent(playerBoneColliderManager.boneColliders[0].transform);
                // The Vector2 zero converts implicitly to a Vector3 zero, which centres the
                // responder on that bone.
                playerCollisionResponse.transform.localPosition = Constants.vector2Zero;
                playerCollisionResponse.SetTriggerLayer();
                aimTarget.gameObject.layer = LayerMask.NameToLayer("PlayerDetector");
                gameObject.tag = "Enemy";
                fpsCamera.EnableCamera(false);
                thirdPersonCamera.EnableCamera(false);
                Destroy(playerRotation);
                DebugHelper.Log("Removing Input trigger" + gameObject.name + gameObject.GetInstanceID());
                Destroy(GetComponent<WeaponsInputTrigger>());
                if (playerUiManager != null)
                {
                    playerUiManager.AmNotLocalPlayer();
                }
                if(playerDetector)
                {
                    Destroy(playerDetector);
                }
            }
            else
            {
                DebugHelper.Log("Start Method Called from Local Player");
                // Keeps IsLocalPlayer false until DelayedInitialization finishes, even though the
                // mediator already reports this player as local.
                SetLocalStatus(false);
                this.myTransform.localScale = Constants.vector3One * localPlayerScaleFactor;
                gameObject.SetLayer(LayerMask.NameToLayer("Player"));

                // The local player has no minimap marker of its own and no collider on its aim
                // target. Removing that collider means its own laser raycast cannot hit it.
                miniMapItem.HideItem();
                Destroy(miniMapItem);
                Destroy(minimapsItemsController);
                Destroy(aimTarget.GetComponent<Collider>());


                if (playerUiManager != null)
                    playerUiManager.AmLocalPlayer(this);
            }
        }

        private void Update()
        {
            // Holding Left Shift and pressing D kills the local player through the normal death
            // path.
            if (IsLocalPlayer() && Input.GetKeyDown(KeyCode.D) && Input.GetKey(KeyCode.LeftShift))
            {
                MakePlayerDead();
            }
        }

        /// <summary>
        /// Undoes what EventRegisterDelay registered. Removing a handler that was never added to a
        /// C# event does nothing, so this is fine even if the player is destroyed before that delay
        /// ends.
        /// </summary>
        void OnDestroy()
        {
            GameManager.gameRestart -= OnGameRestart;
            GameManager.cameraModeChanged -= OnCameraModeChnaged;

            if (this.playerId != null)
            {
                this.playerId.UnRegisterFromGameManager();
            }
            if (this.eventRegister != null)
            {
                eventRegister.UnRegisterEvent();
            }

            if (!IsLocalPlayer())
            {
                this.minimapsItemsController.StopShowItemsOnMinimap();
            }
        }
        /// <summary>
        /// After 0.2 s it waits again. A server that is also the local player waits 6 + 2 = 8 s;
        /// every other case waits 6 + 1 = 7 s, so 8.2 s or 7.2 s in total. It then polls every two
        /// frames until GameManager exists, registers this instance as LocalPlayer, marks it local,
        /// turns on the laser and starts sending transform data.
        /// </summary>
        IEnumerator DelayedInitialization()
        {
            yield return new WaitForSeconds(0.2f);

            DebugHelper.Log("PlayerManager Delay Started : " + Time.time);
            float waitTimeTemp = waitTime + (IsServer() && Mediator.IsLocalPlayer() ? serverExtraWaitTime : 1);
            DebugHelper.Log("WaitTime : " + waitTimeTemp + " : " + IsServer());
            yield return new WaitForSeconds(waitTimeTemp);
            DebugHelper.Log("Player is going to assign LocalPlayer");
            while (GameManager.Instance == null)
            {
                yield return null;
                yield return null;
            }
            {
                GameManager.Instance.LocalPlayer = this;
            }
            SetLocalStatus(true);
            SwitchOnLaser(true);
            this.eventRegister.transformSync.StartTransformDataTransmission();
        }
        /// <summary>
        /// Configures the player and then starts the delayed step that makes it the game's
        /// LocalPlayer, so only the instance meant to be local should call this.
        /// </summary>
        public void Initialization()
        {
            playerConfig.Initialize();
            StartCoroutine(DelayedInitialization());
        }

        /// <summary>
        /// Only the local player's laser beam drives auto-fire, so the call does nothing for remote
        /// players.
        /// </summary>
        public void SwitchOnAutoShoot(bool on)
        {
            if(IsLocalPlayer())
            {
                this.weaponManager.laserBeam.SwitchAutoFireOn(on);
            }
        }

        /// <summary>
        /// Line and raycast are always toggled together, so the visible beam and hit detection
        /// never disagree.
        /// </summary>
        public void SwitchOnLaser(bool on)
        {
            this.weaponManager.EnableLaserBeamLine(on);
            this.weaponManager.EnableLaserBeamRaycast(on);
        }

        /// <summary>
        /// Pushes both mission totals to other peers in one call; InitializeAgain does this before
        /// re-initialising the config.
        /// </summary>
        public void SendKillAndDeathCount()
        {
            SendKillCountMethod();
            SendDeathCountMethod();
        }

        public void InitializeAgain()
        {
            SendKillAndDeathCount();
            playerConfig.InitializeAgain();
        }

        /// <summary>
        /// The int total is narrowed to short for sending, so only values up to 32767 arrive
        /// unchanged.
        /// </summary>
        public void SendKillCountMethod()
        {
            SendKillCount((short)this.playerMissionProgress.NoOfKills);
        }

        public void SendDeathCountMethod()
        {
            SendDeathCount((short)this.playerMissionProgress.NoOfDeaths);
        }

        /// <summary>
        /// Runs 0.5 s after Start's two-frame wait. It subscribes to the GameManager events that
        /// OnDestroy removes, registers network events with the local flag, and marks
        /// eventRegistered.
        /// </summary>
        IEnumerator EventRegisterDelay()
        {
            yield return new WaitForSeconds(0.5f);
            GameManager.gameRestart += OnGameRestart;
            GameManager.cameraModeChanged += OnCameraModeChnaged;

            this.eventRegister.RegisterEvent(Mediator.IsLocalPlayer());
            this.eventRegistered = true;
            if (Mediator.IsLocalPlayer() && this.actionToPerformFromInjector != null)
            {
                this.actionToPerformFromInjector();
            }
        }

        public void SetLocalStatus(bool isLocal, bool setWeaponStatus = false)
        {
            this._isLocalPlayer = isLocal;
        }

        /// <summary>
        /// Touching a "Gate" trigger wins the round only once: HasWonRound blocks repeats. The
        /// player's abilities must allow opening gates, and GameManager must allow it. A local,
        /// living player who touches the gate too early gets a notification instead.
        /// </summary>
        public void OnTriggerEnter(Collider collision)
        {
            if (collision.transform.CompareTag("Gate"))
            {
                if(!HasWonRound() && playerAbilityParameters.CanPlayerOpenGate())
                {
                    if(GameManager.Instance.IsPlayerAllowedToOpenGate())
                    {
                        WonRound();
                        collision.GetComponentInParent<GateController>().OpenGate();
                        Timing.RunCoroutine(this.WinningCelebration());
                    }
                    else if(IsLocalPlayer() && IsAlive())
                    {
                        OnNotificationCall("You must kill all the opponents to open Gate");
                    }
                }
            }
        }

        /// <summary>
        /// Called after this player's own kill counter has been increased, so a count of 1 means
        /// this was its first kill, and anything above 1 rules out first blood. Otherwise first
        /// blood holds only if no other player in playerList has a kill. Example: own count 1, all
        /// others 0, gives true. Another player's totals come from ReceiveKillCount.
        /// </summary>
        public bool IsThisFirstBlood()
        {
            List<PlayerManager> players = new List<PlayerManager>(GameManager.Instance.playerList.Values);
            bool isFirstBlood = true;
            if(this.playerMissionProgress.NoOfKills > 1)
            {
                isFirstBlood = false;
            }
            else
            {
                for (int i = 0; i < players.Count; i++)
                {
                    if (players[i].gameObject != gameObject)
                    {
                        if (players[i].playerMissionProgress.NoOfKills > 0)
                        {
                            isFirstBlood = false;
                        }
                    }
                }
            }
            return isFirstBlood;
        }

        /// <summary>
        /// Only the local player records kills. It raises mission and round counters, sends the new
        /// total, updates persistent stats outside the tutorial, checks streaks, updates the
        /// weapon's counter, raises kill-type events, credits currency and notifies the UI.
        /// </summary>
        public void YouKilledEnemy(Transform victim)
        {
            if (IsLocalPlayer())
            {
                playerMissionProgress.NoOfKills++;
                SendKillCountMethod();
                if (!isInTutorial)
                {
                    torrelio.ui.mazemilitia.DataManager.Instance.Gamedata.Kills++;
                    torrelio.ui.mazemilitia.DataManager.Instance.sassonKill++;
                }

                //Local Container records
                playerRoundProgress.NoOfKills++;
                // Must run after the round counter is increased, so the second kill since the last
                // death matches case 2.
                ProcessRoundProgress();
                if (IsLocalPlayer())
                {
                    weaponManager.currentWeapon.UpdateKillCounter();
                }
                if (InGameEvents.Instance && !isInTutorial)
                {
                    //After Kill
                    if(IsThisFirstBlood())
                    {
                        InGameEvents.Instance.FirstBloodEventCall();
                    }
                    InGameEvents.Instance.EventKill++;
                    // Survivor triggers when this player's health is at or below the configured
                    // threshold at the moment of the kill.
                    if (playerHealth.Health <= torrelio.ui.mazemilitia.DataManager.Instance.survivorHelathValue)
                    {
                        InGameEvents.Instance.SurvivorEventCall();
                    }
                    if (victim.gameObject == _myLastKiller)
                    {
                        InGameEvents.Instance.RevengeEventCall();
                        this._myLastKiller = null;
                    }
                    //Kill Type
                    PlayerManager deadPlayer = playerObjectProvider.GetPlayer(victim.name);
                    if (deadPlayer && deadPlayer.gonnaBeKilledByGrenade)
                    {
                        InGameEvents.Instance.GrenadeKillEventCall();
                        deadPlayer.gonnaBeKilledByGrenade = false;
                    }
                    else
                    {
                        if (weaponManager.currentWeapon.weaponName == "BaseballBat" || weaponManager.currentWeapon.weaponName == "Knife")
                        {
                            InGameEvents.Instance.MeleeKilleEventCall();
                        }
                        else if (weaponManager.currentWeapon.weaponName == "RemoteC4")
                        {
                            InGameEvents.Instance.RemoterKillEventCall();
                        }
                    }
                    //Long Shot
                    if (FastImplementations.Distance(victim.position, myTransform.position) >= torrelio.ui.mazemilitia.DataManager.Instance.longShotDistance)
                    {
                        InGameEvents.Instance.LongShotEventCall();
                    }
                }
                CurrencyManager.Instance.KilledEnemy();
                if (playerUiManager != null)
                {
                    playerUiManager.YouKilledEnemy();
                }
            }
        }

        /// <summary>
        /// Maps kills since the last death to streak names: 2 is "doublekill", 3 "triplekill", 4
        /// "fourkill". Counts of 1 or 5 and above raise nothing. MakePlayerDead resets the counter.
        /// </summary>
        private void ProcessRoundProgress()
        {
            if (!this.isInTutorial)
            {
                switch (playerRoundProgress.NoOfKills)
                {
                    case 2:
                        OnKilledEnemyWithoutDeath("doublekill", 1);
                        break;
                    case 3:
                        OnKilledEnemyWithoutDeath("triplekill", 1);
                        break;
                    case 4:
                        OnKilledEnemyWithoutDeath("fourkill", 1);
                        break;
                }
            }
        }

        /// <summary>
        /// A hit counts as a target only on the layer from Start. Any other hit drops the
        /// remembered target.
        /// </summary>
        public bool HasLaserHitTarget(GameObject other)
        {
            bool targetReached = other.layer == this._layerOfTarget;
            if (!targetReached)
            {
                this._lastTargetPlayer = null;
            }
            return targetReached;
        }

        public void PlayerPakdayo(PlayerManager targetPlayer)
        {
            if (playerUiManager != null)
                playerUiManager.PlayerPakdayo(targetPlayer);
            if (isInTutorial)
            {
                TutorialManager.Instance.PlayerAimCallback(targetPlayer);
            }
        }

        public void PlayerBhagiGayo(PlayerManager targetPlayer)
        {
            if (playerUiManager != null)
                playerUiManager.PlayerBhagiGayo(targetPlayer);
        }

        /// <summary>
        /// Works on the hit collider's root object. The remembered target changes only when a
        /// different instance is hit, and a local player fires its weapon on every target-layer
        /// hit, whether or not the target changed.
        /// </summary>
        public void OnLaserHitSomething(Collider other)
        {
            if (HasLaserHitTarget(other.gameObject))
            {
                this.targetTransform = other.transform.root;
                if (this._lastTargetPlayer != null)
                {
                    if (targetTransform.gameObject.GetInstanceID() != this._lastTargetPlayer.GetInstanceID())
                    {
                        this.targetPlayer = null;
                        this.targetPlayer = targetTransform.gameObject;
                        if (this.targetPlayer)
                        {
                            this._lastTargetPlayer = targetPlayer;
                        }
                    }
                }
                else
                {
                    this._lastTargetPlayer = targetTransform.gameObject;
                }
                if (IsLocalPlayer())
                {
                    weaponManager.TriggerWeaponFire();
                }
            }
        }

        public bool IsAlive()
        {
            return _isAlive;
        }

        public bool IsRespawnable()
        {
            return playerAbilityParameters.IsRespawnable();
        }

        public void RunMethod(Action method)
        {
            if (method != null)
            {
                method();
            }
        }

        /// <summary>
        /// Needs a current camera, so a camera must have been enabled before this is called.
        /// </summary>
        public void ChangeSpectatorTargetForDeadCamera()
        {
            _currentCamera.ChangeSpectatorCameraTargetPlayer();
        }

        public bool HasWonRound()
        {
            return _hasWonRound;
        }

        public void WonRound()
        {
            _hasWonRound = true;
            OnRoundVictory();
        }

        /// <summary>
        /// Places the player at the spawn position with that index and turns the laser line back
        /// on. The laser raycast is left as it is; SwitchOnLaser turns it on during respawn
        /// handling.
        /// </summary>
        public void ResetPlayerPosition(int positionIndex)
        {
            DebugHelper.Log("Player : " + playerId.PlayerName + " gets " + positionIndex + "th position", GetType().Name);
            DebugHelper.Log("Player : " + playerId.PlayerName + " gets " + GameManager.Instance.GetSpawnPositionAt(positionIndex) + " position", GetType().Name);
            this.myTransform.position = GameManager.Instance.GetSpawnPositionAt(positionIndex);
            this.weaponManager.EnableLaserBeamLine(true);
        }

        private void StopAnimator()
        {
            this.animationController.StopAnimation();
        }

        /// <summary>
        /// The animator is stopped _deathAnimationLength seconds after the dead animation starts,
        /// through InvokeActionCancelEnabled.
        /// </summary>
        private void DeadAnimation()
        {
            this.animationController.StartDeadAnimation();
            this.InvokeActionCancelEnabled(StopAnimator, _deathAnimationLength);
        }

        /// <summary>
        /// Does nothing if already dead, so repeated kills count only once. A local player records
        /// its killer, loses player control, gets the dead camera effect and sends its death total.
        /// A death counts towards mission totals only outside the tutorial and when the last
        /// shooter was not this player; the persistent death stat counts every death. Every
        /// instance then drops its shadow and collision and informs listeners. _isAlive turns false
        /// only after OnPlayerDied and OnOnePlayerDied, so those listeners still see IsAlive() as
        /// true.
        /// </summary>
        public void MakePlayerDead()
        {
            if (IsAlive())
            {
                this.eventRegister.transformSync.OnPlayerDead();
                OnPrePlayerDiedEvent();
                AudioManager.Instance.PlaySFX("Kill sound");
                if (IsLocalPlayer())
                {
                    damageHandler.OnPlayerDied();

                    if (this.playerHealth.GetLastAmmoShooter() != gameObject)
                    {
                        this._myLastKiller = this.playerHealth.GetLastAmmoShooter();
                        if(!isInTutorial)
                        {
                            playerMissionProgress.NoOfDeaths++;
                        }
                    }
                    playerRoundProgress.ResetData();
                    torrelio.ui.mazemilitia.DataManager.Instance.Gamedata.Deaths++;
                    if(InGameEvents.Instance)
                    {
                        InGameEvents.Instance.ResetAllValues();
                    }
                    this.fpsController.controller.enabled = false;
                    setDeadEffectCameraCommand.Execute();
                    if (this._currentCamera != null)
                    {
                        this._currentCamera.StartDeadEffect(this.myTransform, 2f);
                    }
                    weaponManager.laserBeam.OnPlayerDied();
                    SendDeathCountMethod();
                    if (playerUiManager != null)
                    {
                        playerUiManager.OnLocalPlayerDied();
                    }
                }
                shadow.SetActive(false);
                DisableCollision();
                OnPlayerDied();

                // The kill feed names the grenade when the grenade flag is set, otherwise the
                // shooter's current weapon; it is skipped when the shooter cannot be found by
                // name.
                if (this.playerHealth.GetLastAmmoShooter() != null)
                {
                    PlayerManager shooter = this.playerObjectProvider.GetPlayer(this.playerHealth.GetLastAmmoShooter().name);
                    if (shooter != null)
                        OnOnePlayerDied(playerId.PlayerName, shooter.playerId.PlayerName, gonnaBeKilledByGrenade ? "FragGrenade" : shooter.weaponManager.currentWeaponName);
                }
                this._isAlive = false;
                if (GameManager.Instance != null)
                    GameManager.Instance.CheckForNotification();
                if (ragdollController != null)
                {
                    GameObject lastShooter = playerHealth.GetLastAmmoShooter();
                    // The ragdoll is pushed away from the shooter: a shooter at (0,0,0) and this
                    // player at (3,0,4) give the direction (3,0,4). With no shooter it falls
                    // backwards. The force depends on the damage source.
                    Vector3 impactDirection = lastShooter != null ? this.myTransform.position - lastShooter.transform.position : -this.myTransform.forward;
                    ragdollController.EnableRagdoll(impactDirection, weaponManager.GetDeathImpactForceOf( playerHealth.GetDamageParameters().sourceId));
                }
            }
        }

        /// <summary>
        /// Collision returns 1 s later through EnablePlayer, not at once. The shadow comes back
        /// only when the player is not hidden.
        /// </summary>
        public void MakePlayerLive()
        {
            this._isAlive = true;
            if (IsLocalPlayer())
            {
                this.fpsController.controller.enabled = true;
            }
            EnablePlayer();
            if (!isPlayerHidden)
            {
                shadow.SetActive(true);
            }
        }

        /// <summary>
        /// Disabling does not clear _currentCamera, so it can still point at the camera just turned
        /// off.
        /// </summary>
        public void EnableFPSCamera(bool isEnable)
        {
            SetCameraConfig(fpsCamera, isEnable);
            if (isEnable)
            {
                SwitchToFPSCharacter();
            }
        }

        public void EnableThirdPersonCamera(bool isEnable)
        {
            SetCameraConfig(thirdPersonCamera, isEnable);
            if (isEnable)
            {
                SwitchToThirdPersonCharacter();
            }
        }

        public Transform GetCurrentCamera()
        {
            return _currentCamera.myTransform;
        }

        public CameraController GetCurrentCameraController()
        {
            return _currentCamera;
        }

        /// <summary>
        /// Turns the third-person camera off but switches to the third-person character model, and
        /// leaves _currentCamera unchanged.
        /// </summary>
        public void EnableTopViewCamera()
        {
            SetCameraConfig(thirdPersonCamera, false);
            SwitchToThirdPersonCharacter();
        }

        /// <summary>
        /// Hides the skin, disables every active child collider and moves the player to "DeadBody",
        /// so the laser ignores it. Remote players also lose their minimap marker.
        /// </summary>
        public void Hideplayer()
        {
            if (!isPlayerHidden)
            {
                DebugHelper.Log("Now Hiding Player : " + gameObject.name);
                DisablePlayerSkin();
                DisableColldiers();
                DisableCollision();
                if (!IsLocalPlayer())
                {
                    this.miniMapItem.HideItem();
                }
                this.shadow.gameObject.SetActive(false);
                isPlayerHidden = true;
            }
        }
        /// <summary>
        /// Only the local player sends the message; on other instances the call does nothing.
        /// ReceivedAvailabilityMessage is the receiving handler, and it calls ShowPlayer.
        /// </summary>
        public void ShowPlayerToOthersOnly()
        {
            if (IsLocalPlayer())
            {
                SendAvailabilityMessage();
                return;
            }
        }

        /// <summary>
        /// Reverses Hideplayer step by step. Collision comes back at once here, while
        /// MakePlayerLive restores it after a 1 s delay.
        /// </summary>
        public void ShowPlayer()
        {
            if(isPlayerHidden)
            {
                DebugHelper.Log("Now Showing Player : " + gameObject.name);
                EnablePlayerSkin();
                EnableColldiers();
                EnableCollision();
                if (!IsLocalPlayer())
                {
                    this.miniMapItem.ShowItem();
                }
                this.shadow.gameObject.SetActive(true);
                isPlayerHidden = false;
            }
        }
        
        public void Damage(DamageParameters damageParameters)
        {
            damageHandler.Damage(damageParameters);
        }

        public void GasDamage(DamageParameters damageParameters)
        {
            damageHandler.GasDamage(damageParameters);
        }

        private void SetCurrentCamera(CameraController camera)
        {
            _currentCamera = camera;
        }

        private void SwitchToFPSCharacter()
        {
            playerViewManager.SwitchToFPSCharacter();
        }

        private void SwitchToThirdPersonCharacter()
        {
            playerViewManager.SwitchToThirdPersonCharacter();
        }

        /// <summary>
        /// Camera and audio listener are switched together. The controller becomes current only
        /// when it is enabled.
        /// </summary>
        private void SetCameraConfig(CameraController camera, bool isEnable)
        {
            camera.EnableCamera(isEnable);
            camera.EnableAudioListener(isEnable);
            if (isEnable)
            {
                SetCurrentCamera(camera);
            }
        }

        /// <summary>
        /// A local player gets the "Player" layer and others "Body", the layer remote lasers
        /// target. Because IsLocalPlayer is false until DelayedInitialization, a local player whose
        /// collision is restored before then is put on "Body".
        /// </summary>
        private void EnableCollision()
        {
            if (this.fpsController != null)
            {
                this.fpsController.controller.detectCollisions = true;
            }
            string layerName = "Body";
            if (IsLocalPlayer())
            {
                layerName = "Player";
            }
            gameObject.SetLayer(LayerMask.NameToLayer(layerName));
            if (aimTarget != null)
                aimTarget.gameObject.SetLayer(LayerMask.NameToLayer("PlayerDetector"));
        }

        /// <summary>
        /// The "DeadBody" layer makes HasLaserHitTarget reject the player, so dead or hidden
        /// players no longer trigger fire.
        /// </summary>
        private void DisableCollision()
        {
            if (this.fpsController != null)
            {
                this.fpsController.controller.detectCollisions = false;
            }

            gameObject.SetLayer(LayerMask.NameToLayer("DeadBody"));
            if (aimTarget != null)
                aimTarget.gameObject.SetLayer(LayerMask.NameToLayer("DeadBody"));
        }

        private void EnablePlayerSkin()
        {
            playerViewManager.ShowPlayer();
        }

        private void DisablePlayerSkin()
        {
            playerViewManager.HidePlayer();
        }

        /// <summary>
        /// Does nothing without a snapshot. Null entries, including destroyed colliders, which
        /// Unity compares equal to null, are skipped.
        /// </summary>
        private void EnableColldiers()
        {
            if (_colliders != null && _colliders.Length > 0)
            {
                for (int i = 0; i < _colliders.Length; i++)
                {
                    if (_colliders[i] != null)
                    {
                        _colliders[i].enabled = true;
                    }
                }
            }
            _colliders = null;
        }

        private void DisableColldiers()
        {
            // GetComponentsInChildren without includeInactive captures only colliders on active
            // objects, so colliders under inactive children are neither disabled nor later
            // re-enabled.
            _colliders = GetComponentsInChildren<Collider>();
            for (int i = 0; i < _colliders.Length; i++)
            {
                _colliders[i].enabled = false;
            }
        }

        private void EnablePlayer()
        {
            DebugHelper.Log("Enabling Player : " + name, GetType().Name);
            // Collision is restored after 1 s, while animation and the minimap marker come back at
            // once.
            this.InvokeActionCancelEnabled(EnableCollision, 1);
            animationController.StartAnimation();
            animationController.ResetAnimations();
            if (!IsLocalPlayer())
            {
                this.miniMapItem.ShowItem();
            }
        }


        /// <summary>
        /// Started by OnTriggerEnter through Timing.RunCoroutine. A local, living winner plays the
        /// win sound and turns the laser off. Every instance counts the win, then waits three times
        /// 2 s (6 s in all) before raising the completion event. Only the local player then asks
        /// Mediator to restart the game.
        /// </summary>
        public IEnumerator<float> WinningCelebration()
        {
            if(IsLocalPlayer() && IsAlive())
            {
                DebugHelper.Log("I Won the round and crediting the Dollars ",this.GetType().Name);
                AudioManager.Instance.PlaySFX("WIN - Congratulations");
                DebugHelper.Log("Disabling lase Beam Line for when won : " + base.name, this.GetType().Name);
                SwitchOnLaser(false);
            }
            this.playerMissionProgress.NoOfWins++;
            for (int a = 0; a < 3; a++)
            {
                yield return Timing.WaitForSeconds(2);
            }
            OnWinningCelebrationCompleted();
            if (IsLocalPlayer())
            {
                RestartGame();
            }
        }
}
}
