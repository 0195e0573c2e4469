/*
 * Shares the owning player's avatar id. SendPlayerAvatarId broadcasts it by RPC from the owner
 * only, and remote copies hand it to the Mediator while the owner's copy ignores the echo.
 */
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class PlayerConfigPhoton : Photon.PunBehaviour, IPlayerConfigParticipant, IPlayerParticipant
    {
        bool _isLocalPlayer;

        string _receivePlayerAvatarIdMethodName = "ReceivePlayerAvatarId";

        public PlayerConfigMediator Mediator { get; set; }

        public bool IsAI { get; set; }


        public bool IsLocalPlayer()
        {
            return _isLocalPlayer;
        }


        [PunRPC]
        public void ReceivePlayerAvatarId(byte playerId)
        {
            if (!IsLocalPlayer())
            {
                Mediator.ReceivePlayerAvatarId(playerId);
            }
        }


        public void SendPlayerAvatarId(byte playerId)
        {
            if (IsLocalPlayer())
            {
                // The call is not buffered, so clients that join after it do not receive the id.
                photonView.RPC(_receivePlayerAvatarIdMethodName, PhotonTargets.All, playerId);
            }
        }


        void Start()
        {
            _isLocalPlayer = photonView.isMine;
        }
    }
}
