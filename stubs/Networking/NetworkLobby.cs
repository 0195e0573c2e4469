// Stand-in for Unity's "Network Lobby" sample as this game customised it (Prototype.NetworkLobby): LobbyManager, LobbyPlayer, LobbyHook, LobbyPlayerList, the LAN discovery.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

namespace Prototype.NetworkLobby
{
    public class LobbyManager : NetworkLobbyManager
    {
        public static LobbyManager s_Singleton;

        public float prematchCountdown = 5.0f;
        public int timeOutForInitializationMessage = 10;
        public LobbyDiscovery discovery;
        public LobbyPlayerList lobbyPlayerList;
        public event System.Action startHostEvent;

        protected LobbyHook _lobbyHooks;

        protected override void Awake()
        {
            base.Awake();
            if (singleton != this) return;
            s_Singleton = this;
            if (string.IsNullOrEmpty(lobbyScene)) lobbyScene = "LobbyScene";
            if (lobbyPlayerList == null) lobbyPlayerList = GetComponent<LobbyPlayerList>();
            if (lobbyPlayerList == null) lobbyPlayerList = gameObject.AddComponent<LobbyPlayerList>();
        }

        // The LAN list hears hosts from the start; a component added beside the manager may take the discovery's part.
        protected virtual void Start()
        {
            if (discovery == null) discovery = GetComponent<LobbyDiscovery>();
            if (discovery == null) discovery = gameObject.AddComponent<LobbyDiscovery>();
            discovery.StartReceiving();
        }

        protected LobbyHook Hooks
        {
            get
            {
                if (_lobbyHooks == null) _lobbyHooks = GetComponent<LobbyHook>();
                if (_lobbyHooks == null) _lobbyHooks = FindObjectOfType<LobbyHook>();
                return _lobbyHooks;
            }
        }

        public void StartHostRequested()
        {
            if (StartHost() != null && discovery != null) discovery.StartBroadcasting();
        }

        public void StopHostRequest()
        {
            StopHost();
        }

        public void StartClientRequested()
        {
            StartClient();
        }

        public void StopClientRequest()
        {
            StopClient();
            if (discovery != null && !discovery.running) discovery.StartReceiving();
        }

        public override void OnLobbyStartHost()
        {
            base.OnLobbyStartHost();
            if (startHostEvent != null) startHostEvent();
        }

        public override GameObject OnLobbyServerCreateLobbyPlayer(NetworkConnection conn, short playerControllerId)
        {
            // Returning null leaves NetworkLobbyManager.OnServerAddPlayer to instantiate
            // lobbyPlayerPrefab; with no prefab set, this stub builds a bare object with only
            // NetworkIdentity and LobbyPlayer.
            if (lobbyPlayerPrefab != null) return null;
            GameObject go = new GameObject("LobbyPlayer");
            go.AddComponent<NetworkIdentity>();
            go.AddComponent<LobbyPlayer>();
            return go;
        }

        public override bool OnLobbyServerSceneLoadedForPlayer(GameObject lobbyPlayer, GameObject gamePlayer)
        {
            if (Hooks != null) Hooks.OnLobbyServerSceneLoadedForPlayer(this, lobbyPlayer, gamePlayer);
            return true;
        }

        public override void OnLobbyServerPlayersReady()
        {
            if (Hooks != null) Hooks.totalReadyplayer = lobbySlots.Count(p => p != null && p.readyToBegin);
            StartCoroutine(ServerCountdownCoroutine());
        }

        private IEnumerator ServerCountdownCoroutine()
        {
            // The stub waits out the whole countdown in one step and sends the lobby players no
            // countdown updates, unlike the sample, which updates them each second before changing
            // to the play scene.
            yield return new WaitForSeconds(prematchCountdown);
            if (NetworkServer.active && networkSceneName == lobbyScene) ServerChangeScene(playScene);
        }
    }

    public class LobbyPlayer : NetworkLobbyPlayer
    {
        [SyncVar(hook = "OnMyName")]
        public string playerName = "";

        public override void OnStartLocalPlayer()
        {
            base.OnStartLocalPlayer();
            if (string.IsNullOrEmpty(playerName)) CmdNameChanged("Player" + (slot + 1));
        }

        public void OnReadyClicked()
        {
            SendReadyToBeginMessage();
        }

        public void OnMyName(string newName)
        {
            playerName = newName;
        }

        [Command]
        public void CmdNameChanged(string name)
        {
            playerName = name;
        }
    }

    public abstract class LobbyHook : MonoBehaviour
    {
        public int totalReadyplayer;

        public virtual void OnLobbyServerSceneLoadedForPlayer(NetworkManager manager, GameObject lobbyPlayer, GameObject gamePlayer)
        {
        }
    }

    public class LobbyPlayerList : MonoBehaviour
    {
        public Transform playerListContentTransform;
        public List<GameObject> players = new List<GameObject>();

        public void AddPlayer(GameObject player)
        {
            if (players.Contains(player)) return;
            players.Add(player);
            if (playerListContentTransform != null) player.transform.SetParent(playerListContentTransform, false);
        }

        public void RemovePlayer(GameObject player)
        {
            players.Remove(player);
        }
    }

    // The game's LAN discovery: one component that either broadcasts the hosted game or listens for hosts.
    public class LobbyDiscovery : NetworkDiscovery
    {
        public virtual void StartBroadcasting()
        {
            StopBroadcastOrReceiving();
            if (Initialize()) StartAsServer();
        }

        public virtual void StartReceiving()
        {
            StopBroadcastOrReceiving();
            if (Initialize()) StartAsClient();
        }

        public void StopBroadcastOrReceiving()
        {
            if (running) StopBroadcast();
        }
    }
}
