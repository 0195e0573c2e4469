using System.Linq;
using CnControls;
using Ixnenor.MazeMilitia.Gameplaycode;
using torrelio.ui.mazemilitia;
using UnityEngine;
using Xunit;

// Offline play: the local player made from the player prefab, in the "corridors" match.
public class GameplayTests : GameTest
{
    // From the main menu into the offline match, as the take-trial button does, until the local
    // player is set up and the round's freeze time has passed.
    internal static PlayerManager StartMatch(System.Action atLoad = null, System.Action atMenu = null)
    {
        PlayerPrefs.SetInt("Tutorial", 1);
        BootToMainMenu();
        atMenu?.Invoke();
        MainMenuManager.Instance.LoadSceneForGamePlay("corridors");
        EngineLoop.RunSeconds(1f);
        atLoad?.Invoke();
        EngineLoop.RunSeconds(12f);
        Assert.Equal("corridors", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.NotNull(GameManager.Instance.LocalPlayer);
        return GameManager.Instance.LocalPlayer;
    }

    // Presses a CN button for one frame, then lets the game run.
    internal static void Press(string button, float seconds)
    {
        CnInputManager.SetButton(button, true);
        EngineLoop.Step();
        CnInputManager.SetButton(button, false);
        EngineLoop.RunSeconds(seconds);
    }

    static WeaponCommonProperties Gun(PlayerManager player)
    {
        return player.weaponManager.weapons[player.weaponManager.currentWeaponName];
    }

    // The stick moves the local player alone: an AI player in view stands still.
    [Fact]
    public void LocalPlayerMoves()
    {
        PlayerManager bot = null;
        PlayerManager player = StartMatch(() =>
        {
            bot = Object.Instantiate(PrefabManager.Instance.GetAIPlayerPrefab());
            bot.playerId.Mediator.Id = 1;
        });
        bot.ShowPlayer();
        Vector3 start = player.transform.position, botStart = bot.transform.position;
        CnInputManager.SetAxis("CnVertical", 1f);
        EngineLoop.RunSeconds(1f);
        CnInputManager.SetAxis("CnVertical", 0f);
        Assert.True(player.transform.position.z - start.z > 1f);
        Assert.True(Mathf.Abs(player.transform.position.y - start.y) < 0.5f);
        Assert.Equal(botStart.z, bot.transform.position.z, 1);
    }

    [Fact]
    public void FiringAGunDamagesAnotherPlayer()
    {
        PlayerManager enemy = null;
        PlayerManager player = StartMatch(() =>
        {
            // an AI player, made as the tutorial makes its targets
            enemy = Object.Instantiate(PrefabManager.Instance.GetAIPlayerPrefab());
            enemy.playerId.Mediator.Id = 1;
        });
        enemy.transform.position = player.transform.position + player.transform.forward * 5f;
        enemy.weaponManager.OnWeaponRequested("P26");
        float health = enemy.playerHealth.Health;
        CnInputManager.SetButton("CnFire", true);
        EngineLoop.RunSeconds(1f);
        CnInputManager.SetButton("CnFire", false);
        Assert.True(enemy.playerHealth.Health < health);
    }

    [Fact]
    public void ReloadRefillsTheClip()
    {
        PlayerManager player = StartMatch();
        Press("CnFire", 0.5f);
        int loaded = Gun(player).CurrentAmmo, reserve = Gun(player).TotalAmmo;
        Assert.True(loaded < Gun(player).ClipSize);
        Press("CnReload", 2f);
        Assert.Equal(Gun(player).ClipSize, Gun(player).CurrentAmmo);
        Assert.Equal(reserve - (Gun(player).ClipSize - loaded), Gun(player).TotalAmmo);
    }

    [Fact]
    public void CycleSwitchesToTheSecondaryGun()
    {
        PlayerManager player = StartMatch();
        Assert.Equal("P26", player.weaponManager.currentWeaponName);
        Press("CnCycleWeapons", 1f);
        Assert.Equal("Glock19", player.weaponManager.currentWeaponName);
    }

    [Fact]
    public void ThrowingAGrenadeSpendsOne()
    {
        PlayerManager player = StartMatch();
        int grenades = player.weaponManager.weaponselector.grenade;
        Press("CnThrowGrenade", 0.5f);
        Assert.Equal(grenades - 1, player.weaponManager.weaponselector.grenade);
        Assert.NotNull(Live<grenade>());
        EngineLoop.RunSeconds(2f);
        Assert.Null(Live<grenade>());
        Assert.NotNull(Live<explosionForce>());
    }

    // The offline enemies patrol from their way points, shoot the player they see and, shot dead,
    // leave for a new one.
    [Fact]
    public void EnemiesPatrolShootAndDie()
    {
        PlayerManager player = StartMatch(() => { });
        EnemyAI[] enemies = Object.FindObjectsOfType<EnemyAI>();
        Assert.Equal(4, enemies.Length);
        // an enemy waits at a way point, then walks to another one picked at random (maybe the same)
        Vector3 patrolling = enemies[1].transform.position;
        for (int i = 0; i < 20 && enemies[1].transform.position == patrolling; i++)
        {
            EngineLoop.RunSeconds(0.5f);
        }
        Assert.NotEqual(patrolling, enemies[1].transform.position);
        EnemyAI shooter = enemies[0];
        shooter.transform.position = player.transform.position + player.transform.forward * 6f;
        shooter.transform.rotation = Quaternion.LookRotation(-player.transform.forward);
        float health = player.playerHealth.Health;
        EngineLoop.RunSeconds(2f);
        Assert.True(player.playerHealth.Health < health);
        shooter.transform.position = player.transform.position + player.transform.forward * 6f;
        // the player fires until the enemy dies (further shots could kill the next one up the maze), and
        // the dead enemy shrinks away before it leaves
        CnInputManager.SetButton("CnFire", true);
        for (int i = 0; i < 180 && shooter.GetComponent<EnemyHealth>().Health > 0; i++)
        {
            EngineLoop.Step();
        }
        CnInputManager.SetButton("CnFire", false);
        EngineLoop.RunSeconds(1f);
        Assert.False(shooter.gameObject.activeSelf);
        Assert.Equal(4, PathologicalGames.PoolManager.Pools["Enemy"].prefabPools["Enemy"].spawned.Count(enemy => enemy.GetComponent<EnemyHealth>().Health > 0));
    }

    // A soldier takes an AKM bullet on the players' scale (a tenth of the gun's damage): it lives through the first.
    [Fact]
    public void SoldierLivesThroughAnAkmBullet()
    {
        PlayerManager player = StartMatch();
        MainMenuManager.Instance.inGamePlayui.NonLauncherWeaponButtonClicked("AKM");
        EngineLoop.RunSeconds(1f);
        EnemyHealth soldier = Object.FindObjectsOfType<EnemyHealth>()[0];
        soldier.transform.position = player.transform.position + player.transform.forward * 6f;
        Press("CnFire", 0.1f);
        Assert.Equal(Gun(player).ClipSize - 1, Gun(player).CurrentAmmo);
        Assert.InRange(soldier.Health, 1f, 99f);
    }

    // A fresh player boots into the tutorial: four AI targets, and after the opening the player
    // is handed over with the tutorial's gun.
    [Fact]
    public void NewPlayerStartsTheTutorial()
    {
        BootToMainMenu();
        EngineLoop.RunSeconds(15f);
        Assert.Equal("TutorialScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        TutorialGamePlay tutorial = Live<TutorialGamePlay>();
        Assert.Equal(4, tutorial.targetPlayer.Count);
        PlayerManager player = tutorial.playerOflinePlayerSetup.player;
        Assert.True(player.gameObject.activeSelf);
        Assert.Equal("HK45", player.weaponManager.currentWeaponName);
        // the loading screen has closed on the game music
        Assert.True(AudioController.IsPlaying("Game Play Live Music"));
    }
}
