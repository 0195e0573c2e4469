/*
 * Shares a player's identity data with every client: avatar name, numeric id, name and social id.
 * It uses buffered RPCs, so players who join later still receive the values. The owner sends, and
 * remote copies forward to the Mediator. The player name is the exception: the master client may
 * also send it, and its handler forwards on every copy, including the owner's.
 */
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class PlayerIdPhoton : Photon.PunBehaviour, IPlayerIdParticipant, IPlayerParticipant
    {
        public Transform myTransform;
        bool _isLocalPlayer;

        string setPlayerAvatarNameMethodName = "SetReceivedPlayerAvatarName";
        string setPlayerIdMethodName = "SetReceivedPlayerId";
        string setPlayerNameMethodName = "SetReceivedPlayerName";
        string setPlayerFbIdMethodName = "SetReceivedPlayerFbId";


        /// <summary>
        /// Uses the PhotonView's viewID, which identifies this networked object within the room.
        /// </summary>
        public int Id { get
            {
                return photonView.viewID;
            } }

        public PlayerIdMediator Mediator { get; set; }

        public bool IsAI { get; set; }

        public bool IsLocalPlayer()
        {
            return _isLocalPlayer;
        }

        public bool IsServer()
        {
            // True on whichever client is currently the room's master client.
            return PhotonNetwork.isMasterClient;
        }


        public void SendPlayerAvatarNameClientMethod(string playerAvatarName)
        {
            if (IsLocalPlayer())
            {
                // With AllBuffered, the call is kept in the room buffer and replayed to each
                // client that joins later.
                photonView.RPC(setPlayerAvatarNameMethodName, PhotonTargets.AllBuffered, playerAvatarName);
            }

        }



        public void SendPlayerColorClientMethod(Color playerColor)
        {

        }


        public void SendPlayerFbId(string fbId)
        {
            if (IsLocalPlayer())
            {
                photonView.RPC(setPlayerFbIdMethodName, PhotonTargets.AllBuffered, fbId);
            }
        }


        public void SendPlayerIdClientMethod(int playerId)
        {
            if (IsLocalPlayer())
            {
                photonView.RPC(setPlayerIdMethodName, PhotonTargets.AllBuffered, playerId);
            }
        }


        public void SendPlayerNameClientMethod(string playerName)
        {
            // Either the owner or the master client may broadcast, so the master can set the name
            // on a view it does not own.
            if (IsLocalPlayer() || IsServer())
            {
                photonView.RPC(setPlayerNameMethodName, PhotonTargets.AllBuffered, playerName);
            }
        }

        [PunRPC]
        public void SetReceivedPlayerAvatarName(string playerAvatarName)
        {
            if (IsLocalPlayer())
                return;

            Mediator.SetReceivedPlayerAvatarName(playerAvatarName);
        }


        public void SetReceivedPlayerColor(Color playerColor)
        {
        }


        [PunRPC]
        public void SetReceivedPlayerFbId(string fbId)
        {
            if (IsLocalPlayer())
                return;

            Mediator.SetReceivedPlayerFbId(fbId);
        }


        [PunRPC]
        public void SetReceivedPlayerId(int playerId)
        {
            if (IsLocalPlayer())
                return;

            Mediator.SetReceivedPlayerId(playerId);
        }


        /// <summary>
        /// There is no ownership check, so the owner's copy also passes its own broadcast to the
        /// Mediator.
        /// </summary>
        [PunRPC]
        public void SetReceivedPlayerName(string playerName)
        {
            Mediator.SetReceivedPlayerName(playerName);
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
