/*
 * Relays one player's weapon actions from its owning client through the server to the other copies
 * of the player, using Unity's legacy networking commands and sync events. The actions are weapon
 * switch, fire, reload, grenade throw, ammo count and weapon pickup. The owning client calls a
 * Send method, which issues a command, and the server runs the matching Cmd method, which raises
 * the matching event. Each client's copy receives that event and, unless it is the owning copy,
 * hands it to the Mediator. Awake wires each event to its receive handler, OnDestroy unwires them,
 * and the static constructor registers the message handlers under the integer keys the writers put
 * in each message. Ownership comes from a flag cached in OnStartLocalPlayer, so until that
 * callback runs, nothing is sent and every received event is forwarded.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    /// <summary>
    /// Channel 4 here matches GetNetworkChannel and the value passed to
    /// NetworkCRC.RegisterBehaviour in the static constructor; change all three together.
    /// </summary>
    [NetworkSettings(channel = 4)]
    public class WeaponManagerUnet : NetworkBehaviour, IWeaponManagerParticipant, IPlayerParticipant
    {
        /// <summary>
        /// Signatures of the synchronized events; every byte and int parameter is widened to uint,
        /// written packed by the CallEvent methods and cast back by the InvokeSyncEvent methods, so
        /// each value survives the round trip unchanged.
        /// </summary>
        public delegate void WeaponChanged(byte weaponId, byte upgradeLevel);
        public delegate void WeaponControlEvent();
        public delegate void WeaponAmmoCountUpdate(byte weaponId, int currentAmmo, int totalAmmo);
        public delegate void YouPickedUpWeaponof(int weaponId);

        /// <summary>
        /// Each event is raised on the server through its CallEvent method and delivered to clients
        /// through its InvokeSyncEvent method; Awake subscribes a receive handler to each, so they
        /// are non-null from Awake until OnDestroy unless other code removes those handlers.
        /// </summary>
        [SyncEvent]
        public event WeaponChanged EventWeaponChanged;
        [SyncEvent]
        public event WeaponControlEvent EventWeaponFire;
        [SyncEvent]
        public event WeaponControlEvent EventWeaponReload;
        [SyncEvent]
        public event WeaponControlEvent EventThrowGrenade;
        [SyncEvent]
        public event WeaponAmmoCountUpdate EventUpdateAmmoCount;
        [SyncEvent]
        public event YouPickedUpWeaponof EventYourWeaponPickedUp;

        /// <summary>
        /// Receives every event that reaches a non-owning copy; it must be assigned before the
        /// first such event arrives, or the receive handlers throw on the null reference.
        /// </summary>
        public WeaponManagerMediator Mediator { get; set; }
        public bool IsAI { get; set; }

        /// <summary>
        /// Server side of the relay, reached from CmdSendWeaponChanged. The null test means nothing
        /// is broadcast when the event has no subscriber, which after Awake happens only if every
        /// subscriber has been removed.
        /// </summary>
        public void OnWeaponChanged(byte weaponId, byte upgradeLevel)
        {
            if (EventWeaponChanged != null)
            {
                CallEventWeaponChanged(weaponId, upgradeLevel);
            }
        }

        public void OnEventWeaponFire()
        {
            if (EventWeaponFire != null)
            {
                CallEventWeaponFire();
            }
        }

        public void OnEventWeaponReload()
        {
            if (EventWeaponReload != null)
            {
                CallEventWeaponReload();
            }
        }

        public void OnEventThrowGrenade()
        {
            if (EventThrowGrenade != null)
            {
                CallEventThrowGrenade();
            }
        }

        /// <summary>
        /// Same server-side relay as OnWeaponChanged, passing the three ammo values unchanged into
        /// CallEventUpdateAmmoCount.
        /// </summary>
        public void OnEventUpdateAmmoCount(byte weaponId, int currentAmmo, int totalAmmo)
        {
            if (EventUpdateAmmoCount != null)
            {
                CallEventUpdateAmmoCount(weaponId, currentAmmo, totalAmmo);
            }
        }

        /// <summary>
        /// The same int travels unchanged from CmdYouPickedUpWeaponOf through this method and
        /// CallEventYourWeaponPickedUp to ReceiveYouPickedUpWeaponOf on each client.
        /// </summary>
        public void OnEventYourWeaponPickedUp(int uniqueId)
        {
            if (EventYourWeaponPickedUp != null)
            {
                CallEventYourWeaponPickedUp(uniqueId);
            }
        }

        /// <summary>
        /// Returns the flag cached in OnStartLocalPlayer rather than the live isLocalPlayer
        /// property; it is false until that callback runs and on every non-owning copy.
        /// </summary>
        public bool IsLocalPlayer()
        {
            return _isLocalPlayer;
        }

        /// <summary>
        /// Reports the live isServer value, which on a host is true for the local player's own
        /// object as well as for every other object.
        /// </summary>
        public bool IsServer()
        {
            return isServer;
        }

        #region Send events to other clients

        /// <summary>
        /// Entry point on the owning client. With no client active, it logs a warning and returns;
        /// on a client, only the owning copy issues the command, so a call made on a non-owning
        /// copy does nothing.
        /// </summary>
        [Client]
        public void SendWeaponChangedEvent(byte weaponId, byte upgradeLevel)
        {
            if (!NetworkClient.active)
            {
                Debug.LogWarning("[Client] function 'System.Void Ixnenor.MazeMilitia.Gameplaycode.WeaponManagerUnet::SendWeaponChangedEvent(System.Byte,System.Byte)' called on server");
                return;
            }
            // This owner test is what stops a copy that is replaying another player's event from
            // sending that event back to the server.
            if (IsLocalPlayer())
            {
                CallCmdSendWeaponChanged(weaponId, upgradeLevel);
            }
        }

        [Client]
        public void SendWeaponFireEvent()
        {
            if (!NetworkClient.active)
            {
                Debug.LogWarning("[Client] function 'System.Void Ixnenor.MazeMilitia.Gameplaycode.WeaponManagerUnet::SendWeaponFireEvent()' called on server");
                return;
            }
            if (IsLocalPlayer())
            {
                CallCmdSendWeaponFire();
            }
        }

        [Client]
        public void SendWeaponReloadEvent()
        {
            if (!NetworkClient.active)
            {
                Debug.LogWarning("[Client] function 'System.Void Ixnenor.MazeMilitia.Gameplaycode.WeaponManagerUnet::SendWeaponReloadEvent()' called on server");
                return;
            }
            if (IsLocalPlayer())
            {
                CallCmdSendWeaponReload();
            }
        }

        [Client]
        public void SendThrowGrenadeEvent()
        {
            if (!NetworkClient.active)
            {
                Debug.LogWarning("[Client] function 'System.Void Ixnenor.MazeMilitia.Gameplaycode.WeaponManagerUnet::SendThrowGrenadeEvent()' called on server");
                return;
            }
            if (IsLocalPlayer())
            {
                CallCmdThrowGreande();
            }

        }

        [Client]
        public void SendWeaponAmmoCount(byte weaponId, int currentAmmo, int totalAmmo)
        {
            if (!NetworkClient.active)
            {
                Debug.LogWarning("[Client] function 'System.Void Ixnenor.MazeMilitia.Gameplaycode.WeaponManagerUnet::SendWeaponAmmoCount(System.Byte,System.Int32,System.Int32)' called on server");
                return;
            }

            if (IsLocalPlayer())
            {
                CallCmdUpdateAmmoCount(weaponId, currentAmmo, totalAmmo);
            }
        }

        /// <summary>
        /// It has no NetworkClient.active test of its own; it still reaches
        /// CallCmdYouPickedUpWeaponOf only on the owning copy, and that method logs an error and
        /// returns when no client is active.
        /// </summary>
        public void SendYouPickedUpWeaponOf(int playerId)
        {
            if (IsLocalPlayer())
            {
                CallCmdYouPickedUpWeaponOf(playerId);
            }
        }
        #endregion

        #region Receive events from other clients and server
        /// <summary>
        /// Client side of the relay, subscribed to EventUpdateAmmoCount in Awake. The owning copy
        /// returns early because the event it receives is the echo of its own SendWeaponAmmoCount;
        /// every other copy passes the values on.
        /// </summary>
        public void ReceiveWeaponAmmoCount(byte weaponId, int currentAmmo, int totalAmmo)
        {
            if (IsLocalPlayer())
            {
                return;
            }
            // Throws if Mediator was never assigned on this non-owning copy.
            Mediator.ReceiveWeaponAmmoCount(weaponId, currentAmmo, totalAmmo);
        }

        /// <summary>
        /// Same owner filter as ReceiveWeaponAmmoCount, applied to weapon changes.
        /// </summary>
        public void OnWeaponChangedListener(byte weaponId, byte upgradeLevel)
        {
            if (IsLocalPlayer())
            {
                return;
            }
            Mediator.OnWeaponChangedListener(weaponId, upgradeLevel);
        }

        /// <summary>
        /// Same owner filter, applied to fire events.
        /// </summary>
        public void OnWeaponFire()
        {
            if (IsLocalPlayer())
            {
                return;
            }
            Mediator.OnWeaponFire();
        }

        public void OnWeaponReload()
        {
            if (IsLocalPlayer())
            {
                return;
            }
            Mediator.OnWeaponReload();
        }

        public void OnThrowGrenade()
        {
            if (IsLocalPlayer())
            {
                return;
            }
            Mediator.OnThrowGrenade();
        }

        /// <summary>
        /// Same owner filter, applied to weapon pickups; the int arrives exactly as the owning
        /// client passed it to SendYouPickedUpWeaponOf.
        /// </summary>
        public void ReceiveYouPickedUpWeaponOf(int playerId)
        {
            if (IsLocalPlayer())
            {
                return;
            }
            Mediator.ReceiveYouPickedUpWeaponOf(playerId);
        }

        #endregion

        #region Commands

        /// <summary>
        /// Runs on the server, either from InvokeCmdCmdSendWeaponChanged for a remote client or
        /// directly from CallCmdSendWeaponChanged on a host; both paths end in the same broadcast.
        /// </summary>
        [Command]
        private void CmdSendWeaponChanged(byte weaponId, byte upgradeLevel)
        {
            OnWeaponChanged(weaponId, upgradeLevel);
        }

        [Command]
        private void CmdSendWeaponReload()
        {
            OnEventWeaponReload();
        }

        [Command]
        private void CmdSendWeaponFire()
        {
            OnEventWeaponFire();
        }

        [Command]
        private void CmdThrowGreande()
        {
            OnEventThrowGrenade();
        }

        /// <summary>
        /// Same relay for ammo counts; on a host it is entered directly from CallCmdUpdateAmmoCount
        /// without any message being built.
        /// </summary>
        [Command]
        private void CmdUpdateAmmoCount(byte weaponId, int currentAmmo, int totalAmmo)
        {
            OnEventUpdateAmmoCount(weaponId, currentAmmo, totalAmmo);
        }

        [Command]
        private void CmdYouPickedUpWeaponOf(int uniqueId)
        {
            OnEventYourWeaponPickedUp(uniqueId);
        }
        #endregion

       /// <summary>
       /// Cached owner flag. It defaults to false and only OnStartLocalPlayer writes it, so every
       /// owner check in this class reads this field rather than isLocalPlayer.
       /// </summary>
       bool _isLocalPlayer;
        public override void OnStartLocalPlayer()
        {
            base.OnStartLocalPlayer();
            // isLocalPlayer is true at this point on the owning client, so the cache becomes true
            // only there.
            _isLocalPlayer = isLocalPlayer;
        }
        /// <summary>
        /// Subscribes each receive handler once per instance, which keeps the null tests in the
        /// OnEvent methods and the InvokeSyncEvent methods passing.
        /// </summary>
        void Awake()
        {
            EventWeaponChanged += OnWeaponChangedListener;
            EventWeaponFire += OnWeaponFire;
            EventWeaponReload += OnWeaponReload;
            EventThrowGrenade += OnThrowGrenade;
            EventUpdateAmmoCount += ReceiveWeaponAmmoCount;
            EventYourWeaponPickedUp += ReceiveYouPickedUpWeaponOf;
        }
        /// <summary>
        /// Removes exactly the handlers Awake added, so the destroyed instance's methods are no
        /// longer reachable through its events.
        /// </summary>
        void OnDestroy()
        {
            EventWeaponChanged -= OnWeaponChangedListener;
            EventWeaponFire -= OnWeaponFire;
            EventWeaponReload -= OnWeaponReload;
            EventThrowGrenade -= OnThrowGrenade;
            EventUpdateAmmoCount -= ReceiveWeaponAmmoCount;
            EventYourWeaponPickedUp -= ReceiveYouPickedUpWeaponOf;
        }

        /// <summary>
        /// Command keys: each one is written into outgoing messages by its CallCmd method and
        /// registered against its InvokeCmd method in the static constructor, so both uses must
        /// hold the same value for the server to dispatch the command.
        /// </summary>
        static int kCmdCmdSendWeaponChanged = 782661783;
        static int kCmdCmdSendWeaponReload = -1764514986;
        static int kCmdCmdSendWeaponFire = 1226859315;
        static int kCmdCmdThrowGreande = 724798683;
        static int kCmdCmdUpdateAmmoCount = -1871770593;
        static int kCmdCmdYouPickedUpWeaponOf = 1695211572;
        /// <summary>
        /// Event keys, shared in the same way by the CallEvent writers and the
        /// RegisterEventDelegate calls.
        /// </summary>
        static int kEventEventWeaponChanged = -1938574465;
        static int kEventEventWeaponFire = 282022219;
        static int kEventEventWeaponReload = 780102510;
        static int kEventEventThrowGrenade = -515452895;
        static int kEventEventUpdateAmmoCount = 1116649695;
        static int kEventEventYourWeaponPickedUp = 1875873379;
        private void UNetVersion()
        {
        }
        /// <summary>
        /// Server-side handler registered under kCmdCmdSendWeaponChanged. It reads the arguments in
        /// the order CallCmdSendWeaponChanged wrote them, and the byte casts undo the widening: an
        /// upgrade level of 3 is written as 3u and read back as (byte)3.
        /// </summary>
        protected static void InvokeCmdCmdSendWeaponChanged(NetworkBehaviour obj, NetworkReader reader)
        {
            // Logs and drops the message when no server is running, without reading its payload.
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdSendWeaponChanged called on client.");
                return;
            }
            ((WeaponManagerUnet)(object)obj).CmdSendWeaponChanged((byte)reader.ReadPackedUInt32(), (byte)reader.ReadPackedUInt32());
        }

        protected static void InvokeCmdCmdSendWeaponReload(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdSendWeaponReload called on client.");
                return;
            }
            ((WeaponManagerUnet)(object)obj).CmdSendWeaponReload();
        }

        protected static void InvokeCmdCmdSendWeaponFire(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdSendWeaponFire called on client.");
                return;
            }
            ((WeaponManagerUnet)(object)obj).CmdSendWeaponFire();
        }

        protected static void InvokeCmdCmdThrowGreande(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdThrowGreande called on client.");
                return;
            }
            ((WeaponManagerUnet)(object)obj).CmdThrowGreande();
        }

        /// <summary>
        /// Reads three packed values in the written order. The int casts restore signed values: a
        /// totalAmmo of -1 is written as 4294967295u and cast back to -1, while 30 round-trips as
        /// 30.
        /// </summary>
        protected static void InvokeCmdCmdUpdateAmmoCount(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdUpdateAmmoCount called on client.");
                return;
            }
            ((WeaponManagerUnet)(object)obj).CmdUpdateAmmoCount((byte)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
        }

        /// <summary>
        /// Reads the single int written by CallCmdYouPickedUpWeaponOf and hands it to the command.
        /// </summary>
        protected static void InvokeCmdCmdYouPickedUpWeaponOf(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdYouPickedUpWeaponOf called on client.");
                return;
            }
            ((WeaponManagerUnet)(object)obj).CmdYouPickedUpWeaponOf((int)reader.ReadPackedUInt32());
        }

        /// <summary>
        /// Sending side of the command. With no client active, it logs an error and returns. On a
        /// host the command runs in place with no message; otherwise the command key, this object's
        /// netId and the arguments are written and passed to SendCommandInternal.
        /// </summary>
        public void CallCmdSendWeaponChanged(byte weaponId, byte upgradeLevel)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("Command function CmdSendWeaponChanged called on server.");
                return;
            }
            // The host shortcut skips serialization entirely, so the Cmd method sees the original
            // byte values rather than packed ones.
            if (isServer)
            {
                CmdSendWeaponChanged(weaponId, upgradeLevel);
                return;
            }
            NetworkWriter writer = new NetworkWriter();
            writer.Write((short)0);
            writer.Write((short)5);
            writer.WritePackedUInt32((uint)kCmdCmdSendWeaponChanged);
            writer.Write(GetComponent<NetworkIdentity>().netId);
            // Arguments follow the netId in the order InvokeCmdCmdSendWeaponChanged reads them;
            // reordering either side breaks the other.
            writer.WritePackedUInt32((uint)weaponId);
            writer.WritePackedUInt32((uint)upgradeLevel);
            SendCommandInternal(writer, 0, "CmdSendWeaponChanged");
        }

        public void CallCmdSendWeaponReload()
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("Command function CmdSendWeaponReload called on server.");
                return;
            }
            if (isServer)
            {
                CmdSendWeaponReload();
                return;
            }
            NetworkWriter writer = new NetworkWriter();
            writer.Write((short)0);
            writer.Write((short)5);
            writer.WritePackedUInt32((uint)kCmdCmdSendWeaponReload);
            writer.Write(GetComponent<NetworkIdentity>().netId);
            SendCommandInternal(writer, 0, "CmdSendWeaponReload");
        }

        public void CallCmdSendWeaponFire()
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("Command function CmdSendWeaponFire called on server.");
                return;
            }
            if (isServer)
            {
                CmdSendWeaponFire();
                return;
            }
            NetworkWriter writer = new NetworkWriter();
            writer.Write((short)0);
            writer.Write((short)5);
            writer.WritePackedUInt32((uint)kCmdCmdSendWeaponFire);
            writer.Write(GetComponent<NetworkIdentity>().netId);
            SendCommandInternal(writer, 0, "CmdSendWeaponFire");
        }

        public void CallCmdThrowGreande()
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("Command function CmdThrowGreande called on server.");
                return;
            }
            if (isServer)
            {
                CmdThrowGreande();
                return;
            }
            NetworkWriter writer = new NetworkWriter();
            writer.Write((short)0);
            writer.Write((short)5);
            writer.WritePackedUInt32((uint)kCmdCmdThrowGreande);
            writer.Write(GetComponent<NetworkIdentity>().netId);
            SendCommandInternal(writer, 0, "CmdThrowGreande");
        }

        /// <summary>
        /// Same send path as CallCmdSendWeaponChanged, with three packed arguments. Widening to
        /// uint keeps the bits of negative ints, so the int casts in InvokeCmdCmdUpdateAmmoCount
        /// recover them.
        /// </summary>
        public void CallCmdUpdateAmmoCount(byte weaponId, int currentAmmo, int totalAmmo)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("Command function CmdUpdateAmmoCount called on server.");
                return;
            }
            if (isServer)
            {
                CmdUpdateAmmoCount(weaponId, currentAmmo, totalAmmo);
                return;
            }
            NetworkWriter writer = new NetworkWriter();
            writer.Write((short)0);
            writer.Write((short)5);
            writer.WritePackedUInt32((uint)kCmdCmdUpdateAmmoCount);
            writer.Write(GetComponent<NetworkIdentity>().netId);
            writer.WritePackedUInt32((uint)weaponId);
            writer.WritePackedUInt32((uint)currentAmmo);
            writer.WritePackedUInt32((uint)totalAmmo);
            SendCommandInternal(writer, 0, "CmdUpdateAmmoCount");
        }

        public void CallCmdYouPickedUpWeaponOf(int uniqueId)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("Command function CmdYouPickedUpWeaponOf called on server.");
                return;
            }
            if (isServer)
            {
                CmdYouPickedUpWeaponOf(uniqueId);
                return;
            }
            NetworkWriter writer = new NetworkWriter();
            writer.Write((short)0);
            writer.Write((short)5);
            writer.WritePackedUInt32((uint)kCmdCmdYouPickedUpWeaponOf);
            writer.Write(GetComponent<NetworkIdentity>().netId);
            // The int is widened to uint here and narrowed back to int by
            // InvokeCmdCmdYouPickedUpWeaponOf.
            writer.WritePackedUInt32((uint)uniqueId);
            SendCommandInternal(writer, 0, "CmdYouPickedUpWeaponOf");
        }

        /// <summary>
        /// Client-side handler registered under kEventEventWeaponChanged. With no subscriber it
        /// returns before reading the payload; otherwise it raises the C# event on the receiving
        /// copy, which calls OnWeaponChangedListener.
        /// </summary>
        protected static void InvokeSyncEventEventWeaponChanged(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("Event EventWeaponChanged called on server.");
                return;
            }
            if (((WeaponManagerUnet)(object)obj).EventWeaponChanged == null)
                return;

            ((WeaponManagerUnet)(object)obj).EventWeaponChanged((byte)reader.ReadPackedUInt32(), (byte)reader.ReadPackedUInt32());
        }

        /// <summary>
        /// Server-side broadcast of a weapon change. It requires an active server, then writes the
        /// event key, this object's netId and the two arguments and hands them to
        /// SendEventInternal; a pure client logs an error and returns.
        /// </summary>
        public void CallEventWeaponChanged(byte weaponId, byte upgradeLevel)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Event EventWeaponChanged called on client.");
                return;
            }
            NetworkWriter writer = new NetworkWriter();
            writer.Write((short)0);
            writer.Write((short)7);
            writer.WritePackedUInt32((uint)kEventEventWeaponChanged);
            writer.Write(GetComponent<NetworkIdentity>().netId);
            writer.WritePackedUInt32((uint)weaponId);
            writer.WritePackedUInt32((uint)upgradeLevel);
            SendEventInternal(writer, 0, "EventWeaponChanged");
        }

        protected static void InvokeSyncEventEventWeaponFire(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("Event EventWeaponFire called on server.");
                return;
            }
            if (((WeaponManagerUnet)(object)obj).EventWeaponFire == null)
                return;

            ((WeaponManagerUnet)(object)obj).EventWeaponFire();
        }

        public void CallEventWeaponFire()
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Event EventWeaponFire called on client.");
                return;
            }
            NetworkWriter writer = new NetworkWriter();
            writer.Write((short)0);
            writer.Write((short)7);
            writer.WritePackedUInt32((uint)kEventEventWeaponFire);
            writer.Write(GetComponent<NetworkIdentity>().netId);
            SendEventInternal(writer, 0, "EventWeaponFire");
        }

        protected static void InvokeSyncEventEventWeaponReload(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("Event EventWeaponReload called on server.");
                return;
            }
            if (((WeaponManagerUnet)(object)obj).EventWeaponReload == null)
                return;

            ((WeaponManagerUnet)(object)obj).EventWeaponReload();
        }

        public void CallEventWeaponReload()
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Event EventWeaponReload called on client.");
                return;
            }
            NetworkWriter writer = new NetworkWriter();
            writer.Write((short)0);
            writer.Write((short)7);
            writer.WritePackedUInt32((uint)kEventEventWeaponReload);
            writer.Write(GetComponent<NetworkIdentity>().netId);
            SendEventInternal(writer, 0, "EventWeaponReload");
        }

        protected static void InvokeSyncEventEventThrowGrenade(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("Event EventThrowGrenade called on server.");
                return;
            }
            if (((WeaponManagerUnet)(object)obj).EventThrowGrenade == null)
                return;

            ((WeaponManagerUnet)(object)obj).EventThrowGrenade();
        }

        public void CallEventThrowGrenade()
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Event EventThrowGrenade called on client.");
                return;
            }
            NetworkWriter writer = new NetworkWriter();
            writer.Write((short)0);
            writer.Write((short)7);
            writer.WritePackedUInt32((uint)kEventEventThrowGrenade);
            writer.Write(GetComponent<NetworkIdentity>().netId);
            SendEventInternal(writer, 0, "EventThrowGrenade");
        }

        /// <summary>
        /// Reads the three values back in the order CallEventUpdateAmmoCount wrote them and raises
        /// the event, which calls ReceiveWeaponAmmoCount on this copy.
        /// </summary>
        protected static void InvokeSyncEventEventUpdateAmmoCount(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("Event EventUpdateAmmoCount called on server.");
                return;
            }
            if (((WeaponManagerUnet)(object)obj).EventUpdateAmmoCount == null)
                return;

            ((WeaponManagerUnet)(object)obj).EventUpdateAmmoCount((byte)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
        }

        /// <summary>
        /// Broadcasts the ammo counts as three packed values; these casts and the receiver's int
        /// casts round-trip any int, for example 12 as 12, and -5 as 4294967291 and then -5.
        /// </summary>
        public void CallEventUpdateAmmoCount(byte weaponId, int currentAmmo, int totalAmmo)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Event EventUpdateAmmoCount called on client.");
                return;
            }
            NetworkWriter writer = new NetworkWriter();
            writer.Write((short)0);
            writer.Write((short)7);
            writer.WritePackedUInt32((uint)kEventEventUpdateAmmoCount);
            writer.Write(GetComponent<NetworkIdentity>().netId);
            writer.WritePackedUInt32((uint)weaponId);
            writer.WritePackedUInt32((uint)currentAmmo);
            writer.WritePackedUInt32((uint)totalAmmo);
            SendEventInternal(writer, 0, "EventUpdateAmmoCount");
        }

        protected static void InvokeSyncEventEventYourWeaponPickedUp(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("Event EventYourWeaponPickedUp called on server.");
                return;
            }
            if (((WeaponManagerUnet)(object)obj).EventYourWeaponPickedUp == null)
                return;

            ((WeaponManagerUnet)(object)obj).EventYourWeaponPickedUp((int)reader.ReadPackedUInt32());
        }

        /// <summary>
        /// Broadcast for a weapon pickup. The value reaching it is the one CmdYouPickedUpWeaponOf
        /// received, and clients read it back as an int for ReceiveYouPickedUpWeaponOf.
        /// </summary>
        public void CallEventYourWeaponPickedUp(int weaponId)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Event EventYourWeaponPickedUp called on client.");
                return;
            }
            NetworkWriter writer = new NetworkWriter();
            writer.Write((short)0);
            writer.Write((short)7);
            writer.WritePackedUInt32((uint)kEventEventYourWeaponPickedUp);
            writer.Write(GetComponent<NetworkIdentity>().netId);
            writer.WritePackedUInt32((uint)weaponId);
            SendEventInternal(writer, 0, "EventYourWeaponPickedUp");
        }

        /// <summary>
        /// Returns 4 to match the NetworkSettings attribute on the class.
        /// </summary>
        public override int GetNetworkChannel()
        {
            return 4;
        }

        /// <summary>
        /// Runs once before the type is first used. It registers one handler for each command and
        /// each event under the same keys the writers put in messages; a key missing here leaves
        /// its messages with no handler.
        /// </summary>
        static WeaponManagerUnet()
        {
            RegisterCommandDelegate(typeof(WeaponManagerUnet), kCmdCmdSendWeaponChanged, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdSendWeaponChanged));
            RegisterCommandDelegate(typeof(WeaponManagerUnet), kCmdCmdSendWeaponReload, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdSendWeaponReload));
            RegisterCommandDelegate(typeof(WeaponManagerUnet), kCmdCmdSendWeaponFire, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdSendWeaponFire));
            RegisterCommandDelegate(typeof(WeaponManagerUnet), kCmdCmdThrowGreande, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdThrowGreande));
            RegisterCommandDelegate(typeof(WeaponManagerUnet), kCmdCmdUpdateAmmoCount, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdUpdateAmmoCount));
            RegisterCommandDelegate(typeof(WeaponManagerUnet), kCmdCmdYouPickedUpWeaponOf, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdYouPickedUpWeaponOf));
            RegisterEventDelegate(typeof(WeaponManagerUnet), kEventEventWeaponChanged, new NetworkBehaviour.CmdDelegate(InvokeSyncEventEventWeaponChanged));
            RegisterEventDelegate(typeof(WeaponManagerUnet), kEventEventWeaponFire, new NetworkBehaviour.CmdDelegate(InvokeSyncEventEventWeaponFire));
            RegisterEventDelegate(typeof(WeaponManagerUnet), kEventEventWeaponReload, new NetworkBehaviour.CmdDelegate(InvokeSyncEventEventWeaponReload));
            RegisterEventDelegate(typeof(WeaponManagerUnet), kEventEventThrowGrenade, new NetworkBehaviour.CmdDelegate(InvokeSyncEventEventThrowGrenade));
            RegisterEventDelegate(typeof(WeaponManagerUnet), kEventEventUpdateAmmoCount, new NetworkBehaviour.CmdDelegate(InvokeSyncEventEventUpdateAmmoCount));
            RegisterEventDelegate(typeof(WeaponManagerUnet), kEventEventYourWeaponPickedUp, new NetworkBehaviour.CmdDelegate(InvokeSyncEventEventYourWeaponPickedUp));
            // Registers the behaviour's name with channel 4, the same channel GetNetworkChannel
            // reports.
            NetworkCRC.RegisterBehaviour("WeaponManagerUnet", 4);
        }

        /// <summary>
        /// No state is serialized here: returning false reports that nothing was written, because
        /// every update travels through commands and events instead.
        /// </summary>
        public override bool OnSerialize(NetworkWriter writer, bool forceAll)
        {
            return false;
        }

        /// <summary>
        /// Left empty because OnSerialize never writes anything to read back.
        /// </summary>
        public override void OnDeserialize(NetworkReader reader, bool initialState)
        {
        }
    }
}
