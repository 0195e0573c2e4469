/*
 * Holds a player's identity: name, color, avatar name, Facebook id, picture, and the Id read from
 * Mediator. Setting a public property broadcasts the value through Mediator. The SetReceived
 * methods store values from other clients directly, except the Facebook id, which goes through
 * FbId. SetReceivedPlayerName is the main entry point: it registers the player with GameManager
 * under UniqueId and raises playerNameReceived. On the local player, the first call initializes
 * the player's subsystems and later calls resend their state after a delay.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using MovementEffects;
using UnityEngine;
using com.ixnenor.mazemilitia;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
	/// <summary>
	/// This script will hold the core id of the player. This id is entitiy for all methods that are associated with a player.
	/// </summary>
	public class PlayerId : MonoBehaviour, IPlayerIdParticipant
    {
        public PlayerManager player;

        [SerializeField]
        bool _isAi;

        /// <summary>
        /// False until the local player's first received name; later names take the resend branch
        /// in SetReceivedPlayerName.
        /// </summary>
        private bool _isInitializedOnce;

        /// <summary>
        /// Stops a second polling coroutine from starting while one is already waiting for
        /// GameManager.
        /// </summary>
        private bool _isRegistering;

        private string _playerName = string.Empty;

        private Color _color;

        private string _playerAvatarName = string.Empty;

        private Texture _profilePic;

        private string _fbId = String.Empty;

        /// <summary>
        /// Listeners receive a Facebook id and a callback to hand back the loaded texture; remote
        /// copies use it to fill ProfilePic.
        /// </summary>
        public Action<string, Action<Texture>> fbIdSet;

        public Action startInitialization;

        public Action playerNameReceived;

        public Action initializeAgain; 

        public bool IsAI
        {
            get
            {
                return _isAi;
            }
            set
            {
                _isAi = value;
            }
        }

        public PlayerIdMediator Mediator { get; set; }

        #region Getters & Setters

        /// <summary>
        /// Name followed by Id, e.g. "Alpha" with Id 3 gives "Alpha3". It serves as both the
        /// GameObject name and the GameManager key, and UnRegisterFromGameManager recomputes it, so
        /// name and Id must be unchanged since registration for the same entry to be removed.
        /// </summary>
        public string UniqueId
        {
            get
            {
                return PlayerName + Id;
            }
        }

        public string PlayerName
        {
            get
            {
                return _playerName;
            }
            set
            {
                // Every assignment is broadcast, even of an unchanged value; SetReceivedPlayerName
                // writes the field directly and does not broadcast.
                _playerName = value;
                SendPlayerNameClientMethod(_playerName);
            }
        }

        public int Id
        {
            get
            {
                // Reads through Mediator, so Mediator must be set before Id or UniqueId is used.
                return Mediator.Id;
            }
        }

        public Color PlayerColor
        {
            get
            {
                return _color;
            }
            set
            {
                _color = value;
                SendPlayerColorClientMethod(_color);
            }
        }

        public string PlayerAvatarName
        {
            get
            {
                return _playerAvatarName;
            }
            set
            {
                _playerAvatarName = value;
                SendPlayerAvatarNameClientMethod(_playerAvatarName);
            }
        }
        #endregion

        public string FbId
        {
            get
            {
                return _fbId;
            }
            set
            {
                _fbId = value;
                // Null or empty values are stored but not sent, and ProfilePic keeps its old
                // value; any other value is sent on every assignment, including ones made by
                // SetReceivedPlayerFbId.
                if (string.IsNullOrEmpty(_fbId)) return;
                SendPlayerFbId(_fbId);
                if (IsLocalPlayer())
                {
                    // "n" selects the guest picture. Otherwise the local player takes its own
                    // profile picture directly. A remote copy asks fbIdSet listeners to load the
                    // picture, and with no listener ProfilePic stays unchanged.
                    if (_fbId == "n" || string.IsNullOrEmpty(_fbId))
                    {
                        ProfilePic = UserProfileInfo.GuestPicture;
                    }
                    else
                    {
                        ProfilePic = UserProfileInfo.ProfilePicture;
                    }
                }
                else
                {
                    if (_fbId == "n" || string.IsNullOrEmpty(_fbId))
                    {
                        ProfilePic = UserProfileInfo.GuestPicture;
                    }
                    else
                    {
                        OnFbIdSet(_fbId, texture => ProfilePic = texture);
                    }
                } 
            }
        }

        public Texture ProfilePic
        {
            get
            {
                return _profilePic;
            }
            set
            {
                _profilePic = value;
            }
        }


        private void OnFbIdSet(string fbId, Action<Texture> action)
        {
            if (fbIdSet != null) fbIdSet(fbId, action);
        }
        public void OnStartInitialization()
        {
            if (startInitialization != null) startInitialization();
        }

        public void OnPlayerNamerReceived()
        {
            if (playerNameReceived != null) playerNameReceived();
        }

        private void OnInitializeAgain()
        {
            if (initializeAgain != null) initializeAgain();
        }

        public void OnPlayerDied()
        {
            enabled = false;
        }

        public void OnGameRestart()
        {
            enabled = true;
        }

        public void OnPlayerSpawned()
        {
            OnGameRestart();
        }

        #region Unique methods of modules attached to this game object
		
		/// <summary>
		/// Determine whether this player is the owner of game.
		/// </summary>
		/// <returns></returns>
		public bool IsLocalPlayer()
        {
            return Mediator.IsLocalPlayer();
        }
		
		/// <summary>
		/// Unregister this player from Game Manager.
		/// </summary>
		public void UnRegisterFromGameManager()
        {
            DebugHelper.Log("UnRegistering player : " + _playerName, GetType().Name);

            // Skipped when no GameManager instance exists.
            if (GameManager.Instance)
                GameManager.Instance.UnRegisterPlayer(UniqueId);
        }

        #region Send data

        public void SendPlayerNameClientMethod(string playerName)
        {
            Mediator.SendPlayerNameClientMethod(playerName);
        }

        public void SendPlayerIdClientMethod(int playerId)
        {
            Mediator.SendPlayerIdClientMethod(playerId);
        }

        public void SendPlayerColorClientMethod(Color playerColor)
        {
            Mediator.SendPlayerColorClientMethod(playerColor);
        }

        public void SendPlayerAvatarNameClientMethod(string playerAvatarName)
        {
            Mediator.SendPlayerAvatarNameClientMethod(playerAvatarName);
        }

        /// <summary>
		/// Sends the facebook id to server so that other client can use this.
        /// </summary>
        /// <param name="fbId"></param>
        public void SendPlayerFbId(string fbId)
        {
            Mediator.SendPlayerFbId(fbId);
        }
        #endregion

        #region Set Data received
        public void SetReceivedPlayerFbId(string fbId)
        {
            FbId = fbId;
        }

		/// <summary>
		/// Method called from network when there is requirement to receive player name
		/// </summary>
		/// <param name="playerName"></param>
		public void SetReceivedPlayerName(string playerName)
        {
            // Creates the mediator when none is set yet, since IsLocalPlayer and Id below depend
            // on it.
            if (Mediator == null)
            {
                PlayerIdMediator.CreateInstance(this);
            }
            // Writes the field directly, so the received name is not broadcast back.
            _playerName = playerName;
            // Starts registration before playerNameReceived is raised; the polling coroutine may
            // finish after the event.
            RegisterToGameManager();

            OnPlayerNamerReceived();

            if (IsLocalPlayer())
            {
                if (!_isInitializedOnce)
                {
                    // First name on the local player: initializes the PlayerManager, then the
                    // weapon manager, bone colliders and pro pack effector, then this component.
                    _isInitializedOnce = true;
                    player.Initialization();
                    player.weaponManager.Initialization();
                    player.playerBoneColliderManager.Initialization();
                    player.propackEffector.Initialization();
                    Initialization();
                }
                else
                {
                    DebugHelper.Log("Sending Data again into network after 3 seconds because new player joined");
                    // Later names, logged as a new player joining, resend the player state, the
                    // current weapon name and the pro pack status, scheduled with the value 3
                    // through InvokeActionCancelEnabled.
                    this.InvokeActionCancelEnabled(() =>
                    {
                        player.InitializeAgain();
                        player.weaponManager.SendCurrentWeaponName();
                        player.propackEffector.SendPropackStatusAgain();
                    }, 3);
                }
                
            }
        }

		/// <summary>
		/// Method called from network when there is requirement to receive player id.
		/// </summary>
		/// <param name="playerId"></param>
		public void SetReceivedPlayerId(int playerId)
        {
        }

		/// <summary>
		/// Method called from network when there is requirement to receive player  color.
		/// </summary>
		/// <param name="playerColor"></param>
		public void SetReceivedPlayerColor(Color playerColor)
        {
            // Received color and avatar name are stored without being broadcast again.
            _color = playerColor;
        }

        /// <summary>
        /// Method called from network when there is requirement to set receive player avatar name.
        /// </summary>
		/// <param name="playerAvatarName"></param>
		public void SetReceivedPlayerAvatarName(string playerAvatarName)
        {
            _playerAvatarName = playerAvatarName;
        }

        #endregion

        #endregion

        void Awake()
        {
            // SetReceivedPlayerName may already have created the mediator, so Awake creates one
            // only when it is still missing.
            if (Mediator == null)
            {
                PlayerIdMediator.CreateInstance(this);
            }
        }

        IEnumerator Start()
        {

            // The restart subscription begins two seconds after Start; OnDestroy removes it.
            yield return new WaitForSeconds(2);

            GameManager.gameRestart += OnGameRestart;
        }

        void OnDestroy()
        {
            GameManager.gameRestart -= OnGameRestart;
        }

        public void Initialization()
        {
            // Starts a coroutine whose only step is a one-second wait.
            Timing.RunCoroutine(CallAfterSomeTime());
        }

        IEnumerator<float> CallAfterSomeTime()
        {
            yield return Timing.WaitForSeconds(1);

        }

		/// <summary>
		/// Register to Game Manager
		/// </summary>
		public void RegisterToGameManager()
        {
            // The rename lets other code find this player by name, as PlayerHealth does when
            // crediting a kill.
            gameObject.name = UniqueId;
            Timing.RunCoroutine(GameManagerRegister());
        }
  
        IEnumerator<float> GameManagerRegister()
        {
            // A call made while a poll is running returns at once; the running poll still
            // registers and reads UniqueId when GameManager appears.
            if (!_isRegistering)
            {
                _isRegistering = true;

                while (true)
                {
                    if (GameManager.Instance != null)
                    {
						DebugHelper.Log("Trying to register : " + gameObject.name + " With id " + Id);
						// Registers the PlayerManager on this GameObject, found with GetComponent
						// rather than through the player field.
						GameManager.Instance.RegisterPlayer( UniqueId, GetComponent<PlayerManager>() );
                        _isRegistering = false;
                        yield break;
                    }
                    // Polls every 0.02 seconds, with no limit, until GameManager.Instance is set.
                    yield return Timing.WaitForSeconds(0.02f);
                }
            }
        }

        private void SetIdentity()
        {
        }
    }
}
