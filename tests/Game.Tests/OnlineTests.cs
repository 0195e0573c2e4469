using System.IO;
using System.Linq;
using com.ixnenor.mazemilitia;
using Ixnenor.MazeMilitia.Gameplaycode;
using torrelio.ui.mazemilitia;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using GameManager = com.ixnenor.mazemilitia.GameManager;
using UIManager = com.ixnenor.mazemilitia.UIManager;

public class OnlineTests : GameTest
{
    // A returning player logged in to Facebook with the read permissions the online button asks for,
    // with one friend who plays the game; the main menu's online button is pressed.
    internal static void GoOnline()
    {
        File.WriteAllText(Path.Combine(UnityEngine.Application.persistentDataPath, "facebook.json"),
            "{\"user\":{\"id\":\"100001\",\"name\":\"Host Player\",\"token\":\"EAA1\"},\"loggedIn\":true," +
            "\"permissions\":[\"public_profile\",\"user_friends\",\"email\"],\"friends\":[{\"id\":\"100002\",\"name\":\"Friend Two\"}]}");
        PlayerPrefs.SetInt("Tutorial", 1);
        PlayerPrefs.SetString("isFBLogin", "success");
        BootToMainMenu();
        MainMenuManager.Instance.OnMultiplayerButtonPressed();
        EngineLoop.RunSeconds(3f);
        Assert.True(PhotonNetwork.insideLobby);
    }

    [Fact]
    public void PrivateRoomStartLoadsOnlineMazeWithLocalPlayer()
    {
        GoOnline();
        UIManager.Instance.online_CreateJoinPanel.OnPrivateButtonClicked();
        EngineLoop.RunSeconds(1f);
        UIManager.Instance.online_ModeSelectPanel.OnClickNextButton();
        EngineLoop.RunSeconds(1f);
        UIManager.Instance.online_GameDataSetPanel.OnCreateButtonClicked();
        EngineLoop.RunSeconds(2f);
        Assert.True(PhotonNetwork.inRoom && !PhotonNetwork.room.IsVisible && PhotonNetwork.isMasterClient);

        // the host invites the friend, who joins; the waiting room then offers Play
        OnlineInviteFriendPanel invite = UIManager.Instance.online_InviteFriendListPanel;
        InvitableFriendToggle friend = invite.content.GetComponentInChildren<InvitableFriendToggle>();
        friend.toggle.isOn = true;
        friend.OnToggleChanged();
        invite.OnSendButtonClicked();
        EngineLoop.RunSeconds(1f);
        PhotonNetwork.AddRemotePlayer("Friend Two", "100002");
        EngineLoop.RunSeconds(3f);
        OnlinePlayerListPanel waiting = UIManager.Instance.online_playerListPanel;
        Assert.True(waiting.playButton.gameObject.activeInHierarchy);
        waiting.OnPlayButtonClicked();
        EngineLoop.RunSeconds(10f);

        Assert.Equal(GameManager.Instance.Mazename + "Online", SceneManager.GetActiveScene().name);
        PhotonView local = Object.FindObjectsOfType<PlayerManagerPhoton>().Select(p => p.photonView).Single();
        Assert.True(local.isMine);
        Assert.Equal(PhotonNetwork.player, local.owner);
    }

    [Fact]
    public void QuickPlayCreatesItsOwnPublicRoomWhenNoRoomHasItsMode()
    {
        PlayerPrefs.SetInt("Tutorial", 1);
        BootToMainMenu();
        // an open room of another mode, of the size quick play asks for
        Devices.AddRoom("OtherPu_1SurvivalMatch", "SurvivalMatch", "SnowMaze", true).MaxPlayers = (byte)UpdateChecker.Instance.QuickPlayMaxPlayers;

        MainMenuManager.Instance.OnQuickPlayButtonClicked();
        EngineLoop.RunSeconds(3f);

        Assert.True(PhotonNetwork.inRoom);
        Assert.NotEqual("OtherPu_1SurvivalMatch", PhotonNetwork.room.Name);
        Assert.True(PhotonNetwork.room.IsVisible && PhotonNetwork.isMasterClient);
        Assert.Equal("DeathMatch", PhotonNetwork.room.CustomProperties["gm"]);
    }

    [Fact]
    public void JoiningAFullInvitedRoomFailsWithRoomFullMessage()
    {
        GoOnline();
        Devices.AddRoom("FriendRoomPr_1DeathMatch", "DeathMatch", "SnowMaze", false).MaxPlayers = 1;

        NetworkManager.Instance.JoinInvitedRoom("FriendRoomPr_1DeathMatch");
        EngineLoop.RunFrames(2);
        Assert.False(PhotonNetwork.inRoom);
        Assert.Equal("Room Full...", MainMenuManager.Instance.popupPanel1.textMessage.text);
    }

    // The host of a private room, alone in it, as Create on the game data panel leaves it.
    internal static void CreatePrivateRoom()
    {
        GoOnline();
        UIManager.Instance.online_CreateJoinPanel.OnPrivateButtonClicked();
        EngineLoop.RunSeconds(1f);
        UIManager.Instance.online_ModeSelectPanel.OnClickNextButton();
        EngineLoop.RunSeconds(1f);
        UIManager.Instance.online_GameDataSetPanel.OnCreateButtonClicked();
        EngineLoop.RunSeconds(2f);
    }

    // Accepting a friend's invitation: its Yes joins the friend's private room (the friend is its master).
    internal static Room JoinFriendRoom()
    {
        GoOnline();
        Room friendRoom = Devices.AddRoom("FriendRoomPr_1DeathMatch", "DeathMatch", "SnowMaze", false);
        Devices.Run("push roomregion=FriendRoomPr_1DeathMatch,eu username=Friend");
        EngineLoop.RunSeconds(1f);
        UIManager.Instance.online_JoinPopupPanel.content.GetComponentInChildren<JoinButton>(true).YesButtonClicked();
        EngineLoop.RunSeconds(3f);
        return friendRoom;
    }

    // The friend who made the room leaves: the invited player becomes master and gets Play once another joins.
    [Fact]
    public void WhenTheMasterLeavesTheInvitedPlayerTakesOverTheWaitingRoom()
    {
        JoinFriendRoom();
        OnlinePlayerListPanel waiting = UIManager.Instance.online_playerListPanel;
        PhotonNetwork.RemoveRemotePlayer(PhotonNetwork.playerList.Single(p => !p.IsLocal));
        EngineLoop.RunSeconds(1f);
        Assert.True(PhotonNetwork.isMasterClient);
        Assert.Single(waiting.content.GetComponentsInChildren<JoinedPlayer>());
        Assert.False(waiting.playButton.gameObject.activeSelf);

        PhotonNetwork.AddRemotePlayer("Third", "100003");
        EngineLoop.RunSeconds(2f);
        Assert.Equal(2, waiting.content.GetComponentsInChildren<JoinedPlayer>().Length);
        Assert.True(waiting.playButton.gameObject.activeSelf);
    }

    // In a quick-play match the master hides the room from random joins near the round's end.
    [Fact]
    public void QuickPlayRoomHidesFromRandomJoinNearTheEndOfTheRound()
    {
        PlayerPrefs.SetInt("Tutorial", 1);
        BootToMainMenu();
        MainMenuManager.Instance.OnQuickPlayButtonClicked();
        EngineLoop.RunSeconds(3f);
        int hideBefore = UpdateChecker.Instance.HideRoomBeforeSeconds;

        NetworkManager.Instance.UpdateRoundTime(System.TimeSpan.FromSeconds(hideBefore - 1));
        Assert.False(PhotonNetwork.room.IsVisible);
        Assert.Equal(hideBefore - 1, PhotonNetwork.room.CustomProperties["RT"]);
        NetworkManager.Instance.UpdateRoundTime(System.TimeSpan.FromSeconds(hideBefore + 60));
        Assert.True(PhotonNetwork.room.IsVisible);
    }

    // The team panel (opened by the waiting room's button; no script opens it): Red lists the player under Red,
    // and after the countdown the team manager holds the team with its players.
    [Fact]
    public void PickingATeamListsThePlayerThenHandsTheTeamToTheMatch()
    {
        CreatePrivateRoom();
        OnlineTeamSelectionPanel teams = UIManager.Instance.online_TeamSelectionPanel;
        Program.Run("tap", "TeamButton");
        EngineLoop.RunSeconds(1f);

        teams.OnSelectButtonClicked("TeamRed");
        EngineLoop.RunFrames(2);
        Assert.Equal("TeamRed", PhotonNetwork.player.CustomProperties["team"]);
        Assert.Equal(PhotonNetwork.playerName, teams.contentRed.GetComponentInChildren<TeamplayerPrefab>().playerNameText.text);
        Assert.Null(teams.contentBlue.GetComponentInChildren<TeamplayerPrefab>());

        EngineLoop.RunSeconds(7f);
        Assert.False(teams.gameObject.activeSelf);
        TeamRed red = Assert.IsType<TeamRed>(TeamManager.Instance.Team);
        Assert.Equal(new[] { PhotonNetwork.player }, red.TeamPlayer);
    }

    // The other player in the waiting room picks blue, as its client sets its team: the team panel lists it under Blue.
    [Fact]
    public void OtherPlayersTeamIsListedUnderItsColour()
    {
        CreatePrivateRoom();
        Devices.Run("join Bob");
        Program.Run("tap", "TeamButton");
        Devices.Run("team TeamBlue");
        EngineLoop.RunFrames(2);
        OnlineTeamSelectionPanel teams = UIManager.Instance.online_TeamSelectionPanel;
        Assert.Equal("Bob", teams.contentBlue.GetComponentInChildren<TeamplayerPrefab>().playerNameText.text);
        Assert.Null(teams.contentRed.GetComponentInChildren<TeamplayerPrefab>());
    }

    [Fact]
    public void WaitingRoomFollowsAFriendJoiningAndLeavingThenTheDisconnectDialogLeavesTheRoom()
    {
        CreatePrivateRoom();
        OnlinePlayerListPanel waiting = UIManager.Instance.online_playerListPanel;
        waiting.OnEnableInUI();
        PhotonPlayer friend = PhotonNetwork.AddRemotePlayer("Friend Two", "100002");
        EngineLoop.RunSeconds(2f);
        Assert.Equal(new[] { "Friend Two", PhotonNetwork.playerName }.OrderBy(n => n),
            waiting.content.GetComponentsInChildren<JoinedPlayer>().Select(p => p.name).OrderBy(n => n));
        Assert.True(waiting.playButton.gameObject.activeSelf);

        PhotonNetwork.RemoveRemotePlayer(friend);
        EngineLoop.RunSeconds(1f);
        Assert.Single(waiting.content.GetComponentsInChildren<JoinedPlayer>());
        Assert.False(waiting.playButton.gameObject.activeSelf);
        Assert.Equal(false, PhotonNetwork.room.CustomProperties["MPR"]);

        // the disconnect dialog: Continue stays, Disconnect goes back as the back button does
        DisconnectPanel dialog = Resources.FindObjectsOfTypeAll(typeof(DisconnectPanel)).Cast<DisconnectPanel>().Single();
        dialog.EnableUI();
        dialog.OnContinueButtonClicked();
        EngineLoop.RunSeconds(1f);
        Assert.True(PhotonNetwork.inRoom && !dialog.gameObject.activeSelf);
        dialog.EnableUI();
        dialog.OnDisconnectButtonClicked();
        EngineLoop.RunSeconds(1f);
        Assert.False(PhotonNetwork.inRoom || dialog.gameObject.activeSelf);
        Assert.True(PhotonNetwork.insideLobby);
        Assert.False(waiting.gameObject.activeSelf);
        Assert.True(UIManager.Instance.online_CreateJoinPanel.gameObject.activeSelf);
    }

    // An invited player joins a friend's private room, presses Play and waits; the friend (the master)
    // starts, and the maze of the room loads.
    [Fact]
    public void InvitedPlayerStartsWhenTheMasterIsReady()
    {
        Room friendRoom = JoinFriendRoom();
        OnlinePlayerListPanel waiting = UIManager.Instance.online_playerListPanel;
        Assert.True(PhotonNetwork.inRoom && !PhotonNetwork.isMasterClient);
        Assert.True(waiting.gameObject.activeInHierarchy);
        Assert.Equal(2, waiting.content.GetComponentsInChildren<JoinedPlayer>().Length);

        waiting.OnPlayButtonClicked();
        EngineLoop.RunSeconds(5f);
        Assert.Equal("Mainmenu", SceneManager.GetActiveScene().name);

        friendRoom.SetCustomProperties(new ExitGames.Client.Photon.Hashtable { { "MPR", true } });
        EngineLoop.RunSeconds(10f);
        Assert.Equal("SnowMazeOnline", SceneManager.GetActiveScene().name);
        Assert.True(Object.FindObjectsOfType<PlayerManagerPhoton>().Single().photonView.isMine);
        // the maze's minimap is the one of the room's maze
        Assert.Equal("SnowMaze", Object.FindObjectOfType<bl_MiniMap>().MapTexture.name);
    }

    // The friend's device (the room's master) presses Play, spawns its player and starts the match: the invited
    // player's match starts in that room with the friend's player in it, the friend still the master, and the
    // round's time counts down from the room's. Killed by the friend, the player respawns early by the button.
    [Fact]
    public void MasterDeviceStartsTheMatchInItsRoom()
    {
        JoinFriendRoom();
        UIManager.Instance.online_playerListPanel.OnPlayButtonClicked();
        Devices.Run("play");
        EngineLoop.RunSeconds(10f);
        Devices.Run("spawn");
        EngineLoop.RunSeconds(1f);
        Devices.Run("start");
        EngineLoop.RunSeconds(2f);
        Ixnenor.MazeMilitia.Gameplaycode.GameManager match = Ixnenor.MazeMilitia.Gameplaycode.GameManager.Instance;
        Assert.Equal("SnowMazeOnline", SceneManager.GetActiveScene().name);
        Assert.True(match.LocalPlayer.GetComponent<PhotonView>().isMine);
        Assert.Same(Devices.Copy, match.GetPlayerOfId(Devices.Copy.playerId.Id));
        Assert.False(PhotonNetwork.isMasterClient);
        Assert.InRange(match.secondsRemainingInRound, 115, 119);

        Devices.Run("weapon 7 0");
        EngineLoop.RunSeconds(12f);
        Devices.Run("hit 20");
        EngineLoop.RunSeconds(3f);
        Assert.False(match.LocalPlayer.IsAlive());
        Program.Run("tap", "respawnButton");
        EngineLoop.RunSeconds(2f);
        Assert.True(match.LocalPlayer.IsAlive());
    }
}
