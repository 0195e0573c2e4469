/*
 * Relays a player's shooting events over Photon. The owning client's Send methods broadcast an RPC
 * to every client, and the RPC handlers on remote copies pass the data to the Mediator. Because
 * the target is All, the owner also receives its own broadcast, so each handler returns early on
 * the owned copy. Ownership is cached in Start, so before Start a copy behaves as remote.
 */
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class BasicLauncherShooterPhoton : Photon.PunBehaviour, IBasicLauncherShooterParticipant, IPlayerParticipant
    {
        public Transform myTransform;

        bool _isLocalPlayer;

        /// <summary>
        /// These strings must match the [PunRPC] method names below exactly, because Photon looks
        /// up the handler by name.
        /// </summary>
        string onReceiveBulletHitMethodName = "OnReceiveBulletHit";
        string onSyncBulletMethodName = "OnSyncBulletDirectionAndPositionListener";
        string fireSendMethodName = "OnSendFireInfoListener";

        public BasicLauncherShooterMediator Mediator { get; set; }

        public bool IsAI { get; set; }

        public bool IsLocalPlayer()
        {
            return _isLocalPlayer;
        }

        [PunRPC]
        public void OnSendFireInfoListener(int tId, byte aNo)
        {
            if (IsLocalPlayer())
                return;

            Mediator.OnSendFireInfoListener(tId, aNo);
        }


        [PunRPC]
        public void OnSyncBulletDirectionAndPositionListener(Vector3 bop, Quaternion bd)
        {
            if (IsLocalPlayer())
                return;

            Mediator.OnSyncBulletDirectionAndPositionListener(bop, bd);
        }


        [PunRPC]
        public void OnReceiveBulletHit(int tId, byte hitCount)
        {
            if (IsLocalPlayer())
                return;

            Mediator.OnReceiveBulletHit(tId, hitCount);
        }


        public void SendBulletHit(int tId, byte hitCount)
        {
            // Only the owning client sends; on any other copy the call does nothing.
            if (IsLocalPlayer())
            {
                photonView.RPC(onReceiveBulletHitMethodName, PhotonTargets.All, tId, hitCount);
            }
        }

        public void SendBulletDirectionAndPosition(Vector3 bop, Quaternion bd)
        {
            if (IsLocalPlayer())
            {
                photonView.RPC(onSyncBulletMethodName, PhotonTargets.All, bop, bd);
            }
        }

        public void SendFireInfo(int tId, byte aNo)
        {
            if (IsLocalPlayer())
            {
                photonView.RPC(fireSendMethodName, PhotonTargets.All, tId, aNo);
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
