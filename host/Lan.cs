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

    public static void Register()
    {
        SceneManager.AddScene("LobbyScene", () => Scenes.Build(Lobby));
        // Scene names as the game makes them: the map in title case + "Maze" + "Lan" (GameStartData.MazeName).
        foreach (MazeType maze in Enum.GetValues(typeof(MazeType)))
        {
            string name = char.ToUpper(maze.ToString()[0]) + maze.ToString().Substring(1) + "MazeLan";
            SceneManager.AddScene(name, () => Scenes.Build(Level));
        }
        Resources.AddPrefab(LobbyPlayerPath, LobbyPlayer);
    }

    // The LAN panels of the main menu, with the lists the generic fill leaves empty.
    public static void MainmenuObjects()
    {
        if (!Has<com.ixnenor.mazemilitia.GameManager>())
        {
            Scenes.Add<com.ixnenor.mazemilitia.GameManager>();
        }
        LANGameDataSetPanel data = Scenes.Add<LANGameDataSetPanel>(false);
        data.AllText = new[] { Child<Text>(data.transform, "RoundTime"), Child<Text>(data.transform, "StartingMoney") };
        data.AllSlider = new[] { Child<Slider>(data.transform, "RoundTime"), Child<Slider>(data.transform, "StartingMoney") };
    }

    // The lobby: the lobby manager with the game's discovery and hook beside it (kept across scene loads),
    // and the menu whose LAN panels run the lobby.
    static void Lobby()
    {
        if (UIManager.Instance == null)
        {
            // the main menu's objects went with the scene that held them
            typeof(Scenes).GetMethod("Mainmenu", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static).Invoke(null, null);
        }
        LobbyManager lobby = Scenes.Add<LobbyManager>(true, typeof(LANDiscovery), typeof(PlayerLobbyHook), typeof(LobbyPlayerList));
        lobby.lobbyScene = "LobbyScene";
        lobby.lobbyPlayerPrefab = Resources.Load<LANLobbyPlayer>(LobbyPlayerPath);
        lobby.playerPrefab = lobby.lobbyPlayerPrefab.gameObject;
        lobby.gamePlayerPrefab = Resources.Load<GameObject>("PlayerPrefab") ?? lobby.playerPrefab;
        lobby.discovery = lobby.GetComponent<LANDiscovery>();
        lobby.lobbyPlayerList = lobby.GetComponent<LobbyPlayerList>();
    }

    // A maze's LAN scene: the match manager with its network part, a scene object of the server.
    static void Level()
    {
        Scenes.Add<Ixnenor.MazeMilitia.Gameplaycode.GameManager>(true, typeof(NetworkIdentity), typeof(Ixnenor.MazeMilitia.Gameplaycode.GameManagerUnet));
    }

    // A row of the lobby's player list: the lobby player and its name, number and ready button.
    static GameObject LobbyPlayer()
    {
        GameObject go = new GameObject("LobbyPlayer");
        go.AddComponent<NetworkIdentity>();
        LobbyPlayerInGame row = go.AddComponent<LobbyPlayerInGame>();
        row.playerNameText = Child<Text>(go.transform, "Name");
        row.playerNo = Child<Text>(go.transform, "Number");
        row.readyButton = Child<Button>(go.transform, "Ready");
        row.readyButton.image = row.readyButton.gameObject.AddComponent<Image>();
        Child<Text>(row.readyButton.transform, "Text");
        row.readySprite = Resources.Load<Sprite>("GUI/Ready");
        row.notReadySprite = Resources.Load<Sprite>("GUI/NotReady");
        go.AddComponent<LANLobbyPlayer>();
        return go;
    }

    static bool Has<T>() where T : Component
    {
        return SceneManager.GetActiveScene().GetRootGameObjects().Any(r => r.GetComponent<T>() != null);
    }

    static T Child<T>(Transform parent, string name) where T : Component
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        return go.AddComponent<T>();
    }
}
