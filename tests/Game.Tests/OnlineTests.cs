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
    static void GoOnline()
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
        PhotonNetwork.AddRemoteRoom("OtherPu_1SurvivalMatch", new RoomOptions
        {
            MaxPlayers = (byte)UpdateChecker.Instance.QuickPlayMaxPlayers,
            CustomRoomProperties = new ExitGames.Client.Photon.Hashtable { { "gm", "SurvivalMatch" } },
            CustomRoomPropertiesForLobby = new[] { "gm" }
        }, "Stranger");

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
        PhotonNetwork.AddRemoteRoom("FriendRoomPr_1DeathMatch", new RoomOptions { MaxPlayers = 1, IsVisible = false }, "Friend Two");

        NetworkManager.Instance.JoinInvitedRoom("FriendRoomPr_1DeathMatch");
        EngineLoop.RunFrames(2);
        Assert.False(PhotonNetwork.inRoom);
        Assert.Equal("Room Full...", MainMenuManager.Instance.popupPanel1.textMessage.text);
    }
}
