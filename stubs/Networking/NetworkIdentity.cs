// Stand-in for UNet's NetworkIdentity (UnityEngine.Networking): the netId and the server/client/local-player state of a spawned object.
using System.Linq;

namespace UnityEngine.Networking
{
    public sealed class NetworkIdentity : MonoBehaviour
    {
        public bool serverOnly;
        public bool localPlayerAuthority;

        internal NetworkInstanceId m_NetId;
        internal bool m_IsServer, m_IsClient, m_IsLocalPlayer, m_HasAuthority, m_IsSceneObject;
        internal short m_PlayerControllerId = -1;
        internal NetworkConnection m_ConnectionToClient, m_ConnectionToServer;
        internal NetworkBehaviour[] m_Behaviours = new NetworkBehaviour[0];

        public NetworkInstanceId netId { get { return m_NetId; } }
        public bool isServer { get { return m_IsServer && NetworkServer.active; } }
        public bool isClient { get { return m_IsClient; } }
        public bool isLocalPlayer { get { return m_IsLocalPlayer; } }
        public bool hasAuthority { get { return m_HasAuthority; } }
        public short playerControllerId { get { return m_PlayerControllerId; } }
        public NetworkConnection connectionToClient { get { return m_ConnectionToClient; } }
        public NetworkConnection connectionToServer { get { return m_ConnectionToServer; } }

        // Stand-in only: a command of this object's owner on another device reaching the server: the server runs
        // the behaviour's [Command] method of that name with the values sent.
        public void ReceiveCommand(string cmdName, params object[] values)
        {
            if (!Run(cmdName, values, true)) Debug.LogError("Found no behaviour for incoming command " + cmdName + " on " + name);
        }

        // Stand-in only: a message of another device's server reaching this client (an Rpc, a SyncEvent or a SyncVar
        // update): the behaviour's method that handles it here runs with the values sent.
        public void ReceiveFromServer(string handler, params object[] values)
        {
            if (!Run(handler, values, false)) Debug.LogError("Found no handler " + handler + " on " + name);
        }

        private bool Run(string methodName, object[] values, bool command)
        {
            foreach (NetworkBehaviour behaviour in GetComponents<NetworkBehaviour>())
            {
                for (System.Type t = behaviour.GetType(); t != typeof(NetworkBehaviour); t = t.BaseType)
                {
                    System.Reflection.MethodInfo method = t.GetMethods(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == methodName && (!command || m.IsDefined(typeof(CommandAttribute), true)) && m.GetParameters().Length == values.Length
                            && m.GetParameters().Select((p, i) => p.ParameterType.IsInstanceOfType(values[i]) || values[i] is System.IConvertible && typeof(System.IConvertible).IsAssignableFrom(p.ParameterType)).All(fits => fits));
                    if (method == null) continue;
                    System.Reflection.ParameterInfo[] ps = method.GetParameters();
                    // IConvertible values are converted to the parameter type with the invariant
                    // culture, so an int 3 sent for a float parameter arrives as 3f and a string
                    // "2.5" as 2.5; an exception thrown by the method comes out wrapped in a
                    // TargetInvocationException.
                    method.Invoke(behaviour, values.Select((v, i) => v is System.IConvertible ? System.Convert.ChangeType(v, ps[i].ParameterType, System.Globalization.CultureInfo.InvariantCulture) : v).ToArray());
                    return true;
                }
            }
            return false;
        }

        internal void Reset()
        {
            m_NetId = NetworkInstanceId.Zero;
            m_IsServer = m_IsClient = m_IsLocalPlayer = m_HasAuthority = false;
            m_ConnectionToClient = m_ConnectionToServer = null;
            m_PlayerControllerId = -1;
        }

        private void OnDestroy()
        {
            NetworkIdentity registered;
            if (!m_NetId.IsEmpty() && NetworkServer.objects.TryGetValue(m_NetId, out registered) && ReferenceEquals(registered, this))
            {
                NetworkServer.objects.Remove(m_NetId);
                foreach (NetworkBehaviour behaviour in m_Behaviours)
                {
                    behaviour.OnNetworkDestroy();
                }
            }
        }
    }
}
