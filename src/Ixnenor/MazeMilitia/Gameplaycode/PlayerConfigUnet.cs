/*
 * Relays a player's avatar id from the client that owns the player to the other copies of that
 * player. The owner's SendPlayerAvatarId issues a Command, and on the server that Command raises
 * EventSyncPlayerId, which UNET carries to the clients. There ReceivePlayerAvatarId, subscribed in
 * Start, hands the id to Mediator on every copy except the owner's.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
  public class PlayerConfigUnet : NetworkBehaviour, IPlayerConfigParticipant
  {
    public delegate void SyncPlayerId(byte playerId);

    [SyncEvent]
    //this MUST be named EventSyncPlayerId through out the entire project
    public event PlayerConfigUnet.SyncPlayerId EventSyncPlayerId;

    void OnSyncPlayerIdEvent(byte playerId)
    {
      var p = this;
      if (EventSyncPlayerId != null)
      {
        p.EventSyncPlayerId(playerId);
      }
    }

    /// <summary>
    /// Must be set before an id arrives on a non-local copy, because ReceivePlayerAvatarId uses it
    /// without a null check.
    /// </summary>
    public PlayerConfigMediator Mediator { get;  set; }

    public bool IsAI { get; set; }

    #region PHOTON

    public void ReceivePlayerAvatarId(byte playerId)
    {
      // The owner already holds its own id, so only the remote copies pass it on.
      if (IsLocalPlayer() == false)
      {
        Mediator.ReceivePlayerAvatarId(playerId);
      }
    }

    #endregion PHOTON

    //------------------------------------//

    #region UNET

    public bool IsLocalPlayer()
    {
      return isLocalPlayer;
    }

    [Client]
    public void SendPlayerAvatarId(byte playerId)
    {
      // Without an active client the call only logs a warning and sends nothing.
      if (!NetworkClient.active)
      {
        Debug.LogWarning("[Client] function 'System.Void Ixnenor.MazeMilitia.Gameplaycode.PlayerConfigUnet::SendPlayerAvatarId(System.Byte)' called on server");
        return;
      }
      if (IsLocalPlayer())
      {
        CmdSendPlayerAvatarId(playerId);
      }
    }

    [Command]
    void CmdSendPlayerAvatarId(byte playerId)
    {
      // Raised here on the server; with no subscribers the null check makes this do nothing.
      OnSyncPlayerIdEvent(playerId);
    }

    #endregion UNET

    //------------------------------------//   

    // Use this for initialization
    void Start()
    {
      EventSyncPlayerId += ReceivePlayerAvatarId;
    }

    void OnDestroy()
    {
      EventSyncPlayerId -= ReceivePlayerAvatarId;
    }
  }
}
