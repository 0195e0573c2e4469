// Stand-in for UNet's NetworkDiscovery (UnityEngine.Networking): LAN broadcasts delivered in-process to the listening discoveries.
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine.Networking
{
    public struct NetworkBroadcastResult
    {
        public string serverAddress;
        public byte[] broadcastData;
    }

    public class NetworkDiscovery : MonoBehaviour
    {
        // The address a broadcast seems to come from: this machine.
        public static string localAddress = "127.0.0.1";

        private static readonly List<NetworkDiscovery> s_Running = new List<NetworkDiscovery>();

        public int broadcastPort = 47777;
        public int broadcastKey = 2222;
        public int broadcastVersion = 1;
        public int broadcastSubVersion = 1;
        public int broadcastInterval = 1000;
        public bool useNetworkManager = false;
        public string broadcastData = "HELLO";
        // Stand-in only: the address another device's discovery broadcasts from (unset: this machine's, localAddress)
        public string address;

        private int m_HostId = -1;
        private bool m_Running, m_IsServer, m_IsClient;
        private float m_NextBroadcast;
        private Dictionary<string, NetworkBroadcastResult> m_BroadcastsReceived;

        public int hostId { get { return m_HostId; } set { m_HostId = value; } }
        public bool running { get { return m_Running; } set { m_Running = value; } }
        public bool isServer { get { return m_IsServer; } set { m_IsServer = value; } }
        public bool isClient { get { return m_IsClient; } set { m_IsClient = value; } }
        public Dictionary<string, NetworkBroadcastResult> broadcastsReceived { get { return m_BroadcastsReceived; } }

        public bool Initialize()
        {
            if (broadcastData.Length >= 1024)
            {
                Debug.LogError("NetworkDiscovery Initialize - data too large. max is 1024");
                return false;
            }
            if (useNetworkManager && NetworkManager.singleton != null)
            {
                broadcastData = "NetworkManager:" + NetworkManager.singleton.networkAddress + ":" + NetworkManager.singleton.networkPort;
            }
            // In this stub, hostId 0 only marks Initialize as done, and the Start methods test for
            // -1; no transport host is created at any point.
            m_HostId = 0;
            m_BroadcastsReceived = new Dictionary<string, NetworkBroadcastResult>();
            return true;
        }

        public bool StartAsServer()
        {
            if (m_HostId == -1 || m_Running)
            {
                Debug.LogWarning("NetworkDiscovery StartAsServer: not initialized or already running");
                return false;
            }
            m_IsServer = true;
            return Begin(Time.time);
        }

        public bool StartAsClient()
        {
            if (m_HostId == -1 || m_Running)
            {
                Debug.LogWarning("NetworkDiscovery StartAsClient: not initialized or already running");
                return false;
            }
            m_IsClient = true;
            return Begin(0f);
        }

        private bool Begin(float firstBroadcast)
        {
            m_Running = true;
            m_NextBroadcast = firstBroadcast;
            s_Running.Add(this);
            NetworkTicker.Ensure();
            return true;
        }

        public void StopBroadcast()
        {
            if (m_HostId == -1)
            {
                Debug.LogError("NetworkDiscovery StopBroadcast not initialized");
                return;
            }
            if (!m_Running)
            {
                Debug.LogWarning("NetworkDiscovery StopBroadcast not started");
                return;
            }
            s_Running.Remove(this);
            m_HostId = -1;
            m_Running = false;
            m_IsServer = false;
            m_IsClient = false;
        }

        public virtual void OnReceivedBroadcast(string fromAddress, string data)
        {
        }

        // Each broadcasting server, every broadcastInterval ms, reaches the listeners with the same port, key and version.
        internal static void UpdateAll()
        {
            foreach (NetworkDiscovery server in s_Running.Where(d => d.m_IsServer).ToArray())
            {
                // A server's first broadcast is due at once because Begin gets Time.time; later
                // ones come every broadcastInterval ms (1000 gives one a second), and only at the
                // UpdateAll calls, to discoveries in this process.
                if (server == null || Time.time < server.m_NextBroadcast) continue;
                server.m_NextBroadcast = Time.time + server.broadcastInterval / 1000f;
                string from = server.address ?? localAddress;
                foreach (NetworkDiscovery client in s_Running.Where(d => d.m_IsClient).ToArray())
                {
                    if (client == null || !client.m_Running || client.broadcastPort != server.broadcastPort || client.broadcastKey != server.broadcastKey
                        || client.broadcastVersion != server.broadcastVersion || client.broadcastSubVersion != server.broadcastSubVersion) continue;
                    client.m_BroadcastsReceived[from] = new NetworkBroadcastResult { serverAddress = from, broadcastData = Encoding.Unicode.GetBytes(server.broadcastData) };
                    try
                    {
                        client.OnReceivedBroadcast(from, server.broadcastData);
                    }
                    catch (System.Exception e)
                    {
                        Debug.LogException(e, client);
                    }
                }
            }
            s_Running.RemoveAll(d => d == null);
        }

        internal static void StopAll()
        {
            foreach (NetworkDiscovery d in s_Running.ToArray())
            {
                if (d != null && d.m_Running) d.StopBroadcast();
            }
            s_Running.Clear();
        }
    }
}
