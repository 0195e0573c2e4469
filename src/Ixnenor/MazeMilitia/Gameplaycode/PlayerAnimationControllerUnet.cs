/*
 * Relays a networked player's animation changes. A client calls ChangeAnimationClientMethod or
 * SendAnimationParametersClientMethod, which sends a command that runs on the server; the server
 * raises the matching SyncEvent, which UNET replays on each client's copy of this object. Handlers
 * added in Start hand the trigger or the horizontal and vertical values to Mediator, so Mediator
 * must be assigned before events arrive. No local-player check is made, so the owning client's
 * handlers run too.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class PlayerAnimationControllerUnet : NetworkBehaviour, IPlayerAnimationControllerParticipant, IPlayerParticipant
    {
        /// <summary>
        /// Set only in OnStartLocalPlayer, so it stays false on non-local copies.
        /// </summary>
        private bool _isLocalPlayer;


        #region Implementation of IParticipant

        public PlayerAnimationControllerMediator Mediator { get; set; }

        public bool IsAI { get; set; }

        #endregion

        #region Implementation of IPlayerAnimatorControllerParticipant

        public delegate void AnimationChanged(string trigger);
        public delegate void AnimationValuesChanged(float horizontal, float vertical);

        #endregion

        [SyncEvent]
        public event AnimationChanged EventanimationChanged;

        [SyncEvent]
        public event AnimationValuesChanged EventAnimationValuesChanged;

        /// <summary>
        /// Runs on the server from CmdChangeAnimation; the null check drops the call while no
        /// handler is subscribed.
        /// </summary>
        public void OnAnimationChanged(string trigger)
        {
            if (EventanimationChanged != null)
            {
                EventanimationChanged(trigger);
            }
        }

        public void OnAnimationValuesChanged(float horizontal, float vertical)
        {
            if (EventAnimationValuesChanged != null)
            {
                EventAnimationValuesChanged(horizontal, vertical);
            }
        }

        public void ChangeAnimation(string trigger)
        {
            Mediator.ChangeAnimation(trigger);
        }

        public void SetReceivedAnimationParameterValues(float horizontal, float vertical)
        {
            Mediator.SetReceivedAnimationParameterValues(horizontal, vertical);
        }

        /// <summary>
        /// Returns the cached flag, not the live isLocalPlayer property.
        /// </summary>
        public bool IsLocalPlayer()
        {
            return _isLocalPlayer;
        }

        [Client]
        public void SendAnimationParametersClientMethod(float horizontal, float vertical)
        {
            CmdSendAnimationParameters(horizontal, vertical);
        }

        [Client]
        public void ChangeAnimationClientMethod(string trigger)
        {
            CmdChangeAnimation(trigger);
        }

        #region NetworkingMethods

        // Allow Cmd's to be called from Client
        [Command]
        private void CmdSendAnimationParameters(float horizontal, float vertical)
        {
            OnAnimationValuesChanged(horizontal, vertical);
        }

        // Allow Cmd's to be called from Client
        [Command]
        private void CmdChangeAnimation(string trigger)
        {
            OnAnimationChanged(trigger);
        }

        /// <summary>
        /// UNET calls this only on the owning client, so only there does the cached flag become
        /// true.
        /// </summary>
        public override void OnStartLocalPlayer()
        {
            base.OnStartLocalPlayer();
            _isLocalPlayer = isLocalPlayer;
        }

        #endregion

        #region UnityMethods

        /// <summary>
        /// Subscribed in Start and removed in OnDestroy, so a disabled object keeps its handlers;
        /// events arriving before Start are dropped by the null checks.
        /// </summary>
        private void Start() {
            EventanimationChanged += ChangeAnimation;
            EventAnimationValuesChanged += SetReceivedAnimationParameterValues;
        }

        private void OnDestroy() {
            EventanimationChanged -= ChangeAnimation;
            EventAnimationValuesChanged -= SetReceivedAnimationParameterValues;
        }

        #endregion
    }
}
