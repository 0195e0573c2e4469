// The main menu's Social part (Facebook leaderboard, invitations received, invite friends for cash or gold,
// the cloud mirror of the player's stats): the scene data it needs, built in code.
using com.ixnenor.mazemilitia;
using Ixnenor.MazeMilitia.Gameplaycode;
using torrelio.ui.mazemilitia;
using UnityEngine;
using UnityEngine.UI;

public static class Social
{
    public const string LeaderboardRowPath = "Social/LeaderboardPlayer";
    public const string InviteRowPath = "Social/FreeFriendInvite";
    public const string InvitationRowPath = "Social/InvitedFriend";

    public static void MainmenuObjects()
    {
        // the heading's invitations button: the count of pending invitations, which shakes while any wait
        InviteButton invite = Scenes.Add<InviteButton>();
        invite.requestText = Scenes.Child<Text>(invite, "Count");
        RectTransform count = invite.requestText.gameObject.AddComponent<RectTransform>();
        count.gameObject.AddComponent<ShakingAnimation>().shakeObject = count;

        // the friends leaderboard (opened from the heading): the top four rows, the others, and the player's own rank
        Resources.AddPrefab(LeaderboardRowPath, () => LeaderboardRow(new GameObject("LeaderboardPlayer")).gameObject);
        FBLeaderboard leaderboard = Scenes.Add<FBLeaderboard>(false);
        leaderboard.topFourContent = Scenes.Child<RectTransform>(leaderboard, "TopFour");
        leaderboard.commonContent = Scenes.Child<RectTransform>(leaderboard, "Others");
        leaderboard.topFourPrefab = Resources.Load<GameObject>(LeaderboardRowPath).GetComponent<FBLeaderboardPlayer>();
        leaderboard.commonPrefab = leaderboard.topFourPrefab;
        leaderboard.yourRank = LeaderboardRow(Scenes.Child<RectTransform>(leaderboard, "YourRank").gameObject);
        // the top bar's leaderboard button opens it
        MainmenuHeading heading = Scenes.Add<MainmenuHeading>(false);
        heading.leaderboardButton = Scenes.Child<Button>(heading, "LeaderboardButton");
        heading.leaderboardButton.onClick.AddListener(() => leaderboard.gameObject.SetActive(true));

        // invite friends for free cash or gold (opened from the gun select panel): a row per invitable friend
        Resources.AddPrefab(InviteRowPath, InviteRow);
        InviteFriendGunSelect inviteFriends = Scenes.Add<InviteFriendGunSelect>(false);
        inviteFriends.InitObject = Resources.Load<GameObject>(InviteRowPath);
        inviteFriends.content = Scenes.Child<RectTransform>(inviteFriends, "Content");

        // the pending invitations panel: a row per invitation (sender, game mode) with its yes/no buttons
        Resources.AddPrefab(InvitationRowPath, () =>
        {
            GameObject row = new GameObject("InvitedFriend");
            Scenes.Child<Text>(row.transform, "Name");
            Scenes.Child<Text>(row.transform, "Mode");
            JoinButton join = row.AddComponent<JoinButton>();
            Scenes.Child<Button>(join, "Yes").onClick.AddListener(join.YesButtonClicked);
            Scenes.Child<Button>(join, "No").onClick.AddListener(join.NoButtonClicked);
            return row;
        });
        OnlineJoinPopupPanel invitations = Scenes.Add<OnlineJoinPopupPanel>(false);
        invitations.InvitedFriendPrefab = Resources.Load<GameObject>(InvitationRowPath);
        invitations.content = Scenes.Child<RectTransform>(invitations, "Content");
        // the invitations button opens the panel, its window (the first child) growing in
        invite.gameObject.AddComponent<Button>().onClick.AddListener(() => MainMenuManager.Instance.PanelScaleOne(invitations.content.gameObject));
    }

    // A leaderboard row: background, picture, rank medal (child 1), name, rank and kills.
    static FBLeaderboardPlayer LeaderboardRow(GameObject row)
    {
        row.AddComponent<Image>();
        FBLeaderboardPlayer player = row.AddComponent<FBLeaderboardPlayer>();
        player.profilePic = Scenes.Child<RawImage>(player, "Picture");
        Scenes.Child<Image>(player, "Medal");
        player.playerNameText = Scenes.Child<Text>(player, "Name");
        player.rankText = Scenes.Child<Text>(player, "Rank");
        player.killsText = Scenes.Child<Text>(player, "Kills");
        return player;
    }

    // An invitable friend's row: picture, name, the select toggle and the reward it brings (cash or gold icon, value).
    static GameObject InviteRow()
    {
        FreeFriendInvite row = new GameObject("FreeFriendInvite").AddComponent<FreeFriendInvite>();
        row.profilePicture = Scenes.Child<RawImage>(row, "Picture");
        row.friendName = Scenes.Child<Text>(row, "Name");
        row.toggle = Scenes.Child<Toggle>(row, "Toggle");
        row.Gold = Scenes.Child<Image>(row, "Gold");
        row.Cash = Scenes.Child<Image>(row, "Cash");
        row.youGetValue = Scenes.Child<Text>(row, "Value");
        return row.gameObject;
    }
}
