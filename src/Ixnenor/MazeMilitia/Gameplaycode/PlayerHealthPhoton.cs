/*
 * Keeps a player's health, kevlar health and last shooter id in step across clients. The owning
 * client broadcasts each value in its own RPC, and every non-owner copy forwards what it receives
 * to the Mediator. The owner already holds the values, so its handlers return without touching the
 * mediator.
 */
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class PlayerHealthPhoton : Photon.PunBehaviour, IPlayerHealthParticipant, IPlayerParticipant
    {
        public Transform myTransform;
        bool _isLocalPlayer;

        /// <summary>
        /// Each string names a [PunRPC] handler below, so renaming a handler without updating its
        /// string stops delivery.
        /// </summary>
        string setAmmoShooterMethodName = "SetLastAmmoShooter";
        string setHealthMethodName = "SetHealth";
        string setKevlarHealthMethodName = "SetKevlarHealth";

        public PlayerHealthMediator Mediator { get; set; }

        public bool IsAI { get; set; }

        public bool IsLocalPlayer()
        {
            return _isLocalPlayer;
        }


        public void SendLastShooterName(int lastAmooShooterId)
        {
            if (IsLocalPlayer())
            {
                // The id is sent as an int, to match the parameter type of SetLastAmmoShooter.
                photonView.RPC(setAmmoShooterMethodName, PhotonTargets.All, lastAmooShooterId);
            }
        }


        public void SendPlayerHealthData(float health)
        {
            if (IsLocalPlayer())
            {
                // Sent to All rather than buffered, so a client that joins later sees no health
                // until the next send.
                photonView.RPC(setHealthMethodName, PhotonTargets.All, health);
            }
        }


        public void SendPlayerKevlarHealthData(float health)
        {
            if (IsLocalPlayer())
            {
                photonView.RPC(setKevlarHealthMethodName, PhotonTargets.All, health);
            }
        }


        [PunRPC]
        public void SetHealth(float health)
        {
            if (IsLocalPlayer())
                return;

            Mediator.SetHealth(health);
        }


        [PunRPC]
        public void SetKevlarHealth(float health)
        {
            if (IsLocalPlayer())
                return;

            Mediator.SetKevlarHealth(health);
        }


        [PunRPC]
        public void SetLastAmmoShooter(int lastShooterId)
        {
            if (IsLocalPlayer())
                return;

            Mediator.SetLastAmmoShooter(lastShooterId);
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
