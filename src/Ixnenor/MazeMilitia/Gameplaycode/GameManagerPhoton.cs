/*
 * Photon side of the calls GameManagerMediator makes through IGameManagerParticipant. Outgoing
 * calls either broadcast a PunRPC to every client or, for master-only actions, call the matching
 * Received method locally. Each Received method forwards straight back into Mediator. RPC targets
 * are found by method-name string at runtime, so every literal or name field must stay equal to
 * its [PunRPC] method's name. Mediator must be assigned before any Received method runs, since
 * each one dereferences it.
 */
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class GameManagerPhoton : Photon.PunBehaviour, IGameManagerParticipant
    {
        /// <summary>
        /// Holds the exact name of RpcGameRestartAfterRoundCompleteMethod below; renaming either
        /// one without the other leaves the broadcast with no target.
        /// </summary>
        private string rpcGameRestartAfterRoundCompleteMethodName = "RpcGameRestartAfterRoundCompleteMethod";
        private string sendRemainingTimeMethodName = "SendRemainingTimeMethod";
        public Transform myTransform;
        #region MediatorMethods

        public GameManagerMediator Mediator { get; set; }

        /// <summary>
        /// Only the master client acts, and nothing goes over the network, so only the master's
        /// Mediator sees this. LogRoundLimitReachedEvent and SendGameStartMessage follow the same
        /// pattern.
        /// </summary>
        public void ResetAllPlayersPosition()
        {
            if (PhotonNetwork.player.IsMasterClient)
            {
                ResetAllPlayersPositionReceived();
            }
        }

        public void RpcRedirectToGameRestart()
        {
            if (PhotonNetwork.player.IsMasterClient)
            {
                GameManager.Instance.ResetOnlineTimer();
                RpcRedirectToGameRestartReceived();
            }
        }

        public void LogRoundLimitReachedEvent()
        {
            if (PhotonNetwork.player.IsMasterClient)
            {
                LogRoundLimitReachedEventReceived();
            }
        }

        /// <summary>
        /// No master check, so whichever client calls this broadcasts. PhotonTargets.All also runs
        /// the method on the sender.
        /// </summary>
        public void RpcSetPlayersPosition(int id, int positionIndex)
        {
            photonView.RPC("RpcSetPlayersPositionMethod", PhotonTargets.All, id, positionIndex);
        }

        [PunRPC]
        public void RpcSetPlayersPositionMethod(int id, int positionIndex)
        {
            RpcSetPlayersPositionReceived(id, positionIndex);
        }

        public void RpcRestartGame()
        {
            photonView.RPC("RpcRestartGameMethod", PhotonTargets.All);
        }

        [PunRPC]
        public void RpcRestartGameMethod()
        {
            RpcRestartGameReceived();
        }

        public void SendGameStartMessage()
        {
            if (PhotonNetwork.player.IsMasterClient)
            {
                SendGameStartMessageReceived();
            }
        }

        /// <summary>
        /// Non-master callers send nothing, so clients start only when the master calls this.
        /// </summary>
        public void RpcStartGame()
        {
            if (PhotonNetwork.player.IsMasterClient)
            {
                photonView.RPC("RpcStartGameMethod", PhotonTargets.All);
            }
        }

        [PunRPC]
        public void RpcStartGameMethod()
        {
            RpcStartGameReceived();
        }

        public void RpcGameRestartAfterRoundComplete()
        {
            photonView.RPC(rpcGameRestartAfterRoundCompleteMethodName, PhotonTargets.All);
        }

        [PunRPC]
        public void RpcGameRestartAfterRoundCompleteMethod()
        {
            RpcGameRestartAfterRoundCompleteReceived();
        }

        /// <summary>
        /// Only the master sends. Every client, the master included, then passes the seconds to
        /// Mediator.ReceiveRemainingTime through SendRemainingTimeMethod.
        /// </summary>
        public void SendRemainingTime(int seconds)
        {
            if (PhotonNetwork.isMasterClient)
                photonView.RPC(sendRemainingTimeMethodName, PhotonTargets.All, seconds);
        }

        [PunRPC]
        public void SendRemainingTimeMethod(int seconds)
        {
            ReceiveRemainingTime(seconds);
        }

        public void ReceiveRemainingTime(int seconds)
        {
            Mediator.ReceiveRemainingTime(seconds);
        }

        public void ResetAllPlayersPositionReceived()
        {
            Mediator.ResetAllPlayersPositionReceived();
        }

        public void RpcRedirectToGameRestartReceived()
        {
            Mediator.RpcRedirectToGameRestartReceived();
        }

        public void LogRoundLimitReachedEventReceived()
        {
            Mediator.LogRoundLimitReachedEventReceived();
        }

        public void RpcSetPlayersPositionReceived(int id, int positionIndex)
        {
            Mediator.RpcSetPlayersPositionReceived(id, positionIndex);
        }

        public void RpcRestartGameReceived()
        {
            Mediator.RpcRestartGameReceived();
        }

        public void SendGameStartMessageReceived()
        {
            Mediator.SendGameStartMessageReceived();
        }

        public void RpcStartGameReceived()
        {
            Mediator.RpcStartGameReceived();
        }

        public void RpcGameRestartAfterRoundCompleteReceived()
        {
            Mediator.RpcGameRestartAfterRoundCompleteReceived();
        }
        #endregion
    }
}
