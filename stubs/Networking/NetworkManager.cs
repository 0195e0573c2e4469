// Stand-in for UNet's NetworkManager, NetworkLobbyManager and NetworkLobbyPlayer (UnityEngine.Networking): host/client start and stop, scene changes, lobby slots and game-player spawning.
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine.Networking
{
    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager singleton;
        public static string networkSceneName = "";

        public string networkAddress = "localhost";
        public int networkPort = 7777;
        public bool dontDestroyOnLoad = true;
        public bool autoCreatePlayer = true;
        public GameObject playerPrefab;
        public string onlineScene = "";
        public string offlineScene = "";
        public NetworkClient client;
        public bool isNetworkActive;

        private bool m_ServerSceneLoading, m_ClientSceneLoading;

        public int numPlayers { get { return NetworkServer.connections.Sum(c => c.players.Count); } }

        protected virtual void Awake()
        {
            if (singleton != null && singleton != this && dontDestroyOnLoad)
            {
                Destroy(gameObject);
                return;
            }
            singleton = this;
            if (dontDestroyOnLoad) DontDestroyOnLoad(gameObject);
            SceneManager.sceneLoaded += OnSceneLoadedForNetwork;
        }

        protected virtual void OnDestroy()
        {
            SceneManager.sceneLoaded -= OnSceneLoadedForNetwork;
        }

        public bool StartServer()
        {
            if (!NetworkServer.Listen(networkPort))
            {
                Debug.LogError("StartServer listen failed.");
                return false;
            }
            isNetworkActive = true;
            OnStartServer();
            string active = SceneManager.GetActiveScene().name;
            if (!string.IsNullOrEmpty(onlineScene) && onlineScene != active && onlineScene != offlineScene)
            {
                ServerChangeScene(onlineScene);
            }
            else
            {
                networkSceneName = active;
                NetworkServer.SpawnObjects();
            }
            return true;
        }

        public virtual NetworkClient StartHost()
        {
            if (!StartServer()) return null;
            OnStartHost();
            client = NewClient();
            OnStartClient(client);
            client.ConnectLocalServer();
            return client;
        }

        public NetworkClient StartClient()
        {
            client = NewClient();
            isNetworkActive = true;
            OnStartClient(client);
            client.Connect(networkAddress, networkPort);
            return client;
        }

        private NetworkClient NewClient()
        {
            NetworkClient c = new NetworkClient();
            c.onConnect = conn =>
            {
                if (conn == NetworkServer.localConnection) OnServerConnect(conn);
                if (conn.isConnected) OnClientConnect(conn);
                else OnClientDisconnect(conn);
            };
            c.onDisconnect = OnClientDisconnect;
            return c;
        }

        public void StopHost()
        {
            OnStopHost();
            StopServer();
            StopClient();
        }

        public void StopServer()
        {
            if (!NetworkServer.active) return;
            OnStopServer();
            NetworkServer.Shutdown();
            isNetworkActive = client != null;
            networkSceneName = "";
            m_ServerSceneLoading = false;
            if (client == null) LoadOfflineScene();
        }

        public void StopClient()
        {
            OnStopClient();
            if (client != null)
            {
                client.Shutdown();
                client = null;
            }
            isNetworkActive = NetworkServer.active;
            if (!NetworkServer.active) LoadOfflineScene();
        }

        private void LoadOfflineScene()
        {
            if (!string.IsNullOrEmpty(offlineScene) && SceneManager.GetActiveScene().name != offlineScene) SceneManager.LoadScene(offlineScene);
        }

        public bool IsClientConnected()
        {
            return client != null && client.isConnected;
        }

        public virtual void ServerChangeScene(string newSceneName)
        {
            if (string.IsNullOrEmpty(newSceneName))
            {
                Debug.LogError("ServerChangeScene empty scene name");
                return;
            }
            networkSceneName = newSceneName;
            m_ServerSceneLoading = true;
            foreach (NetworkConnection conn in NetworkServer.connections) conn.isReady = false;
            // Unlike UNet, which loads the scene asynchronously and sends the scene change to
            // every client, this stub calls LoadScene and sends nothing; OnSceneLoadedForNetwork
            // completes the change when the scene has loaded.
            SceneManager.LoadScene(newSceneName);
        }

        // Another device's server changed scene: this client loads it too, then reports ready.
        internal void ClientChangeScene(string newSceneName)
        {
            networkSceneName = newSceneName;
            client.connection.isReady = false;
            m_ClientSceneLoading = true;
            SceneManager.LoadScene(newSceneName);
        }

        private void OnSceneLoadedForNetwork(Scene scene, LoadSceneMode mode)
        {
            if (m_ClientSceneLoading && scene.name == networkSceneName)
            {
                m_ClientSceneLoading = false;
                OnClientSceneChanged(client.connection);
            }
            if (!m_ServerSceneLoading || scene.name != networkSceneName) return;
            m_ServerSceneLoading = false;
            NetworkServer.SpawnObjects();
            // the other devices' clients load the scene too and report ready
            foreach (NetworkConnection conn in NetworkServer.connections.Where(c => c != NetworkServer.localConnection)) conn.isReady = true;
            OnServerSceneChanged(networkSceneName);
            if (IsClientConnected()) OnClientSceneChanged(client.connection);
        }

        // The local client reports ready and asks for its player (the messages of a real client, handled at once).
        protected void ClientReady(NetworkConnection conn)
        {
            if (conn.isReady) return;
            conn.isReady = true;
            if (conn.server != null) conn.server.Ready();
            else OnServerReady(conn);
        }

        protected void AddPlayer(NetworkConnection conn, short playerControllerId)
        {
            if (conn.server != null) conn.server.AddPlayer();
            else OnServerAddPlayer(conn, playerControllerId);
        }

        // Stand-in only: another device's client connects to this server, reports ready and asks for its player,
        // as its messages would; null when the server turns it away.
        public NetworkConnection AcceptRemoteClient(string address)
        {
            // The new connection id is one more than the highest in use: ids 0 and 1 give 2, and
            // no connections give 1.
            NetworkConnection conn = new NetworkConnection(NetworkServer.connections.Select(c => c.connectionId).DefaultIfEmpty(0).Max() + 1, address) { isConnected = true };
            NetworkServer.connections.Add(conn);
            OnServerConnect(conn);
            if (!conn.isConnected)
            {
                NetworkServer.connections.Remove(conn);
                return null;
            }
            ClientReady(conn);
            AddPlayer(conn, 0);
            return conn;
        }

        public virtual void OnServerConnect(NetworkConnection conn) { }

        public virtual void OnServerDisconnect(NetworkConnection conn)
        {
            foreach (NetworkIdentity player in conn.players.Values.ToArray())
            {
                if (player != null) NetworkServer.Destroy(player.gameObject);
            }
            conn.players.Clear();
        }

        /// <summary>
        /// Empty in this stub: ClientReady has already set conn.isReady, and nothing is spawned for
        /// the connection, whereas UNet's version marks the client ready and spawns the objects it
        /// observes.
        /// </summary>
        public virtual void OnServerReady(NetworkConnection conn) { }

        public virtual void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
        {
            if (playerPrefab == null)
            {
                Debug.LogError("The PlayerPrefab is empty on the NetworkManager. Please setup a PlayerPrefab object.");
                return;
            }
            // The stub ignores start positions, so the player appears where the prefab places it,
            // and skips UNet's checks for a NetworkIdentity on the prefab and for a controller id
            // already in use.
            NetworkServer.AddPlayerForConnection(conn, Instantiate(playerPrefab), playerControllerId);
        }

        public virtual void OnServerSceneChanged(string sceneName) { }

        public virtual void OnClientConnect(NetworkConnection conn)
        {
            if (m_ServerSceneLoading) return;
            ClientReady(conn);
            if (autoCreatePlayer && conn.players.Count == 0) AddPlayer(conn, 0);
        }

        public virtual void OnClientDisconnect(NetworkConnection conn)
        {
            StopClient();
        }

        public virtual void OnClientSceneChanged(NetworkConnection conn)
        {
            ClientReady(conn);
            if (autoCreatePlayer && conn.players.Count == 0) AddPlayer(conn, 0);
        }

        public virtual void OnStartHost() { }
        public virtual void OnStartServer() { }
        public virtual void OnStartClient(NetworkClient client) { }
        public virtual void OnStopServer() { }
        public virtual void OnStopClient() { }
        public virtual void OnStopHost() { }
    }

    public class NetworkLobbyManager : NetworkManager
    {
        public int maxPlayers = 4;
        public int maxPlayersPerConnection = 1;
        public int minPlayers;
        public NetworkLobbyPlayer lobbyPlayerPrefab;
        public GameObject gamePlayerPrefab;
        public string lobbyScene = "";
        public string playScene = "";
        public NetworkLobbyPlayer[] lobbySlots = new NetworkLobbyPlayer[0];

        public override void OnStartServer()
        {
            if (string.IsNullOrEmpty(lobbyScene)) Debug.LogError("NetworkLobbyManager no LobbyScene");
            if (string.IsNullOrEmpty(onlineScene)) onlineScene = lobbyScene;
            lobbySlots = new NetworkLobbyPlayer[maxPlayers];
            OnLobbyStartServer();
        }

        public override void OnStartHost() { OnLobbyStartHost(); }
        public override void OnStopHost() { OnLobbyStopHost(); }
        public override void OnStartClient(NetworkClient lobbyClient)
        {
            // a client of another device's server lists that lobby's players in its own slots
            if (!NetworkServer.active) lobbySlots = new NetworkLobbyPlayer[maxPlayers];
            OnLobbyStartClient(lobbyClient);
        }
        public override void OnStopClient() { OnLobbyStopClient(); }

        public override void OnServerConnect(NetworkConnection conn)
        {
            if (numPlayers >= maxPlayers || networkSceneName != lobbyScene)
            {
                conn.Disconnect();
                return;
            }
            OnLobbyServerConnect(conn);
        }

        public override void OnServerDisconnect(NetworkConnection conn)
        {
            base.OnServerDisconnect(conn);
            OnLobbyServerDisconnect(conn);
        }

        public override void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
        {
            if (networkSceneName != lobbyScene || conn.players.Count >= maxPlayersPerConnection) return;
            int slot = System.Array.FindIndex(lobbySlots, p => p == null);
            if (slot < 0) return;
            GameObject obj = OnLobbyServerCreateLobbyPlayer(conn, playerControllerId);
            if (obj == null)
            {
                if (lobbyPlayerPrefab == null)
                {
                    Debug.LogError("NetworkLobbyManager no LobbyPlayer prefab is registered. Please add a LobbyPlayer prefab.");
                    return;
                }
                obj = Instantiate(lobbyPlayerPrefab.gameObject);
            }
            NetworkLobbyPlayer lobbyPlayer = obj.GetComponent<NetworkLobbyPlayer>();
            lobbyPlayer.slot = (byte)slot;
            lobbyPlayer.readyToBegin = false;
            lobbySlots[slot] = lobbyPlayer;
            DontDestroyOnLoad(obj);
            NetworkServer.AddPlayerForConnection(conn, obj, playerControllerId);
        }

        // Stand-in only: another device's lobby player reports ready (its ready-to-begin message reaching the server).
        public void ReceiveReadyToBegin(NetworkConnection conn, bool ready)
        {
            NetworkLobbyPlayer lobbyPlayer = lobbySlots.FirstOrDefault(p => p != null && p.connectionToClient == conn);
            if (lobbyPlayer == null) return;
            lobbyPlayer.readyToBegin = ready;
            lobbyPlayer.OnClientReady(ready);
            if (ready) CheckReadyToBegin();
        }

        public void CheckReadyToBegin()
        {
            if (networkSceneName != lobbyScene) return;
            NetworkLobbyPlayer[] present = lobbySlots.Where(p => p != null).ToArray();
            if (present.Length > 0 && present.Length >= minPlayers && present.All(p => p.readyToBegin)) OnLobbyServerPlayersReady();
        }

        public override void ServerChangeScene(string sceneName)
        {
            if (sceneName == lobbyScene)
            {
                foreach (NetworkLobbyPlayer lobbyPlayer in lobbySlots.Where(p => p != null))
                {
                    lobbyPlayer.readyToBegin = false;
                    NetworkServer.ReplacePlayerForConnection(lobbyPlayer.connectionToClient, lobbyPlayer.gameObject, lobbyPlayer.playerControllerId);
                }
            }
            base.ServerChangeScene(sceneName);
        }

        public override void OnServerSceneChanged(string sceneName)
        {
            if (sceneName == playScene)
            {
                // the local client's player comes when that client reports ready (OnServerReady)
                foreach (NetworkLobbyPlayer lobbyPlayer in lobbySlots.Where(p => p != null && p.connectionToClient != NetworkServer.localConnection).ToArray()) SceneLoadedForPlayer(lobbyPlayer);
            }
            OnLobbyServerSceneChanged(sceneName);
        }

        public override void OnServerReady(NetworkConnection conn)
        {
            NetworkLobbyPlayer lobbyPlayer = lobbySlots.FirstOrDefault(p => p != null && p.connectionToClient == conn);
            if (networkSceneName == playScene && lobbyPlayer != null) SceneLoadedForPlayer(lobbyPlayer);
        }

        // In the play scene each lobby player gets its game player, which becomes the connection's player.
        private void SceneLoadedForPlayer(NetworkLobbyPlayer lobbyPlayer)
        {
            NetworkConnection conn = lobbyPlayer.connectionToClient;
            short controllerId = lobbyPlayer.playerControllerId;
            GameObject gamePlayer = OnLobbyServerCreateGamePlayer(conn, controllerId);
            if (gamePlayer == null)
            {
                // Falling back to playerPrefab when gamePlayerPrefab is unset belongs to this
                // stub, and the game player takes no start position here, unlike UNet, which
                // places it at one when the manager has any.
                GameObject prefab = gamePlayerPrefab != null ? gamePlayerPrefab : playerPrefab;
                if (prefab == null)
                {
                    Debug.LogError("NetworkLobbyManager no game player prefab");
                    return;
                }
                gamePlayer = Instantiate(prefab);
            }
            if (!OnLobbyServerSceneLoadedForPlayer(lobbyPlayer.gameObject, gamePlayer)) return;
            NetworkServer.ReplacePlayerForConnection(conn, gamePlayer, controllerId);
        }

        public override void OnClientConnect(NetworkConnection conn)
        {
            OnLobbyClientConnect(conn);
            base.OnClientConnect(conn);
        }

        public override void OnClientDisconnect(NetworkConnection conn)
        {
            OnLobbyClientDisconnect(conn);
            base.OnClientDisconnect(conn);
        }

        public override void OnClientSceneChanged(NetworkConnection conn)
        {
            if (networkSceneName == lobbyScene)
            {
                base.OnClientSceneChanged(conn);
                OnLobbyClientEnter();
            }
            else
            {
                OnLobbyClientExit();
                foreach (NetworkLobbyPlayer lobbyPlayer in lobbySlots.Where(p => p != null)) lobbyPlayer.OnClientExitLobby();
                ClientReady(conn);
            }
            OnLobbyClientSceneChanged(conn);
        }

        public virtual void OnLobbyStartHost() { }
        public virtual void OnLobbyStopHost() { }
        public virtual void OnLobbyStartServer() { }
        public virtual void OnLobbyServerConnect(NetworkConnection conn) { }
        public virtual void OnLobbyServerDisconnect(NetworkConnection conn) { }
        public virtual void OnLobbyServerSceneChanged(string sceneName) { }
        public virtual GameObject OnLobbyServerCreateLobbyPlayer(NetworkConnection conn, short playerControllerId) { return null; }
        public virtual GameObject OnLobbyServerCreateGamePlayer(NetworkConnection conn, short playerControllerId) { return null; }
        public virtual bool OnLobbyServerSceneLoadedForPlayer(GameObject lobbyPlayer, GameObject gamePlayer) { return true; }
        public virtual void OnLobbyServerPlayersReady() { ServerChangeScene(playScene); }
        public virtual void OnLobbyClientEnter() { }
        public virtual void OnLobbyClientExit() { }
        public virtual void OnLobbyClientConnect(NetworkConnection conn) { }
        public virtual void OnLobbyClientDisconnect(NetworkConnection conn) { }
        public virtual void OnLobbyStartClient(NetworkClient lobbyClient) { }
        public virtual void OnLobbyStopClient() { }
        public virtual void OnLobbyClientSceneChanged(NetworkConnection conn) { }
    }

    public class NetworkLobbyPlayer : NetworkBehaviour
    {
        public byte slot;
        public bool readyToBegin;

        public override void OnStartClient()
        {
            NetworkLobbyManager lobby = NetworkManager.singleton as NetworkLobbyManager;
            if (!isServer && lobby != null && slot < lobby.lobbySlots.Length) lobby.lobbySlots[slot] = this;
            OnClientEnterLobby();
        }

        public void SendReadyToBeginMessage() { SetReady(true); }

        private void SetReady(bool ready)
        {
            if (!isLocalPlayer) return;
            readyToBegin = ready;
            OnClientReady(ready);
            NetworkLobbyManager lobby = NetworkManager.singleton as NetworkLobbyManager;
            // The stub sets readiness on this side and calls CheckReadyToBegin directly, on the
            // lobby manager when this process runs the server, else through the connection's
            // server object, while UNet sends a ready-to-begin message that the server handles.
            if (ready && lobby != null && NetworkServer.active) lobby.CheckReadyToBegin();
            else if (ready && connectionToServer.server != null) connectionToServer.server.CheckReadyToBegin();
        }

        public void RemovePlayer()
        {
            NetworkLobbyManager lobby = NetworkManager.singleton as NetworkLobbyManager;
            if (lobby != null && slot < lobby.lobbySlots.Length && lobby.lobbySlots[slot] == this) lobby.lobbySlots[slot] = null;
            if (NetworkServer.active) NetworkServer.Destroy(gameObject);
        }

        public virtual void OnClientEnterLobby() { }
        public virtual void OnClientExitLobby() { }
        public virtual void OnClientReady(bool readyState) { }
    }
}
