/*
 * Mirrors the owning player's animation on other clients. The owner broadcasts a trigger, or the
 * horizontal and vertical parameter values, by RPC to all clients. Remote copies pass these to the
 * Mediator, and the owner ignores its own echo. Ownership comes from photonView.isMine in Start.
 */
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class PlayerAnimationControllerPhoton : Photon.PunBehaviour, IPlayerAnimationControllerParticipant, IPlayerParticipant
    {
        public Transform myTransform;
        bool _isLocalPlayer;

        /// <summary>
        /// Each string must equal its RPC method name below, because Photon resolves the handler by
        /// this string.
        /// </summary>
        string changeAnimationMethodName = "ChangeAnimation";
        string setParametersMethodName = "SetReceivedAnimationParameterValues";

        public PlayerAnimationControllerMediator Mediator { get; set; }

        public bool IsAI { get; set; }

        [PunRPC]
        public void ChangeAnimation(string trigger)
        {
            if (IsLocalPlayer())
                return;

            Mediator.ChangeAnimation(trigger);
        }


        [PunRPC]
        public void SetReceivedAnimationParameterValues(float horizontal, float vertical)
        {
            if (IsLocalPlayer())
                return;

            Mediator.SetReceivedAnimationParameterValues(horizontal, vertical);
        }


        public void ChangeAnimationClientMethod(string trigger)
        {
            if (IsLocalPlayer())
            {
                photonView.RPC(changeAnimationMethodName, PhotonTargets.All, trigger);
            }
        }

        public bool IsLocalPlayer()
        {
            return _isLocalPlayer;
        }

        public void SendAnimationParametersClientMethod(float horizontal, float vertical)
        {
            if (IsLocalPlayer())
            {
                // The two floats are sent as separate RPC arguments, in the order of the handler's
                // parameters.
                photonView.RPC(setParametersMethodName, PhotonTargets.All, horizontal, vertical);
            }
        }

        void Awake()
        {
            myTransform = transform;
        }


        void Start()
        {
            _isLocalPlayer = photonView.isMine;
        }
    }
}
