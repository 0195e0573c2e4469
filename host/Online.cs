// The Online match: the objects it adds to the main menu, and the scenes it loads, built in code.
using System;
using System.Collections.Generic;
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
            friend.toggle = Scenes.Child<Toggle>(friend.transform, "Toggle");
            friend.statusText = Label(friend.transform, "Status");
            friend.playerNameText = Label(friend.transform, "Name");
            friend.gameModeText = Label(friend.transform, "Mode");
            friend.onlineImage = Scenes.Child<Image>(friend.transform, "Online");
            friend.offlineImage = Scenes.Child<Image>(friend.transform, "Offline");
            friend.profilePic = Scenes.Child<RawImage>(friend.transform, "Picture");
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
            Button button = Scenes.Child<Button>(modes.transform, mode);
            Scenes.Child<Image>(button.transform, "Shield").gameObject.SetActive(false);
            return button;
        }).ToArray();
        OnlineGameDataSetPanel data = Scenes.Add<OnlineGameDataSetPanel>(false);
        data.AllText = new[] { Label(data.transform, "RoundTime"), Label(data.transform, "StartingMoney") };
        data.AllSlider = new[] { Scenes.Child<Slider>(data.transform, "RoundTime"), Scenes.Child<Slider>(data.transform, "StartingMoney") };
        OnlinePlayerListPanel players = Scenes.Add<OnlinePlayerListPanel>(false);
        players.JoinedPlayerPrefab = Resources.Load<GameObject>("Online/JoinedPlayer");
        OnlineTeamSelectionPanel teams = Scenes.Add<OnlineTeamSelectionPanel>(false);
        // the waiting room's team button opens the team panel
        Scenes.Child<Button>(players, "TeamButton").onClick.AddListener(() => teams.gameObject.SetActive(true));
        teams.onlineTeamPanels = new[] { Scenes.Child<RectTransform>(teams.transform, "Panel").gameObject };
        Scenes.Child<RectTransform>(teams.onlineTeamPanels[0].transform, "Content");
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
        panel.content = Scenes.Child<RectTransform>(panel.transform, "Content");
        return panel;
    }

    // A maze's online scene: the level's managers, its spawn points and floor, the pools, the match
    // manager with its Photon relay, the game mode's rules and the match events, and the spawner of the
    // players; each Photon object holds a scene PhotonView. Art is blank.
    static void Level(string mazeName)
    {
        List<GameObject> objects = new List<GameObject>();
        Maze maze = Gameplay.Level(mazeName, 8, new Vector3(0f, 0f, 10f), 1f, objects);
        objects.Add(Gameplay.Gate(mazeName).gameObject);
        GameObject manager = Gameplay.Object("GameManager", objects);
        manager.AddComponent<PhotonView>().viewID = 1;
        manager.AddComponent<GameManagerPhoton>().myTransform = manager.transform;
        Ixnenor.MazeMilitia.Gameplaycode.GameManager game = manager.AddComponent<Ixnenor.MazeMilitia.Gameplaycode.GameManager>();
        game.maze = maze;
        manager.AddComponent<GameModeInjector>();
        manager.AddComponent<GameManagerEventRegister>();
        game.minimap = Gameplay.Object("MiniMap", objects).AddComponent<bl_MiniMap>();
        Gameplay.Object("TouchControls", objects).AddComponent<TouchControls>();
        GameObject spawner = Gameplay.Object("PhotonPlayerInstantiation", objects);
        spawner.AddComponent<PhotonView>().viewID = 2;
        spawner.AddComponent<PhotonPlayerInstantiation>();
        foreach (GameObject go in SceneManager.GetActiveScene().GetRootGameObjects())
        {
            go.SetActive(true);
        }
    }

    static bool Has<T>() where T : Component
    {
        return Scenes.Built<T>() != null;
    }

    static Text Label(Transform parent, string name)
    {
        return Scenes.Child<Text>(parent, name);
    }
}
