/*
 * Syncs a player's health, kevlar health and last-shooter id from the client that owns the player
 * to the other copies of that player. Health and kevlar values go from the owner as Commands, and
 * on the server each Command raises a SyncEvent. UNET carries that event to the clients, where the
 * handlers subscribed in Start call SetHealth or SetKevlarHealth. The shooter id instead goes from
 * a Command to a ClientRpc. On both paths the receiving side skips the local player, which is
 * where the values came from, and forwards them to Mediator.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
  /// <summary>
  /// The Commands, RPCs and SyncEvents of this behaviour are sent on channel index 4 of the network
  /// configuration.
  /// </summary>
  [NetworkSettings(channel = 4)]
  public class PlayerHealthUnet : NetworkBehaviour, IPlayerHealthParticipant
  {
  #region vars

    /// <summary>
    /// Copied from isLocalPlayer only in OnStartLocalPlayer, so it stays false on copies not owned
    /// here, and on the owner until that callback runs.
    /// </summary>
    private bool _isLocalPlayer;

    /// <summary>
    /// Must be set before any remote value arrives, because every forwarding method uses it without
    /// a null check.
    /// </summary>
    public PlayerHealthMediator Mediator { get;  set; }

    public bool IsAI { get; set; }
     
  #endregion

    #region guns set damage

    public delegate void PlayerHealthChanged(float damage);

    [SyncEvent]
    //this MUST be named EventPlayerHealthChanged through out the entire project
    public event PlayerHealthUnet.PlayerHealthChanged EventPlayerHealthChanged;

    /// <summary>
    /// Called by CmdSyncPlayerHealth on the server. The value it carries is forwarded to SetHealth
    /// on the clients; with no subscribers nothing happens.
    /// </summary>
    public void OnEventPlayerHealthChanged(float damage)
    {
      var p = this;
      if (EventPlayerHealthChanged != null)
      {          
        p.EventPlayerHealthChanged(damage);
      }
    }

    #endregion

    #region guns kevlar set damage

    [SyncEvent]
    //this MUST be named EventPlayerKevlarHealthChanged through out the entire project
    public event PlayerHealthUnet.PlayerHealthChanged EventPlayerKevlarHealthChanged;

    public void OnEventPlayerKevlarHealthChanged(float damage)
    {
      var p = this;
      if (EventPlayerKevlarHealthChanged != null)
      {
        p.EventPlayerKevlarHealthChanged(damage);
      }
    }

    #endregion

    #region PHOTON

    public void SetHealth(float health)
    {
      if (IsLocalPlayer() == false)
      {
        Mediator.SetHealth(health);
      }
    }

    public void SetKevlarHealth(float health)
    {
      if (IsLocalPlayer() == false)
      {
        Mediator.SetKevlarHealth(health);
      }
    }

    public void SetLastAmmoShooter(int lastShooterId)
    {
      // The owner sent this id itself, so it ignores the echo.
      if (IsLocalPlayer())
      {
        return;
      }

      Mediator.SetLastAmmoShooter(lastShooterId);
    }

    /// <summary>
    /// Runs on every client, the owner included; SetLastAmmoShooter drops the call on the owner.
    /// </summary>
    [ClientRpc]
    public void RpcSetLastAmmoShooter(int lastShooterid)
    {
      SetLastAmmoShooter(lastShooterid);
    }

    #endregion PHOTON

    //------------------------------------//

    #region UNET

    public bool IsLocalPlayer()
    {
      return _isLocalPlayer;
    }

    [Client]
    public void SendPlayerHealthData(float health)
    {
      if (!NetworkClient.active)
      {
        Debug.LogWarning("[Client] function 'System.Void Ixnenor.MazeMilitia.Gameplaycode.PlayerHealthUnet::SendPlayerHealthData(System.Single)' called on server");
        return;
      }

      // Only the owning copy sends; remote copies just hold values they received.
      if (IsLocalPlayer())
      {
        CmdSyncPlayerHealth(health);
      }
    }
    
    [Client]
    public void SendPlayerKevlarHealthData(float health)
    {
      if (!NetworkClient.active)
      {
        Debug.LogWarning("[Client] function 'System.Void Ixnenor.MazeMilitia.Gameplaycode.PlayerHealthUnet::SendPlayerKevlarHealthData(System.Single)' called on server");
        return;
      }
      if (IsLocalPlayer())
      {
        CmdSyncPlayerKevlarHealth(health);
      }
    }

    [Client]
    public void SendLastShooterName(int lastAmooShooterId)
    {
      if (!NetworkClient.active)
      {
        Debug.LogWarning("[Client] function 'System.Void Ixnenor.MazeMilitia.Gameplaycode.PlayerHealthUnet::SendLastShooterName(System.Int32)' called on server");
        return;
      }

      if (IsLocalPlayer())
      {
        CmdSendLastShooterName(lastAmooShooterId);
      }
    }

    [Command]
    void CmdSyncPlayerHealth(float health)
    {
      OnEventPlayerHealthChanged(health);
    }

    [Command]
    void CmdSyncPlayerKevlarHealth(float health)
    {
      OnEventPlayerKevlarHealthChanged(health);
    }

    [Command]
    void CmdSendLastShooterName(int lastShooterid)
    {
      // Passes the id straight back out to all clients rather than handling it on the server.
      RpcSetLastAmmoShooter(lastShooterid);
    }

    #endregion UNET

    //------------------------------------//

    public override void OnStartLocalPlayer()
    {
      base.OnStartLocalPlayer();
      // Cached here, so a Send call made before this callback sees false and sends nothing.
      _isLocalPlayer = isLocalPlayer;
    }
    // Use this for initialization
    void Start()
    {
      // Subscribing here and removing in OnDestroy ties the handlers to this object's lifetime. An
      // event that arrives before Start is not passed on.
      EventPlayerHealthChanged += SetHealth;
      EventPlayerKevlarHealthChanged += SetKevlarHealth;
    }

    void OnDestroy()
    {
      EventPlayerHealthChanged -= SetHealth;
      EventPlayerKevlarHealthChanged -= SetKevlarHealth;
    }
  }
}
