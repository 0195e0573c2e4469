// Stand-in only (no UNet class): another device's LAN host as this process's client meets it, the server of its
// NetworkLobbyManager at an address of its own. Its lobby slots hold its own player and this client's; once every
// player is ready it changes to its play scene, and it spawns its objects on this client: the lobby players, then
// the scene's networked objects and a game player for each lobby player (this client's own as its local player).
// What this client sends it is kept in NetworkClient.sentToServer.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Networking
{
    public class RemoteLobbyServer
    {
        private static readonly List<RemoteLobbyServer> s_Listening = new List<RemoteLobbyServer>();

        public readonly string address;
        // its lobby hook: each lobby player with its game player, once spawned on this client
        public System.Action<NetworkLobbyPlayer, GameObject> sceneLoadedForPlayer;

        private readonly int m_Port;
        private readonly NetworkLobbyPlayer[] m_LobbySlots;
        private readonly string m_PlayerName, m_LobbyScene, m_PlayScene;
        private string m_Scene;
        private GameObject m_GamePlayerPrefab;
        private NetworkConnection m_Client;
        private uint m_NextNetId = 1;
        private readonly List<NetworkIdentity> m_Spawned = new List<NetworkIdentity>();

        // It listens on the lobby's port at the next free address after this machine's.
        public RemoteLobbyServer(string playerName, int maxPlayers, string playScene)
        {
            NetworkLobbyManager lobby = (NetworkLobbyManager)NetworkManager.singleton;
            string local = NetworkDiscovery.localAddress;
            address = local.Substring(0, local.LastIndexOf('.') + 1) + (int.Parse(local.Substring(local.LastIndexOf('.') + 1)) + 1 + s_Listening.Count);
            m_Port = lobby.networkPort;
            m_LobbySlots = new NetworkLobbyPlayer[maxPlayers];
            m_PlayerName = playerName;
            m_LobbyScene = m_Scene = lobby.lobbyScene;
            m_PlayScene = playScene;
            s_Listening.Add(this);
            NetworkTicker.Ensure();
        }

        public static RemoteLobbyServer At(string address, int port)
        {
            return s_Listening.FirstOrDefault(s => s.address == address && s.m_Port == port);
        }

        internal static void StopAll()
        {
            s_Listening.Clear();
        }

        // A client connects: taken while the lobby is open and has a free slot beside the device's own player.
        internal NetworkConnection Accept()
        {
            bool open = m_Client == null && m_Scene == m_LobbyScene && m_LobbySlots.Length > 1;
            NetworkConnection conn = new NetworkConnection(1, address) { isConnected = open, server = open ? this : null };
            if (open)
            {
                m_Client = conn;
                NetworkManager.networkSceneName = m_Scene;
                ((Prototype.NetworkLobby.LobbyPlayer)NewLobbyPlayer(0)).playerName = m_PlayerName;
            }
            return conn;
        }

        // The client is ready: what it has not yet is spawned on it; in the play scene, the scene's objects and the game players.
        internal void Ready()
        {
            if (m_Scene == m_PlayScene)
            {
                foreach (NetworkIdentity sceneObject in Object.FindObjectsOfType<NetworkIdentity>().Where(i => i.netId.IsEmpty()))
                {
                    sceneObject.m_IsSceneObject = true;
                    Spawn(sceneObject.gameObject, false);
                }
                foreach (NetworkLobbyPlayer lobbyPlayer in m_LobbySlots.Where(p => p != null))
                {
                    bool own = lobbyPlayer.isLocalPlayer;
                    lobbyPlayer.GetComponent<NetworkIdentity>().m_IsLocalPlayer = false;
                    GameObject gamePlayer = Object.Instantiate(m_GamePlayerPrefab);
                    Spawn(gamePlayer, own);
                    if (sceneLoadedForPlayer != null) sceneLoadedForPlayer(lobbyPlayer, gamePlayer);
                }
                return;
            }
            foreach (NetworkLobbyPlayer lobbyPlayer in m_LobbySlots.Where(p => p != null && p.netId.IsEmpty())) Spawn(lobbyPlayer.gameObject, false);
        }

        // The client asks for its player: a lobby player in the first free slot, its local player.
        internal void AddPlayer()
        {
            int slot = System.Array.FindIndex(m_LobbySlots, p => p == null);
            if (slot >= 0 && m_Scene == m_LobbyScene) Spawn(NewLobbyPlayer(slot).gameObject, true);
        }

        // The device's Play: its own player is ready, and the match starts once every player is.
        public void Play(GameObject gamePlayerPrefab)
        {
            m_GamePlayerPrefab = gamePlayerPrefab;
            if (m_Client == null) return;
            m_LobbySlots[0].readyToBegin = true;
            m_LobbySlots[0].OnClientReady(true);
            CheckReadyToBegin();
        }

        internal void CheckReadyToBegin()
        {
            if (m_Scene != m_LobbyScene || m_LobbySlots.Any(p => p != null && !p.readyToBegin)) return;
            m_Scene = m_PlayScene;
            NetworkManager.singleton.ClientChangeScene(m_PlayScene);
        }

        // The client leaves: its copies of this server's objects go, and the lobby is open again.
        internal void Disconnect()
        {
            foreach (NetworkIdentity identity in m_Spawned.Where(i => i != null && !i.m_IsSceneObject)) Object.Destroy(identity.gameObject);
            m_Spawned.Clear();
            System.Array.Clear(m_LobbySlots, 0, m_LobbySlots.Length);
            m_Client = null;
            m_Scene = m_LobbyScene;
        }

        private NetworkLobbyPlayer NewLobbyPlayer(int slot)
        {
            NetworkLobbyPlayer lobbyPlayer = Object.Instantiate(((NetworkLobbyManager)NetworkManager.singleton).lobbyPlayerPrefab.gameObject).GetComponent<NetworkLobbyPlayer>();
            lobbyPlayer.slot = (byte)slot;
            Object.DontDestroyOnLoad(lobbyPlayer.gameObject);
            m_LobbySlots[slot] = lobbyPlayer;
            return lobbyPlayer;
        }

        // An object of this server shows on the client; the client's own player becomes its connection's player.
        private void Spawn(GameObject obj, bool own)
        {
            NetworkIdentity identity = obj.GetComponent<NetworkIdentity>();
            identity.m_NetId = new NetworkInstanceId(m_NextNetId++);
            identity.m_IsLocalPlayer = identity.m_HasAuthority = own;
            identity.m_Behaviours = obj.GetComponents<NetworkBehaviour>();
            if (own)
            {
                identity.m_PlayerControllerId = 0;
                m_Client.players[0] = identity;
            }
            m_Spawned.Add(identity);
            NetworkServer.ShowToClient(identity, m_Client);
        }
    }
}
