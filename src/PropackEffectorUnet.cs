/*
 * Shares whether a player's pro pack is enabled through one synchronised bool on channel 4. The
 * local player's client sends its status as a command, and the server stores it in the sync
 * variable that is serialised to clients. Remote copies pass the value to the
 * PropackEffectorMediator, while the local player's copy ignores it.
 */
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.Networking;

[NetworkSettings(channel=4)]
public class PropackEffectorUnet : NetworkBehaviour, Ixnenor.MazeMilitia.Gameplaycode.IPropackEffectParticipant, Ixnenor.MazeMilitia.Gameplaycode.IPlayerParticipant
{
    #region implemented abstract members of IPropackEffectParticipant

    public Ixnenor.MazeMilitia.Gameplaycode.PropackEffectorMediator Mediator
    {
        get;
        set;
    }

    #endregion

    private bool _isLocalPlayer;
    #region implemented abstract members of IPlayerParticipant

    public bool IsAI {
        get;
        set;
    }

    public bool IsLocalPlayer ()
    {
        return _isLocalPlayer;
    }

    #endregion

    /// <summary>
    /// Delta updates pass the new value to ReceivePropackStatus; the initial full state is written
    /// straight to the field without calling it.
    /// </summary>
    [SyncVar(hook="ReceivePropackStatus")]
    private bool _isPropackEnabled;

    private static int kCmdCmdSendpropackStatus;

    /// <summary>
    /// The local player returns early, so only remote copies reach the Mediator, which must be set
    /// by then.
    /// </summary>
    public void ReceivePropackStatus(bool enabled)
    {
        if(IsLocalPlayer())
        {
            return;
        }
        Mediator.ReceivePropackStatus(enabled);
    }

    /// <summary>
    /// Callable on any copy, but only the local player on an active client actually sends.
    /// </summary>
    public void SendPropackStatus(bool enabled)
    {
        SendPropackStatusMethod (enabled);
    }

    [Client]
    void SendPropackStatusMethod(bool enabled)
    {
        if(!NetworkClient.active)
        {
            Debug.LogWarning("[Client] function 'System.Void PropackEffectorUnet::SendPropackStatusMethod(System.Boolean)' called on server");
            return;
        }
        if(IsLocalPlayer())
        {
            CallCmdSendpropackStatus(enabled);
        }
    }

    /// <summary>
    /// Runs on the server and writes through the property, so the value is marked dirty and, on a
    /// host, the hook runs at once.
    /// </summary>
    [Command]
    void CmdSendpropackStatus(bool enabled)
    {
        Network_isPropackEnabled = enabled;
    }

    #region implemented abstract members of NetworkBehaviour
    /// <summary>
    /// Only the owning client's copy sets the flag; every other copy keeps it false.
    /// </summary>
    public override void OnStartLocalPlayer ()
    {
        base.OnStartLocalPlayer ();
        _isLocalPlayer = true;
    }
    #endregion
    #region Generated code

    #region SyncVar GenerationStubs
    /// <summary>
    /// On a host, the setter calls the hook once, using syncVarHookGuard to block re-entry, then
    /// passes the value to SetSyncVar with dirty bit 1.
    /// </summary>
    public bool Network_isPropackEnabled
    {
        get
        {
            return _isPropackEnabled;
        }
        [param: In]
        set
        {            
            bool oldValue = value;
            uint dirtyLogId = 1;
            if (NetworkServer.localClientActive && !syncVarHookGuard)
            {
                syncVarHookGuard = true;
                ReceivePropackStatus(value);
                syncVarHookGuard = false;
            }
            SetSyncVar(oldValue, ref _isPropackEnabled, dirtyLogId); 
        }
    }
    #endregion
    #region SendCommand GenenatedInvokers
    // in all classes closest to NetworkBehaviour
    protected static void InvokeCmdCmdSendpropackStatus(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdSendpropackStatus called on client.");
            return;
        }
        ((PropackEffectorUnet) obj).CmdSendpropackStatus(reader.ReadBoolean());
    }
    
    /// <summary>
    /// A host runs CmdSendpropackStatus directly; a remote client writes the header, id, netId and
    /// the bool, then passes them to SendCommandInternal.
    /// </summary>
    public void CallCmdSendpropackStatus(bool enabled)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdSendpropackStatus called on server.");
            return;
        }

        if (isServer)
        {
            CmdSendpropackStatus(enabled);
            return;
        }

        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)5);
        networkWriter.WritePackedUInt32((uint)kCmdCmdSendpropackStatus);
        networkWriter.Write(this.GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(enabled);
        SendCommandInternal(networkWriter, 0, "CmdSendpropackStatus");
    }
    
    #endregion

    public override int GetNetworkChannel() { return 4; }

    static PropackEffectorUnet()
    {
        kCmdCmdSendpropackStatus = 1533535374;
        NetworkBehaviour.RegisterCommandDelegate(typeof(PropackEffectorUnet), kCmdCmdSendpropackStatus, new NetworkBehaviour.CmdDelegate (InvokeCmdCmdSendpropackStatus ));
        NetworkCRC.RegisterBehaviour("PropackEffectorUnet", 4);
    }
    
    #region Serialization code
    // happens in all classes closest to NetworkBehaviour 
    public override bool OnSerialize (NetworkWriter writer, bool forceAll)
    {
        // A full snapshot writes only the bool and always reports a change.
        if (forceAll)
        {
            writer.Write(_isPropackEnabled);
            return true;
        }

        bool wroteSyncVar = false;
        // For a delta, it writes the dirty-bit mask and then the bool if bit 1 is set; with no bit
        // set it still writes the mask and returns false.
        if ((base.syncVarDirtyBits & 1) != 0)
        {
            if (!wroteSyncVar)
            {
                writer.WritePackedUInt32 (base.syncVarDirtyBits);
                wroteSyncVar = true;
            }
            writer.Write(_isPropackEnabled);
        }
        if (!wroteSyncVar)
        {
            writer.WritePackedUInt32 (base.syncVarDirtyBits);
        }
        return wroteSyncVar;
    }
    // happens in all classes closest to NetworkBehaviour 
    public override void OnDeserialize (NetworkReader reader, bool initialState)
    {
        if (initialState)
        {
            _isPropackEnabled = reader.ReadBoolean();
            return;
        }
        // Reads the mask written by OnSerialize and reads the bool only when bit 1 is set, keeping
        // the reader aligned with the writer.
        int num = (int)reader.ReadPackedUInt32 ();
        if ((num & 1) != 0)
        {
            ReceivePropackStatus(reader.ReadBoolean());
        }
    }
    #endregion

    #endregion
}
