using System.Linq;
using Prototype.NetworkLobby;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using Xunit;
using com.ixnenor.mazemilitia;
using torrelio.ui.mazemilitia;
using PlayerManager = Ixnenor.MazeMilitia.Gameplaycode.PlayerManager;

public class LanTests : GameTest
{
    // A returning player presses the main menu's LAN button: the lobby scene opens.
    internal static void OpenLan()
    {
        PlayerPrefs.SetInt("Tutorial", 1);
        BootToMainMenu();
        MainMenuManager.Instance.OnLANMultiplayerButtonPressed();
        EngineLoop.RunSeconds(3f);
    }

    // The host's path in the lobby: Create, mode, the game data panel's Create.
    internal static void HostLan()
    {
        UIManager.Instance.lan_CreateJoinPanel.OnCreateButtonClicked();
        EngineLoop.RunSeconds(1f);
        UIManager.Instance.lan_ModeSelectPanel.OnGamemodeShieldImage("DeathMatch");
        UIManager.Instance.lan_ModeSelectPanel.OnClickNextButton();
        EngineLoop.RunSeconds(1f);
        UIManager.Instance.lan_GameDataSetPanel.OnCreateButtonClicked();
        EngineLoop.RunSeconds(1f);
    }

    // The client's path in the lobby: Join; another device hosts a game with the given counts.
    static NetworkDiscovery ListenForGames()
    {
        OpenLan();
        UIManager.Instance.lan_CreateJoinPanel.OnJoinButtonClicked();
        EngineLoop.RunSeconds(1f);
        NetworkDiscovery other = Devices.HostLan("FRIEND's", "DeathMatch", "SnowMaze", 1, 3);
        EngineLoop.RunSeconds(1f);
        return other;
    }

    // The host's path: LAN button, Create, mode, the game data panel's Create, then Play in the lobby.
    [Fact]
    public void HostingFromTheGameDataPanelReachesTheMazeWithTheLocalPlayer()
    {
        OpenLan();
        Assert.Equal("LobbyScene", SceneManager.GetActiveScene().name);

        HostLan();
        Assert.True(NetworkServer.active && NetworkServer.localClientActive);
        Assert.True(UIManager.Instance.lan_PlayerListPanel.gameObject.activeInHierarchy);
        string name = torrelio.ui.mazemilitia.DataManager.Instance.Gamedata.playerProfile.playerName;
        LobbyPlayer lobbyPlayer = (LobbyPlayer)LobbyManager.s_Singleton.lobbySlots[0];
        Assert.True(lobbyPlayer.isLocalPlayer);
        Assert.Equal(name, lobbyPlayer.playerName);

        UIManager.Instance.lan_PlayerListPanel.OnJoinedButtonClicked();
        EngineLoop.RunSeconds(9f);
        Assert.Equal(com.ixnenor.mazemilitia.GameManager.Instance.Mazename + "Lan", SceneManager.GetActiveScene().name);
        PlayerManager player = Object.FindObjectsOfType<PlayerManager>().Single();
        Assert.True(player.GetComponent<NetworkIdentity>().isLocalPlayer);
        Assert.Equal(name, player.playerId.PlayerName);
    }

    // The client's path: LAN button, Join; a game heard on the network shows as a row, follows the
    // host's counts, and Join connects to the host's address and opens the lobby's player list.
    [Fact]
    public void JoinPanelListsAHostHeardOnTheNetworkAndJoinsIt()
    {
        NetworkDiscovery other = ListenForGames();

        LANJoinGamePanel join = UIManager.Instance.lan_JoinGamePanel;
        Ixnenor.MazeMilitia.Gameplaycode.HostData row = join.searchingArea.GetComponentsInChildren<Ixnenor.MazeMilitia.Gameplaycode.HostData>().Single();
        Assert.Equal("FRIEND's", row.hostName.text);
        Assert.Equal("DeathMatch", row.modeName.text);
        Assert.Equal("Joined : 1", row.joinedText.text);
        other.broadcastData = other.broadcastData.Replace(",3,1", ",2,2");
        EngineLoop.RunSeconds(1.5f);
        Assert.Equal("Joined : 2", row.joinedText.text);
        Assert.Equal("Available : 2", row.availableText.text);

        row.OnJoinButtonClicked();
        EngineLoop.RunSeconds(1f);
        Assert.Equal(other.address, LobbyManager.s_Singleton.networkAddress);
        Assert.True(LobbyManager.s_Singleton.IsClientConnected());
        Assert.True(UIManager.Instance.lan_PlayerListPanel.gameObject.activeInHierarchy);
        Assert.False(join.gameObject.activeSelf);
    }

    // Another device's game, one of two in the Join list: the Join of the full one's row is refused, that of the
    // other's row joins it; the local player is listed beside the device's player and is ready. The device's Play
    // loads its maze, the local player is a client there, the device's player a copy that its server's updates
    // reach, and the local player's own updates go to that server. The device's start stands the local player on
    // the floor, where it walks, and the round's time counts down.
    [Fact]
    public void JoiningAnotherDevicesGamePlaysItsMazeOnItsServer()
    {
        NetworkDiscovery other = ListenForGames();
        Devices.HostLan("Carol", "HardcoreMode", "ForestMaze", 4, 0);
        EngineLoop.RunSeconds(1.5f);
        Assert.Equal(2, UIManager.Instance.lan_JoinGamePanel.hosts.Count);

        Program.Run("tap", "JoinButton Carol");
        Assert.False(LobbyManager.s_Singleton.IsClientConnected());
        Program.Run("tap", "JoinButton FRIEND's");
        EngineLoop.RunSeconds(1f);
        Assert.Equal(other.address, LobbyManager.s_Singleton.networkAddress);
        Assert.Equal(2, LobbyManager.s_Singleton.lobbyPlayerList.players.Count);
        UIManager.Instance.lan_PlayerListPanel.OnJoinedButtonClicked();
        Devices.Run("lan-play");
        EngineLoop.RunSeconds(8f);
        Assert.Equal("SnowMazeLan", SceneManager.GetActiveScene().name);
        Assert.False(NetworkServer.active);
        PlayerManager player = Ixnenor.MazeMilitia.Gameplaycode.GameManager.Instance.LocalPlayer;
        NetworkIdentity local = player.GetComponent<NetworkIdentity>();
        Assert.True(local.isLocalPlayer && !local.isServer);
        Devices.Run("weapon 7 0");
        Assert.Equal("AKM", Devices.Copy.weaponManager.currentWeaponName);
        Assert.Contains(local.netId + " CmdSendWeaponChanged", NetworkClient.sentToServer);

        Devices.Run("start");
        Program.Run("press", "TouchControls.Walk 1");
        EngineLoop.RunSeconds(1f);
        Program.Run("press", "TouchControls.Walk 0");
        EngineLoop.RunSeconds(2f);
        Assert.Equal(1.8f, player.transform.position.y, 2);
        Assert.NotEqual(0f, player.transform.position.z);
        Assert.InRange(Ixnenor.MazeMilitia.Gameplaycode.GameManager.Instance.secondsRemainingInRound, 110, 118);
    }

    // A host that stops broadcasting leaves the list after the refresh time.
    [Fact]
    public void HostThatFallsSilentLeavesTheJoinList()
    {
        NetworkDiscovery other = ListenForGames();
        LANJoinGamePanel join = UIManager.Instance.lan_JoinGamePanel;
        Assert.Single(join.hosts);

        other.StopBroadcast();
        EngineLoop.RunSeconds(3 * UIManager.Instance.lan_PlayerListPanel.hostListRefreshRate + 0.5f);
        Assert.Empty(join.hosts);
        Assert.Empty(join.searchingArea.GetComponentsInChildren<Ixnenor.MazeMilitia.Gameplaycode.HostData>());
    }

    // Dead in a LAN match, the player has the respawn screen on the respawning panel: it shows the
    // mission credits; guns tapped there are paid from them, one dearer than what is left is refused with
    // the game's message, and the last gun bought (a secondary one) is in hand after respawn.
    [Fact]
    public void GunBoughtOnTheRespawnScreenIsInHandAfterRespawn()
    {
        OpenLan();
        torrelio.ui.mazemilitia.DataManager.Instance.Gamedata.Unlockgun.Add("HK45", true);
        HostLan();
        UIManager.Instance.lan_PlayerListPanel.OnJoinedButtonClicked();
        EngineLoop.RunSeconds(20f);
        PlayerManager player = Object.FindObjectsOfType<PlayerManager>().Single();
        player.MakePlayerDead();
        EngineLoop.RunSeconds(3f);
        InGameRespawn respawn = MainMenuManager.Instance.inGameRespawn;
        Assert.Equal("8000", respawn.missionCreditValueText.text);
        foreach (string button in new[] { "FlamerThrower", "Equip", "SecondaryWeapons", "HK45", "Equip" })
        {
            Program.Run("tap", button);
        }
        Assert.Equal(8000 - 5000 - 1000, Ixnenor.MazeMilitia.Gameplaycode.CurrencyManager.Instance.MissionCredits);
        Program.Run("tap", "PrimaryWeapons");
        Program.Run("tap", "IWIX95");
        Assert.False(respawn.buyPopup.activeSelf);
        Assert.Equal("Sorry, You Don't Have Enough Mission Cash.", MainMenuManager.Instance.popupPanel1.textMessage.text);
        EngineLoop.RunSeconds(15f);
        Assert.True(player.IsAlive());
        Assert.Equal("HK45", player.weaponManager.currentWeaponName);
    }
}
