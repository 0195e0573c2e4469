using CnControls;
using Ixnenor.MazeMilitia.Gameplaycode;
using torrelio.ui.mazemilitia;
using UnityEngine;
using Xunit;

// The special weapons of the offline match: knife and remote bomb, held in third-person view.
public class WeaponTests : GameTest
{
    // The offline match in third-person view, with an AI player standing behind the local player
    // (out of the laser's auto-fire) until the test brings it ahead.
    static PlayerManager StartMatch(out PlayerManager enemy)
    {
        PlayerPrefs.SetInt("Tutorial", 1);
        BootToMainMenu();
        MainMenuManager.Instance.LoadSceneForGamePlay("corridors");
        EngineLoop.RunSeconds(1f);
        PlayerManager ai = Object.Instantiate(PrefabManager.Instance.GetAIPlayerPrefab());
        ai.playerId.Mediator.Id = 1;
        EngineLoop.RunSeconds(12f);
        PlayerManager player = GameManager.Instance.LocalPlayer;
        ai.transform.position = player.transform.position + player.transform.forward * -20f;
        ai.weaponManager.OnWeaponRequested("P26");
        GameManager.Instance.SetCameraMode(CameraMode.ThirdPerson);
        EngineLoop.RunSeconds(2f);
        enemy = ai;
        return player;
    }

    static void Press(string button, float seconds)
    {
        CnInputManager.SetButton(button, true);
        EngineLoop.Step();
        CnInputManager.SetButton(button, false);
        EngineLoop.RunSeconds(seconds);
    }

    [Fact]
    public void KnifeHitsAPlayerWithinReach()
    {
        PlayerManager player = StartMatch(out PlayerManager enemy);
        player.weaponManager.OnWeaponRequested("Knife");
        EngineLoop.RunSeconds(1f);
        enemy.transform.position = player.transform.position + player.transform.forward * 1.5f;
        Assert.Equal("Knife", player.weaponManager.currentWeaponName);
        float health = enemy.playerHealth.Health;
        Press("CnFire", 1f);
        Assert.True(enemy.playerHealth.Health < health);
    }

    [Fact]
    public void RemoteBombIsPlacedThenDetonated()
    {
        PlayerManager player = StartMatch(out PlayerManager enemy);
        player.weaponManager.OnWeaponRequested("RemoteC4");
        EngineLoop.RunSeconds(1f);
        enemy.transform.position = player.transform.position + player.transform.forward * 3f;
        Assert.Equal("RemoteC4", player.weaponManager.currentWeaponName);
        float health = enemy.playerHealth.Health;
        Press("CnFire", 1f);
        Assert.NotNull(Live<remotebomb>());
        Assert.Equal(health, enemy.playerHealth.Health);
        Press("CnFire", 2f);
        Assert.Null(Live<remotebomb>());
        Assert.True(enemy.playerHealth.Health < health);
    }
}
