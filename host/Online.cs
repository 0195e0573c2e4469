// The Online match: the objects it adds to the main menu, and the scenes it loads, built in code.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using com.ixnenor.mazemilitia;
using Ixnenor.MazeMilitia.Gameplaycode;
using PathologicalGames;

public static class Online
{
    // The game modes the online mode panel offers, as its buttons are named.
    static readonly string[] Modes = { "SurvivalMatch", "DeathMatch", "HardcoreMode" };

    public static void Register()
    {
        // Scene names as the game makes them: the map in title case + "Maze" + "Online".
        foreach (MazeType maze in Enum.GetValues(typeof(MazeType)))
        {
            string name = char.ToUpper(maze.ToString()[0]) + maze.ToString().Substring(1) + "MazeOnline";
            SceneManager.AddScene(name, () => Level(name.Substring(0, name.Length - "Online".Length)));
        }
        Resources.AddPrefab("Online/JoinedPlayer", () =>
        {
            GameObject row = new GameObject("JoinedPlayer");
            Label(row.transform, "Rank");
            Label(row.transform, "Name");
            return row.AddComponent<JoinedPlayer>().gameObject;
        });
        Resources.AddPrefab("Online/TeamPlayer", () =>
        {
            TeamplayerPrefab row = new GameObject("TeamPlayer").AddComponent<TeamplayerPrefab>();
            row.playerNameText = Label(row.transform, "Name");
            return row.gameObject;
        });
        Resources.AddPrefab("Online/InvitableFriend", () =>
        {
            InvitableFriendToggle friend = new GameObject("InvitableFriend").AddComponent<InvitableFriendToggle>();
            friend.toggle = Child<Toggle>(friend.transform, "Toggle");
            friend.statusText = Label(friend.transform, "Status");
            friend.playerNameText = Label(friend.transform, "Name");
            friend.gameModeText = Label(friend.transform, "Mode");
            friend.onlineImage = Child<Image>(friend.transform, "Online");
            friend.offlineImage = Child<Image>(friend.transform, "Offline");
            friend.profilePic = Child<RawImage>(friend.transform, "Picture");
            return friend.gameObject;
        });
    }

    // The online panels of the main menu, with the lists and prefabs the generic fill leaves empty.
    public static void MainmenuObjects()
    {
        if (!Has<com.ixnenor.mazemilitia.GameManager>())
        {
            Scenes.Add<com.ixnenor.mazemilitia.GameManager>();
        }
        if (FBGraphUtility.instance == null)
        {
            // the friends list the invite panel shows is fetched after the player's own picture
            Scenes.Add<FBGraphUtility>();
        }
        // hands the room's game start data ("GSD") to the match data of a player who joins
        Scenes.Add<NetworkManagerEventRegister>();
        Scenes.Add<PreOnlineStatusHandler>();
        OnlineModeSelectPanel modes = Scenes.Add<OnlineModeSelectPanel>(false);
        modes.ModeButtons = Modes.Select(mode =>
        {
            Button button = Child<Button>(modes.transform, mode);
            Child<Image>(button.transform, "Shield").gameObject.SetActive(false);
            return button;
        }).ToArray();
        OnlineGameDataSetPanel data = Scenes.Add<OnlineGameDataSetPanel>(false);
        data.AllText = new[] { Label(data.transform, "RoundTime"), Label(data.transform, "StartingMoney") };
        data.AllSlider = new[] { Child<Slider>(data.transform, "RoundTime"), Child<Slider>(data.transform, "StartingMoney") };
        OnlinePlayerListPanel players = Scenes.Add<OnlinePlayerListPanel>(false);
        players.JoinedPlayerPrefab = Resources.Load<GameObject>("Online/JoinedPlayer");
        OnlineTeamSelectionPanel teams = Scenes.Add<OnlineTeamSelectionPanel>(false);
        teams.onlineTeamPanels = new[] { Child<RectTransform>(teams.transform, "Panel").gameObject };
        Child<RectTransform>(teams.onlineTeamPanels[0].transform, "Content");
        teams.teamPlayerPrefab = Resources.Load<GameObject>("Online/TeamPlayer");
        // the chosen team of the local player, for the match
        Scenes.Add<TeamManager>();
        // the leave dialog, closed until the player opens it
        Scenes.Add<DisconnectPanel>(false);
        // the join-a-friend panel and the invite panel are two objects of one type
        UIManager ui = Scenes.Built<UIManager>();
        ui.online_JoinGamePanel = InvitePanel("OnlineJoinGamePanel");
        ui.online_InviteFriendListPanel = InvitePanel("OnlineInviteFriendPanel");
    }

    static OnlineInviteFriendPanel InvitePanel(string name)
    {
        OnlineInviteFriendPanel panel = Scenes.Add<OnlineInviteFriendPanel>(false);
        panel.name = name;
        panel.InvitableFriendPrefab = Resources.Load<GameObject>("Online/InvitableFriend");
        panel.PlayWithFriend = panel.InvitableFriendPrefab;
        panel.content = Child<RectTransform>(panel.transform, "Content");
        return panel;
    }

    // A maze's online scene: the level's managers, its spawn points and floor, the pools, the match
    // manager with its Photon relay, and the spawner of the players; each Photon object holds a scene
    // PhotonView. Art is blank.
    static void Level(string mazeName)
    {
        GameObject floor = Object("Floor");
        floor.AddComponent<BoxCollider>().size = new Vector3(200f, 1f, 200f);
        floor.transform.position = new Vector3(0f, -0.5f, 0f);
        Maze maze = Object("Maze").AddComponent<Maze>();
        maze.mazeName = mazeName;
        maze.spawnPointsParent = new GameObject("SpawnPoints").transform;
        maze.spawnPointsParent.SetParent(maze.transform, false);
        for (int i = 1; i <= 8; i++)
        {
            Transform point = new GameObject(i.ToString()).transform;
            point.SetParent(maze.spawnPointsParent, false);
            point.localPosition = new Vector3(0f, 2f, 10f * i);
        }
        Object("MazeManager").AddComponent<MazeManager>();
        Object("GameModeManager").AddComponent<GameModeManager>();
        Object("CameraManager").AddComponent<CameraManager>();
        Object("GunPrefabManager").AddComponent<GunPrefabManager>();
        Object("AudioListenerInstance").AddComponent<AudioListenerInstance>();
        foreach (string pool in new[] { "Bullet", "Enemy" })
        {
            Object(pool).AddComponent<SpawnPool>();
        }
        GameObject manager = Object("GameManager");
        manager.AddComponent<PhotonView>().viewID = 1;
        manager.AddComponent<GameManagerPhoton>().myTransform = manager.transform;
        Ixnenor.MazeMilitia.Gameplaycode.GameManager game = manager.AddComponent<Ixnenor.MazeMilitia.Gameplaycode.GameManager>();
        game.maze = maze;
        game.minimap = Object("MiniMap").AddComponent<bl_MiniMap>();
        GameObject spawner = Object("PhotonPlayerInstantiation");
        spawner.AddComponent<PhotonView>().viewID = 2;
        spawner.AddComponent<PhotonPlayerInstantiation>();
        foreach (GameObject go in SceneManager.GetActiveScene().GetRootGameObjects())
        {
            go.SetActive(true);
        }
    }

    static GameObject Object(string name)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    static bool Has<T>() where T : Component
    {
        return Scenes.Built<T>() != null;
    }

    static Text Label(Transform parent, string name)
    {
        return Child<Text>(parent, name);
    }

    static T Child<T>(Transform parent, string name) where T : Component
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        return go.AddComponent<T>();
    }
}
