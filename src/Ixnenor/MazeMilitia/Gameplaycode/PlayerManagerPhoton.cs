/*
 * Carries player-manager events over Photon. The owning client broadcasts respawn, kill count,
 * death count and availability to all clients, and remote copies pass each to the Mediator while
 * the owner's copy ignores its own echo. A restart request goes only to the master client, which
 * calls GameManager to restart the game. Ownership is read from photonView.isMine in Start.
 */
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class PlayerManagerPhoton : Photon.PunBehaviour, IPlayerManagerParticipant, IPlayerParticipant
    {
        public Transform myTransform;
        bool _isLocalPlayer;
        string respawnRpcMethodName = "RespawnPlayerRpc";
        string receiveKillCountMethodName = "ReceiveKillCount";
        string receiveDeathCountMethodName = "ReceiveDeathCount";
        string restartGameRpcMethodName = "RestartGameRpc";
        string sendAvailabilityMessageMethod = "ReceivedAvailabilityMessage";

        public PlayerManagerMediator Mediator { get; set; }

        public bool IsAI { get; set; }


        public bool IsLocalPlayer()
        {
            return _isLocalPlayer;
        }

        public bool IsServer()
        {
            // Reads the local PhotonNetwork.player, so the result says whether this client is
            // master, not whether this view's owner is.
            return PhotonNetwork.player.IsMasterClient;
        }


        public void RespawnPlayer()
        {
            if (IsLocalPlayer())
            {
                photonView.RPC(respawnRpcMethodName, PhotonTargets.All);
            }
        }


        /// <summary>
        /// This is not an RPC itself. RespawnPlayerRpc calls it, and it forwards to the Mediator
        /// only on copies the local client does not own.
        /// </summary>
        public void RespawnPlayerReceived()
        {
            if (IsLocalPlayer())
                return;


            Mediator.RespawnPlayerReceived();
        }


        public void SendKillCount(short killCount)
        {
            if (IsLocalPlayer())
            {
                // Counts travel as short, so the handler's parameter must stay short for Photon to
                // match the call.
                photonView.RPC(receiveKillCountMethodName, PhotonTargets.All, killCount);
            }
        }

        public void SendDeathCount(short deathCount)
        {
            if (IsLocalPlayer())
            {
                photonView.RPC(receiveDeathCountMethodName, PhotonTargets.All, deathCount);
            }
        }

        public void RestartGame()
        {
            if (IsLocalPlayer())
            {
                // Sent only to the master client, where the handler checks IsServer again before
                // restarting.
                photonView.RPC(restartGameRpcMethodName, PhotonTargets.MasterClient);
            }
        }

        public void SendAvailabilityMessage()
        {
            if(IsLocalPlayer())
            {
                photonView.RPC(sendAvailabilityMessageMethod, PhotonTargets.All);
            }
        }

        [PunRPC]
        public void ReceivedAvailabilityMessage()
        {
            if (IsLocalPlayer())
                return;

            Mediator.ReceivedAvailabilityMessage();
        }


        [PunRPC]
        public void RestartGameRpc()
        {
            // Restarts only when the client running this handler is the master.
            if(IsServer())
            {
                GameManager.Instance.RpcRestartGame();
            }
        }

        [PunRPC]
        public void RespawnPlayerRpc()
        {
            RespawnPlayerReceived();
        }

        [PunRPC]
        public void ReceiveDeathCount(short deathCount)
        {
            if (IsLocalPlayer())
                return;

            Mediator.ReceiveDeathCount(deathCount);
        }

        [PunRPC]
        public void ReceiveKillCount(short killCount)
        {
            if (IsLocalPlayer())
                return;

            Mediator.ReceiveKillCount(killCount);
        }


        void Awake()
        {
            myTransform = transform;
        }


        void Start()
        {
            DebugHelper.Log("Calling Awake from photon Script : " + photonView.isMine + " : " + gameObject.GetInstanceID());
            _isLocalPlayer = photonView.isMine;
        }
    }
}
