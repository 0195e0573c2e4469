// The Lan match: the objects it adds to the main menu, and the scenes it loads, built in code.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Prototype.NetworkLobby;
using com.ixnenor.mazemilitia;

public static class Lan
{
    public const string LobbyPlayerPath = "Lan/LobbyPlayer";
    public const string HostPath = "Lan/Host";
    // The game modes the LAN mode panel offers, as its buttons are named.
    static readonly string[] Modes = { "SurvivalMatch", "DeathMatch", "HardcoreMode" };

    public static void Register()
    {
        SceneManager.AddScene("LobbyScene", () => Scenes.Build(Lobby));
        // Scene names as the game makes them: the map in title case + "Maze" + "Lan" (GameStartData.MazeName).
        foreach (MazeType maze in Enum.GetValues(typeof(MazeType)))
        {
            string name = char.ToUpper(maze.ToString()[0]) + maze.ToString().Substring(1) + "MazeLan";
            SceneManager.AddScene(name, () => Scenes.Build(() => Level(name.Substring(0, name.Length - 3))));
        }
        Resources.AddPrefab(LobbyPlayerPath, LobbyPlayer);
        Resources.AddPrefab(HostPath, Host);
    }

    // The LAN panels of the main menu, with the lists the generic fill leaves empty.
    public static void MainmenuObjects()
    {
        if (!Has<com.ixnenor.mazemilitia.GameManager>())
        {
            Scenes.Add<com.ixnenor.mazemilitia.GameManager>();
        }
        Ixnenor.MazeMilitia.Gameplaycode.PrefabManager prefabs = Scenes.Built<Ixnenor.MazeMilitia.Gameplaycode.PrefabManager>();
        if (prefabs != null)
        {
            prefabs.lobbyPlayerInGame = Resources.Load<LobbyPlayerInGame>(LobbyPlayerPath);
        }
        LANModeSelectPanel modes = Scenes.Add<LANModeSelectPanel>(false);
        modes.ModeButtons = Modes.Select(mode =>
        {
            Button button = Scenes.Child<Button>(modes.transform, mode);
            Scenes.Child<Image>(button.transform, "Shield").gameObject.SetActive(false);
            return button;
        }).ToArray();
        LANGameDataSetPanel data = Scenes.Add<LANGameDataSetPanel>(false);
        data.AllText = new[] { Scenes.Child<Text>(data.transform, "RoundTime"), Scenes.Child<Text>(data.transform, "StartingMoney") };
        data.AllSlider = new[] { Scenes.Child<Slider>(data.transform, "RoundTime"), Scenes.Child<Slider>(data.transform, "StartingMoney") };
        // the join panel shows each game heard on the network in a free slot of its searching area
        LANJoinGamePanel join = Scenes.Add<LANJoinGamePanel>(false);
        join.searchingArea = Scenes.Child<RectTransform>(Scenes.Child<RectTransform>(join.transform, "HostList").transform, "SearchingArea");
        for (int i = 0; i < 4; i++)
        {
            Scenes.Child<RectTransform>(join.searchingArea, "Slot" + i);
        }
        join.hostPrefab = Resources.Load<Ixnenor.MazeMilitia.Gameplaycode.HostData>(HostPath);
    }

    // The lobby: the lobby manager with the game's discovery and hook beside it (kept across scene loads).
    static void Lobby()
    {
        LobbyManager lobby = Scenes.Add<LobbyManager>(true, typeof(LANDiscovery), typeof(PlayerLobbyHook), typeof(LobbyPlayerList));
        lobby.lobbyScene = "LobbyScene";
        lobby.lobbyPlayerPrefab = Resources.Load<LANLobbyPlayer>(LobbyPlayerPath);
        // the game player; hosting sets it again to the player prefab made ready for LAN
        lobby.playerPrefab = lobby.gamePlayerPrefab = Resources.Load<GameObject>("PlayerPrefab");
        lobby.discovery = lobby.GetComponent<LANDiscovery>();
        lobby.lobbyPlayerList = lobby.GetComponent<LobbyPlayerList>();
    }

    // A maze's LAN scene: the match manager with its network part (a scene object of the server), the game
    // mode's rules and the match events wired to the main menu's UI, the maze
    // with its numbered spawn points and floor, the level's managers, the bullet pool and the
    // on-screen controls.
    static void Level(string mazeName)
    {
        BoxCollider floor = Scenes.Add<BoxCollider>();
        floor.name = "Floor";
        floor.size = new Vector3(200f, 1f, 200f);
        floor.transform.position = new Vector3(0f, -0.5f, 0f);
        Ixnenor.MazeMilitia.Gameplaycode.Maze maze = Scenes.Add<Ixnenor.MazeMilitia.Gameplaycode.Maze>();
        maze.mazeName = mazeName;
        maze.myTransform = maze.transform;
        Gameplay.SpawnPoints(maze, 8, new Vector3(4f, 0f, 0f));
        Scenes.Add<Ixnenor.MazeMilitia.Gameplaycode.MazeManager>();
        Scenes.Add<Ixnenor.MazeMilitia.Gameplaycode.CameraManager>();
        Scenes.Add<Ixnenor.MazeMilitia.Gameplaycode.GunPrefabManager>();
        Scenes.Add<Ixnenor.MazeMilitia.Gameplaycode.AudioListenerInstance>();
        Scenes.Add<PathologicalGames.SpawnPool>().name = "Bullet";
        Scenes.Add<TouchControls>();
        Scenes.Add(Gameplay.Gate(mazeName));
        Scenes.Add<Ixnenor.MazeMilitia.Gameplaycode.GameManager>(true, typeof(NetworkIdentity), typeof(Ixnenor.MazeMilitia.Gameplaycode.GameManagerUnet),
            typeof(Ixnenor.MazeMilitia.Gameplaycode.GameModeInjector), typeof(Ixnenor.MazeMilitia.Gameplaycode.GameManagerEventRegister));
    }

    // A row of the lobby's player list: the lobby player and its name, number and ready button.
    static GameObject LobbyPlayer()
    {
        GameObject go = new GameObject("LobbyPlayer");
        go.AddComponent<NetworkIdentity>();
        LobbyPlayerInGame row = go.AddComponent<LobbyPlayerInGame>();
        row.playerNameText = Scenes.Child<Text>(go.transform, "Name");
        row.playerNo = Scenes.Child<Text>(go.transform, "Number");
        row.readyButton = Scenes.Child<Button>(go.transform, "Ready");
        row.readyButton.image = row.readyButton.gameObject.AddComponent<Image>();
        Scenes.Child<Text>(row.readyButton.transform, "Text");
        row.readySprite = Resources.Load<Sprite>("GUI/Ready");
        row.notReadySprite = Resources.Load<Sprite>("GUI/NotReady");
        go.AddComponent<LANLobbyPlayer>();
        return go;
    }

    // A game heard on the network: its name, mode, player counts and join button.
    static GameObject Host()
    {
        GameObject go = new GameObject("Host");
        go.AddComponent<RectTransform>();
        Ixnenor.MazeMilitia.Gameplaycode.HostData host = go.AddComponent<Ixnenor.MazeMilitia.Gameplaycode.HostData>();
        host.hostName = Scenes.Child<Text>(go.transform, "HostName");
        host.joinedText = Scenes.Child<Text>(go.transform, "Joined");
        host.availableText = Scenes.Child<Text>(go.transform, "Available");
        host.moneyValue = Scenes.Child<Text>(go.transform, "Money");
        host.modeName = Scenes.Child<Text>(go.transform, "Mode");
        Scenes.Child<Button>(go.transform, "JoinButton").onClick.AddListener(host.OnJoinButtonClicked);
        return go;
    }

    static bool Has<T>() where T : Component
    {
        return Scenes.Built<T>() != null;
    }
}
