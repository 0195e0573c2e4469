/*
 * Declares the identity data a player sends to its twin (name, id, color, avatar name and fbId),
 * with each Send method matched by a SetReceived method taking the same type.
 */
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    /// <summary>
    /// PlayerId and its Photon and UNet twins, paired by PlayerIdMediator.
    /// </summary>
    public interface IPlayerIdParticipant : IPlayerParticipant
    {
        PlayerIdMediator Mediator { get; set; }

        int Id { get; }

        void SendPlayerNameClientMethod(string playerName);
        void SendPlayerIdClientMethod(int playerId);
        /// <summary>
        /// Color is the UnityEngine struct and the only UnityEngine type here, which is why this
        /// file imports UnityEngine.
        /// </summary>
        void SendPlayerColorClientMethod(Color playerColor);
        void SendPlayerAvatarNameClientMethod(string playerAvatarName);
        void SendPlayerFbId(string fbId);

        void SetReceivedPlayerName(string playerName);
        void SetReceivedPlayerId(int playerId);
        void SetReceivedPlayerColor(Color playerColor);
        void SetReceivedPlayerAvatarName(string playerAvatarName);
        void SetReceivedPlayerFbId(string fbId);
    }
}
