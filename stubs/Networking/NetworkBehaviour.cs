// Stand-in for UNet's NetworkBehaviour (UnityEngine.Networking): delegate registries, in-process Command/Rpc/SyncEvent delivery and SyncVar hooks in place of the weaver.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Networking
{
    public class NetworkBehaviour : MonoBehaviour
    {
        public delegate void CmdDelegate(NetworkBehaviour obj, NetworkReader reader);

        private enum Kind { Command, Rpc, Event }

        private sealed class SyncVarField
        {
            public FieldInfo field;
            public MethodInfo hook;
        }

        private static readonly Dictionary<(Kind, Type, int), CmdDelegate> s_Delegates = new Dictionary<(Kind, Type, int), CmdDelegate>();
        private static readonly Dictionary<Type, SyncVarField[]> s_SyncVars = new Dictionary<Type, SyncVarField[]>();

        private NetworkIdentity m_Identity;
        private uint m_SyncVarDirtyBits;
        private object[] m_SyncVarValues;

        private NetworkIdentity Identity
        {
            get
            {
                if (m_Identity == null || m_Identity.gameObject != gameObject) m_Identity = GetComponent<NetworkIdentity>();
                return m_Identity;
            }
        }

        public bool localPlayerAuthority { get { return Identity != null && Identity.localPlayerAuthority; } }
        public bool isServer { get { return Identity != null && Identity.isServer; } }
        public bool isClient { get { return Identity != null && Identity.isClient; } }
        public bool isLocalPlayer { get { return Identity != null && Identity.isLocalPlayer; } }
        public bool hasAuthority { get { return Identity != null && Identity.hasAuthority; } }
        public NetworkInstanceId netId { get { return Identity == null ? NetworkInstanceId.Zero : Identity.netId; } }
        public NetworkConnection connectionToServer { get { return Identity == null ? null : Identity.connectionToServer; } }
        public NetworkConnection connectionToClient { get { return Identity == null ? null : Identity.connectionToClient; } }
        public short playerControllerId { get { return Identity == null ? (short)-1 : Identity.playerControllerId; } }

        protected uint syncVarDirtyBits { get { return m_SyncVarDirtyBits; } }
        internal uint syncVarDirtyBitsInternal { get { return m_SyncVarDirtyBits; } }
        protected bool syncVarHookGuard { get; set; }

        public virtual void OnStartServer() { }
        public virtual void OnStartClient() { }
        public virtual void OnStartLocalPlayer() { }
        public virtual void OnStartAuthority() { }
        public virtual void OnNetworkDestroy() { }
        public virtual bool OnSerialize(NetworkWriter writer, bool initialState) { return false; }
        public virtual void OnDeserialize(NetworkReader reader, bool initialState) { }
        public virtual int GetNetworkChannel() { return 0; }

        public void SetDirtyBit(uint dirtyBit) { m_SyncVarDirtyBits |= dirtyBit; }
        public void ClearAllDirtyBits() { m_SyncVarDirtyBits = 0; }

        protected static void RegisterCommandDelegate(Type invokeClass, int cmdHash, CmdDelegate func) { s_Delegates[(Kind.Command, invokeClass, cmdHash)] = func; }
        protected static void RegisterRpcDelegate(Type invokeClass, int rpcHash, CmdDelegate func) { s_Delegates[(Kind.Rpc, invokeClass, rpcHash)] = func; }
        protected static void RegisterEventDelegate(Type invokeClass, int eventHash, CmdDelegate func) { s_Delegates[(Kind.Event, invokeClass, eventHash)] = func; }

        // A Command goes from the local client to the server; both live in this process, so it runs at once.
        protected void SendCommandInternal(NetworkWriter writer, int channelId, string cmdName)
        {
            if (!isLocalPlayer && !hasAuthority)
            {
                Debug.LogWarning("Trying to send command for object without authority.");
                return;
            }
            // When the connection to the server carries a server object, this stub only logs the
            // command through NetworkClient.LogSent and runs nothing, whereas UNet sends the
            // message over that connection; channelId is ignored here and in the Rpc and event
            // senders, where UNet sends on that channel.
            if (connectionToServer != null && connectionToServer.server != null)
            {
                NetworkClient.LogSent(netId, cmdName);
                return;
            }
            if (!NetworkClient.active || !NetworkServer.active)
            {
                Debug.LogError("Send command attempted with no server to receive it: " + cmdName);
                return;
            }
            Deliver(Kind.Command, writer, cmdName);
        }

        // Rpcs and SyncEvents go from the server to every ready client: here, the host's local client.
        protected void SendRPCInternal(NetworkWriter writer, int channelId, string rpcName)
        {
            if (!NetworkServer.active)
            {
                Debug.LogWarning("ClientRpc call with no server active: " + rpcName);
                return;
            }
            NetworkServer.LogSent(netId, rpcName);
            if (NetworkServer.localClientActive) Deliver(Kind.Rpc, writer, rpcName);
        }

        protected void SendEventInternal(NetworkWriter writer, int channelId, string eventName)
        {
            if (!NetworkServer.active)
            {
                Debug.LogWarning("SendEvent no server?");
                return;
            }
            NetworkServer.LogSent(netId, eventName);
            if (NetworkServer.localClientActive) Deliver(Kind.Event, writer, eventName);
        }

        private void Deliver(Kind kind, NetworkWriter writer, string name)
        {
            // In this stub, delivery stays in-process: the finished message is read back, skipping
            // its first two header values, to get the hash and target netId (the sender's own
            // identity when the netId is not registered), and the first handler registered for
            // that kind and hash on any type in a behaviour's chain runs at once; a handler that
            // throws is logged and still ends the search.
            writer.FinishMessage();
            NetworkReader reader = new NetworkReader(writer.ToArray());
            reader.ReadUInt16();
            reader.ReadInt16();
            int hash = (int)reader.ReadPackedUInt32();
            NetworkIdentity target;
            if (!NetworkServer.objects.TryGetValue(reader.ReadNetworkId(), out target) || target == null) target = Identity;
            GameObject go = target != null ? target.gameObject : gameObject;
            foreach (NetworkBehaviour behaviour in go.GetComponents<NetworkBehaviour>())
            {
                for (Type t = behaviour.GetType(); t != typeof(NetworkBehaviour); t = t.BaseType)
                {
                    CmdDelegate handler;
                    if (!s_Delegates.TryGetValue((kind, t, hash), out handler)) continue;
                    try
                    {
                        handler(behaviour, reader);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e, behaviour);
                    }
                    return;
                }
            }
            Debug.LogError("Found no behaviour for incoming " + kind + " [" + hash + "] " + name + " on " + go.name);
        }

        protected void SetSyncVar<T>(T value, ref T fieldValue, uint dirtyBit)
        {
            if (EqualityComparer<T>.Default.Equals(value, fieldValue)) return;
            SetDirtyBit(dirtyBit);
            fieldValue = value;
            // Unlike UNet, the stub also writes the new value into the snapshot that PollSyncVars
            // compares against, so a change made through here marks its dirty bit but runs no hook
            // on the next poll.
            SyncVarField[] fields = SyncVarsOf(GetType());
            for (int i = 0; i < fields.Length && i < 32; i++)
            {
                if ((dirtyBit & (1u << i)) != 0 && m_SyncVarValues != null) m_SyncVarValues[i] = value;
            }
        }

        // SyncVar fields in the order the weaver numbers their dirty bits: base class first, then declaration order.
        private static SyncVarField[] SyncVarsOf(Type type)
        {
            SyncVarField[] fields;
            if (s_SyncVars.TryGetValue(type, out fields)) return fields;
            List<Type> chain = new List<Type>();
            for (Type t = type; t != typeof(NetworkBehaviour) && t != null; t = t.BaseType) chain.Insert(0, t);
            List<SyncVarField> list = new List<SyncVarField>();
            foreach (Type t in chain)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).OrderBy(f => f.MetadataToken))
                {
                    SyncVarAttribute attr = f.GetCustomAttribute<SyncVarAttribute>();
                    if (attr == null) continue;
                    MethodInfo hook = null;
                    for (Type h = type; hook == null && !string.IsNullOrEmpty(attr.hook) && h != null && h != typeof(NetworkBehaviour); h = h.BaseType)
                    {
                        hook = h.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                            .FirstOrDefault(m => m.Name == attr.hook && m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType == f.FieldType);
                    }
                    if (!string.IsNullOrEmpty(attr.hook) && hook == null) Debug.LogError("SyncVar hook " + attr.hook + " not found on " + type.Name);
                    list.Add(new SyncVarField { field = f, hook = hook });
                }
            }
            fields = list.ToArray();
            s_SyncVars[type] = fields;
            return fields;
        }

        internal void SnapshotSyncVars()
        {
            SyncVarField[] fields = SyncVarsOf(GetType());
            m_SyncVarValues = fields.Select(f => f.field.GetValue(this)).ToArray();
        }

        // What the weaver's SyncVar setters do on the host: a changed value marks its dirty bit and runs its hook.
        internal void PollSyncVars()
        {
            if (m_SyncVarValues == null) return;
            SyncVarField[] fields = SyncVarsOf(GetType());
            for (int i = 0; i < fields.Length; i++)
            {
                object value = fields[i].field.GetValue(this);
                if (Equals(value, m_SyncVarValues[i])) continue;
                m_SyncVarValues[i] = value;
                if (i < 32) SetDirtyBit(1u << i);
                if (fields[i].hook == null || syncVarHookGuard) continue;
                syncVarHookGuard = true;
                try
                {
                    fields[i].hook.Invoke(this, BindingFlags.DoNotWrapExceptions, null, new[] { value }, null);
                }
                catch (Exception e)
                {
                    Debug.LogException(e, this);
                }
                finally
                {
                    syncVarHookGuard = false;
                }
            }
        }
    }
}
