// The Online match: the objects it adds to the main menu, and the scenes it loads, built in code.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using com.ixnenor.mazemilitia;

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
            SceneManager.AddScene(name, () => Scenes.Build(Level));
        }
        Resources.AddPrefab("Online/JoinedPlayer", () =>
        {
            GameObject row = new GameObject("JoinedPlayer");
            Label(row.transform, "Rank");
            Label(row.transform, "Name");
            return row.AddComponent<JoinedPlayer>().gameObject;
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
        // the join-a-friend panel and the invite panel are two objects of one type
        UIManager ui = Roots().Select(r => r.GetComponent<UIManager>()).First(u => u != null);
        ui.online_JoinGamePanel = InvitePanel("OnlineJoinGamePanel");
        ui.online_InviteFriendListPanel = InvitePanel("OnlineInviteFriendPanel");
    }

    static OnlineInviteFriendPanel InvitePanel(string name)
    {
        OnlineInviteFriendPanel panel = Scenes.Add<OnlineInviteFriendPanel>(false);
        panel.name = name;
        panel.InvitableFriendPrefab = Resources.Load<GameObject>("Online/InvitableFriend");
        panel.PlayWithFriend = panel.InvitableFriendPrefab;
        return panel;
    }

    // A maze's online scene: the match manager and the spawner of the players, each with the scene's
    // own PhotonView.
    static void Level()
    {
        Ixnenor.MazeMilitia.Gameplaycode.GameManager game = Scenes.Add<Ixnenor.MazeMilitia.Gameplaycode.GameManager>(true,
            typeof(Ixnenor.MazeMilitia.Gameplaycode.GameManagerPhoton), typeof(PhotonView));
        game.GetComponent<PhotonView>().viewID = 1;
        PhotonPlayerInstantiation spawner = Scenes.Add<PhotonPlayerInstantiation>(true, typeof(PhotonView));
        spawner.GetComponent<PhotonView>().viewID = 2;
    }

    static bool Has<T>() where T : Component
    {
        return Roots().Any(r => r.GetComponent<T>() != null);
    }

    static GameObject[] Roots()
    {
        return SceneManager.GetActiveScene().GetRootGameObjects();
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
