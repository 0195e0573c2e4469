// Stand-in for UNet's NetworkServer and NetworkClient (UnityEngine.Networking): one process, the host's server and its local client; spawned objects by netId. A client may join another device's server instead (RemoteLobbyServer).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Networking
{
    public sealed class NetworkServer
    {
        private static uint s_NextNetId = 1;

        public static bool active { get; private set; }
        public static bool localClientActive { get; private set; }
        public static int listenPort { get; private set; }
        public static readonly List<NetworkConnection> connections = new List<NetworkConnection>();
        public static readonly Dictionary<NetworkInstanceId, NetworkIdentity> objects = new Dictionary<NetworkInstanceId, NetworkIdentity>();

        internal static NetworkConnection localConnection;

        // Stand-in only: the Rpcs and SyncEvents sent to other devices' clients ("netId Name"), each once at
        // its latest place, for the host's show.
        public static readonly List<string> sentToClients = new List<string>();

        internal static void LogSent(NetworkInstanceId netId, string name)
        {
            if (!connections.Any(c => c != localConnection && c.isConnected)) return;
            sentToClients.Remove(netId + " " + name);
            sentToClients.Add(netId + " " + name);
        }

        /// <summary>
        /// Opens no socket and keeps the port only for NetworkClient.Connect to compare against, so
        /// this always returns true; UNet's Listen binds a transport socket on that port and can
        /// fail.
        /// </summary>
        public static bool Listen(int serverPort)
        {
            if (active) return true;
            active = true;
            listenPort = serverPort;
            NetworkTicker.Ensure();
            return true;
        }

        // The host's local client joins the server through a connection that needs no transport.
        internal static NetworkConnection AddLocalClient()
        {
            localConnection = new NetworkConnection(0, "localClient") { isConnected = true };
            connections.Add(localConnection);
            localClientActive = true;
            foreach (NetworkIdentity identity in objects.Values.ToArray()) ShowToClient(identity, localConnection);
            return localConnection;
        }

        internal static void RemoveLocalClient()
        {
            connections.Remove(localConnection);
            localConnection = null;
            localClientActive = false;
        }

        public static void Shutdown()
        {
            foreach (NetworkIdentity identity in objects.Values.ToArray())
            {
                if (identity == null) continue;
                if (identity.m_IsSceneObject) identity.Reset();
                else Object.Destroy(identity.gameObject);
            }
            objects.Clear();
            connections.Clear();
            sentToClients.Clear();
            localConnection = null;
            active = false;
            localClientActive = false;
        }

        public static void Spawn(GameObject obj)
        {
            if (!active)
            {
                Debug.LogError("SpawnObject for " + obj + ", NetworkServer is not active. Cannot spawn objects without an active server.");
                return;
            }
            NetworkIdentity identity = obj == null ? null : obj.GetComponent<NetworkIdentity>();
            if (identity == null)
            {
                Debug.LogError("SpawnObject " + obj + " has no NetworkIdentity. Please add a NetworkIdentity to " + obj);
                return;
            }
            if (IsSpawned(identity)) return;
            identity.m_NetId = new NetworkInstanceId(s_NextNetId++);
            identity.m_IsServer = true;
            identity.m_IsClient = false;
            identity.m_HasAuthority = identity.m_IsLocalPlayer || !identity.localPlayerAuthority;
            identity.m_Behaviours = obj.GetComponents<NetworkBehaviour>();
            objects[identity.m_NetId] = identity;
            foreach (NetworkBehaviour behaviour in identity.m_Behaviours) Call(behaviour, b => b.OnStartServer());
            foreach (NetworkBehaviour behaviour in identity.m_Behaviours)
            {
                // The initial state is serialized into a writer that is then dropped; UNet sends
                // this state to clients inside the spawn message.
                Call(behaviour, b => b.OnSerialize(new NetworkWriter(), true));
                behaviour.SnapshotSyncVars();
            }
            // Only the in-process local client sees the new object; no spawn message goes to any
            // other connection, unlike UNet, which sends one to each observer.
            if (localClientActive) ShowToClient(identity, localConnection);
        }

        // A copy made by Instantiate of a spawned object carries its netId but is not the registered object.
        private static bool IsSpawned(NetworkIdentity identity)
        {
            NetworkIdentity registered;
            return !identity.m_NetId.IsEmpty() && objects.TryGetValue(identity.m_NetId, out registered) && ReferenceEquals(registered, identity);
        }

        internal static void ShowToClient(NetworkIdentity identity, NetworkConnection connectionToServer)
        {
            if (identity == null || identity.m_IsClient || identity.serverOnly) return;
            identity.m_IsClient = true;
            identity.m_ConnectionToServer = connectionToServer;
            foreach (NetworkBehaviour behaviour in identity.m_Behaviours) Call(behaviour, b => b.OnStartClient());
            if (identity.m_IsLocalPlayer) foreach (NetworkBehaviour behaviour in identity.m_Behaviours) Call(behaviour, b => b.OnStartLocalPlayer());
            if (identity.m_HasAuthority) foreach (NetworkBehaviour behaviour in identity.m_Behaviours) Call(behaviour, b => b.OnStartAuthority());
        }

        private static void Call(NetworkBehaviour behaviour, Action<NetworkBehaviour> callback)
        {
            try
            {
                callback(behaviour);
            }
            catch (Exception e)
            {
                Debug.LogException(e, behaviour);
            }
        }

        public static bool AddPlayerForConnection(NetworkConnection conn, GameObject player, short playerControllerId)
        {
            NetworkIdentity identity = player == null ? null : player.GetComponent<NetworkIdentity>();
            if (conn == null || identity == null)
            {
                Debug.LogError("AddPlayer: playerGameObject has no NetworkIdentity. Please add a NetworkIdentity to " + player);
                return false;
            }
            if (!IsSpawned(identity)) identity.Reset();
            identity.m_PlayerControllerId = playerControllerId;
            identity.m_ConnectionToClient = conn;
            identity.m_IsLocalPlayer = conn == localConnection;
            conn.players[playerControllerId] = identity;
            if (!IsSpawned(identity)) Spawn(player);
            else if (identity.m_IsLocalPlayer)
            {
                identity.m_HasAuthority = true;
                foreach (NetworkBehaviour behaviour in identity.m_Behaviours) Call(behaviour, b => b.OnStartLocalPlayer());
            }
            return true;
        }

        public static bool ReplacePlayerForConnection(NetworkConnection conn, GameObject player, short playerControllerId)
        {
            NetworkIdentity old;
            if (conn != null && conn.players.TryGetValue(playerControllerId, out old) && old != null)
            {
                old.m_IsLocalPlayer = false;
                old.m_ConnectionToClient = null;
            }
            return AddPlayerForConnection(conn, player, playerControllerId);
        }

        public static void Destroy(GameObject obj)
        {
            NetworkIdentity identity = obj == null ? null : obj.GetComponent<NetworkIdentity>();
            if (identity != null) UnSpawn(obj);
            if (obj != null) Object.Destroy(obj);
        }

        public static void UnSpawn(GameObject obj)
        {
            NetworkIdentity identity = obj == null ? null : obj.GetComponent<NetworkIdentity>();
            if (identity == null || identity.m_NetId.IsEmpty()) return;
            objects.Remove(identity.m_NetId);
            // No destroy message goes to any connection here; UNet tells the object's observers to
            // destroy it.
            foreach (NetworkBehaviour behaviour in identity.m_Behaviours) Call(behaviour, b => b.OnNetworkDestroy());
            identity.Reset();
        }

        // Objects placed in the loaded scene get their netIds when the server starts or changes scene.
        public static bool SpawnObjects()
        {
            if (!active) return false;
            foreach (NetworkIdentity identity in Object.FindObjectsOfType<NetworkIdentity>())
            {
                if (!identity.m_NetId.IsEmpty()) continue;
                identity.m_IsSceneObject = true;
                Spawn(identity.gameObject);
            }
            return true;
        }

        // The server's per-frame work: fire SyncVar hooks for changed values, then send (serialize) dirty state.
        internal static void Update()
        {
            if (!active) return;
            foreach (KeyValuePair<NetworkInstanceId, NetworkIdentity> pair in objects.ToArray())
            {
                if (pair.Value == null)
                {
                    objects.Remove(pair.Key);
                    continue;
                }
                foreach (NetworkBehaviour behaviour in pair.Value.m_Behaviours)
                {
                    if (behaviour == null) continue;
                    behaviour.PollSyncVars();
                    if (behaviour.syncVarDirtyBitsInternal == 0) continue;
                    // The dirty state is serialized into a writer that is then dropped, so no
                    // connection receives it; UNet sends these bytes to the object's observers.
                    Call(behaviour, b => b.OnSerialize(new NetworkWriter(), false));
                    behaviour.ClearAllDirtyBits();
                }
            }
        }
    }

    public class NetworkClient
    {
        private static readonly List<NetworkClient> s_Clients = new List<NetworkClient>();

        public static bool active { get { return s_Clients.Count > 0; } }
        public static List<NetworkClient> allClients { get { return s_Clients; } }

        public string serverIp = "";
        public int serverPort;
        public NetworkConnection connection;
        internal Action<NetworkConnection> onConnect, onDisconnect;
        private bool m_Failing;

        public bool isConnected { get { return connection != null && connection.isConnected; } }

        // Stand-in only: the Commands this client sent to another device's server ("netId Name"), each once at its
        // latest place, for the host's show.
        public static readonly List<string> sentToServer = new List<string>();

        internal static void LogSent(NetworkInstanceId netId, string name)
        {
            sentToServer.Remove(netId + " " + name);
            sentToServer.Add(netId + " " + name);
        }

        public NetworkClient()
        {
            s_Clients.Add(this);
        }

        // A server in this process or another device's (RemoteLobbyServer) answers; any other address fails on the next frame.
        public void Connect(string serverIp, int serverPort)
        {
            this.serverIp = serverIp;
            this.serverPort = serverPort;
            RemoteLobbyServer remote = RemoteLobbyServer.At(serverIp, serverPort);
            if (remote != null)
            {
                connection = remote.Accept();
                if (onConnect != null) onConnect(connection);
                return;
            }
            if (NetworkServer.active && !NetworkServer.localClientActive && serverPort == NetworkServer.listenPort && IsLocalAddress(serverIp))
            {
                ConnectLocalServer();
                return;
            }
            // Unlike UNet, no transport connection is attempted: this connection stays
            // unconnected, and NetworkClient.Update reports the failure.
            connection = new NetworkConnection(1, serverIp);
            m_Failing = true;
            NetworkTicker.Ensure();
        }

        internal void ConnectLocalServer()
        {
            serverIp = "localServer";
            connection = NetworkServer.AddLocalClient();
            if (onConnect != null) onConnect(connection);
        }

        private static bool IsLocalAddress(string address)
        {
            return address == "localhost" || address == "127.0.0.1" || address == "::1" || address == "::ffff:127.0.0.1";
        }

        public void Disconnect()
        {
            m_Failing = false;
            if (connection == null) return;
            if (NetworkServer.localConnection == connection) NetworkServer.RemoveLocalClient();
            if (connection.server != null) connection.server.Disconnect();
            connection.Disconnect();
        }

        public void Shutdown()
        {
            Disconnect();
            s_Clients.Remove(this);
        }

        internal static void Update()
        {
            foreach (NetworkClient client in s_Clients.ToArray())
            {
                if (!client.m_Failing) continue;
                client.m_Failing = false;
                Debug.LogWarning("Client could not connect to " + client.serverIp + ":" + client.serverPort);
                if (client.onDisconnect != null) client.onDisconnect(client.connection);
            }
        }

        internal static void ShutdownAll()
        {
            foreach (NetworkClient client in s_Clients.ToArray()) client.Shutdown();
            sentToServer.Clear();
        }
    }

    // Gives the network its per-frame tick the Unity way: a hidden DontDestroyOnLoad behaviour.
    internal class NetworkTicker : MonoBehaviour
    {
        private static NetworkTicker s_Instance;

        internal static void Ensure()
        {
            if (s_Instance != null) return;
            GameObject go = new GameObject("UNetTicker");
            go.hideFlags = HideFlags.HideAndDontSave;
            DontDestroyOnLoad(go);
            s_Instance = go.AddComponent<NetworkTicker>();
        }

        private void Update()
        {
            NetworkClient.Update();
            NetworkDiscovery.UpdateAll();
        }

        private void LateUpdate()
        {
            NetworkServer.Update();
        }

        // The world was torn down (EngineLoop.Reset): the network goes with it.
        private void OnDestroy()
        {
            if (!ReferenceEquals(s_Instance, this)) return;
            s_Instance = null;
            NetworkClient.ShutdownAll();
            NetworkServer.Shutdown();
            NetworkDiscovery.StopAll();
            RemoteLobbyServer.StopAll();
        }
    }
}
