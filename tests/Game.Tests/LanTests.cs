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
    // The host's path: LAN button, Create, mode, the game data panel's Create, then Play in the lobby.
    [Fact]
    public void HostingFromTheGameDataPanelReachesTheMazeWithTheLocalPlayer()
    {
        PlayerPrefs.SetInt("Tutorial", 1);
        BootToMainMenu();
        MainMenuManager.Instance.OnLANMultiplayerButtonPressed();
        EngineLoop.RunSeconds(3f);
        Assert.Equal("LobbyScene", SceneManager.GetActiveScene().name);

        UIManager.Instance.lan_CreateJoinPanel.OnCreateButtonClicked();
        EngineLoop.RunSeconds(1f);
        UIManager.Instance.lan_ModeSelectPanel.OnGamemodeShieldImage("DeathMatch");
        UIManager.Instance.lan_ModeSelectPanel.OnClickNextButton();
        EngineLoop.RunSeconds(1f);
        UIManager.Instance.lan_GameDataSetPanel.OnCreateButtonClicked();
        EngineLoop.RunSeconds(1f);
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
}
