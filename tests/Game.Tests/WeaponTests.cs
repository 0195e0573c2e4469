using CnControls;
using Ixnenor.MazeMilitia.Gameplaycode;
using torrelio.ui.mazemilitia;
using UnityEngine;
using Xunit;
using static GameplayTests;
using DataManager = torrelio.ui.mazemilitia.DataManager;

// The weapons of the offline match, each with the script of its kind, held in third-person view.
public class WeaponTests : GameTest
{
    // The offline match in third-person view, with an AI player standing behind the local player
    // (out of the laser's auto-fire) until the test brings it ahead.
    static PlayerManager StartMatch(out PlayerManager enemy)
    {
        PlayerManager ai = null;
        PlayerManager player = GameplayTests.StartMatch(() =>
        {
            ai = Object.Instantiate(PrefabManager.Instance.GetAIPlayerPrefab());
            ai.playerId.Mediator.Id = 1;
        }, () => GameModeManager.Instance.SetGameMode("DeathMatch"));
        ai.transform.position = player.transform.position + player.transform.forward * -20f;
        ai.weaponManager.OnWeaponRequested("P26");
        GameManager.Instance.SetCameraMode(CameraMode.ThirdPerson);
        EngineLoop.RunSeconds(2f);
        enemy = ai;
        return player;
    }

    // The enemy back on its feet at full health for the next weapon (a weapon's hit may kill it).
    static void Revive(PlayerManager enemy)
    {
        enemy.OnPlayerRespawnedListener();
        enemy.playerHealth.SetHealth(100f);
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
        // the camera button, with the bomb in hand, moves on to a view the bomb has
        MainMenuManager.Instance.inGamePlayui.OnChangeCameraViewButtonClicked();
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

    // Each gun kind shoots through its own script: the machine gun, the sniper and the shotgun fire, damage
    // and reload; the shotgun fires from the hip with its wider hip spread.
    [Fact]
    public void HitScanGunsOfThreeKindsFireDamageAndReload()
    {
        PlayerManager player = StartMatch(out PlayerManager enemy);
        foreach (string gun in new[] { "P26", "SpecialTsKIBS00SVU", "Remington" })
        {
            player.weaponManager.OnWeaponRequested(gun);
            EngineLoop.RunSeconds(1f);
            Revive(enemy);
            enemy.transform.position = player.transform.position + player.transform.forward * 5f;
            WeaponCommonProperties weapon = player.weaponManager.currentWeapon;
            Press("CnFire", 0.5f);
            Assert.True(enemy.playerHealth.Health < 100f, gun);
            Assert.True(weapon.CurrentAmmo < weapon.ClipSize, gun);
            enemy.transform.position = player.transform.position - player.transform.forward * 20f;
            Press("CnReload", 5f);
            Assert.Equal(weapon.ClipSize, weapon.CurrentAmmo);
        }
        Assert.NotNull(player.weaponManager.weaponsThirdPerson["P26"].GetComponent<machinegunThirdPerson>());
        Assert.NotNull(player.weaponManager.weaponsThirdPerson["SpecialTsKIBS00SVU"].GetComponent<sniperThirdPerson>());
        sluggerThirdPerson shotgun = player.weaponManager.weaponsThirdPerson["Remington"].GetComponent<sluggerThirdPerson>();
        Assert.Equal(shotgun.spreadNormal, shotgun.GetComponentInChildren<raycastfire>().inaccuracy);
    }

    // The RPG's rocket flies and explodes on the target; the crossbow's arrow flies and hits it.
    [Fact]
    public void RocketAndArrowFlyAndHit()
    {
        PlayerManager player = StartMatch(out PlayerManager enemy);
        foreach (string launcher in new[] { "RPG", "Crossbow" })
        {
            player.weaponManager.OnWeaponRequested(launcher);
            EngineLoop.RunSeconds(1f);
            enemy.transform.position = player.transform.position + player.transform.forward * 8f;
            Press("CnFire", 0.05f);
            Assert.NotNull(launcher == "RPG" ? (Object)Live<rocket>() : Live<arrow>());
            EngineLoop.RunSeconds(0.5f);
            Assert.True(enemy.playerHealth.Health < 100f, launcher);
            enemy.transform.position = player.transform.position - player.transform.forward * 20f;
            Revive(enemy);
            EngineLoop.RunSeconds(1f);
        }
    }

    // The first rocket out of its pool flies where the player, turned sideways on the look pad, aims.
    [Fact]
    public void FirstRocketFliesWhereThePlayerAims()
    {
        PlayerManager player = StartMatch(out PlayerManager _);
        player.weaponManager.OnWeaponRequested("RPG");
        CnInputManager.SetAxis("CnHorizontal1", 1f);
        EngineLoop.RunSeconds(0.375f);
        CnInputManager.SetAxis("CnHorizontal1", 0f);
        EngineLoop.RunSeconds(1f);
        Press("CnFire", 0f);
        Transform shot = Live<rocket>().transform;
        Vector3 from = shot.position;
        EngineLoop.RunSeconds(0.05f);
        Assert.True(Vector3.Dot((shot.position - from).normalized, player.transform.forward) > 0.9f);
    }

    // The RPG's one-rocket clip reloads from its reserve after the shot, and it fires again.
    [Fact]
    public void RpgReloadsFromItsReserveAndFiresAgain()
    {
        StartMatch(out PlayerManager _);
        InGamePlayUi hud = MainMenuManager.Instance.inGamePlayui;
        hud.NonLauncherWeaponButtonClicked("RPG");
        EngineLoop.RunSeconds(1f);
        Assert.Equal("1/5", hud.gunStatus.currentGunAmmoText.text);
        Press("CnFire", 1.5f);
        Assert.Equal("1/4", hud.gunStatus.currentGunAmmoText.text);
        Press("CnFire", 0.1f);
        Assert.Equal("0/4", hud.gunStatus.currentGunAmmoText.text);
    }

    // The shield's gun fires; the flashlight strikes within reach.
    [Fact]
    public void ShieldFiresAndFlashlightStrikes()
    {
        PlayerManager player = StartMatch(out PlayerManager enemy);
        player.weaponManager.OnWeaponRequested("Shield");
        EngineLoop.RunSeconds(1f);
        enemy.transform.position = player.transform.position + player.transform.forward * 5f;
        Assert.NotNull(player.weaponManager.currentWeapon.GetComponent<shieldThirdPerson>());
        Press("CnFire", 0.2f);
        Assert.True(enemy.playerHealth.Health < 100f);
        Revive(enemy);
        player.weaponManager.OnWeaponRequested("Flashlight");
        EngineLoop.RunSeconds(1f);
        enemy.transform.position = player.transform.position + player.transform.forward * 1.5f;
        Press("CnFire", 0.5f);
        Assert.True(enemy.playerHealth.Health < 100f);
    }

    // From the HUD, the frag grenade is thrown and its count drops on the HUD and in the save, the
    // pulse pistol fires and its count drops, the molotov's bottle is thrown and its count drops;
    // the flamethrower's flame burns while held, and its fuel drops.
    [Fact]
    public void ExplosivesAndFlamethrowerAreUsedAndCounted()
    {
        PlayerManager player = StartMatch(out PlayerManager _);
        InGamePlayUi hud = MainMenuManager.Instance.inGamePlayui;
        int saved = DataManager.Instance.Gamedata.ammoCount["FragGrenade"];
        hud.NonLauncherWeaponButtonClicked("FragGrenade");
        EngineLoop.RunSeconds(1f);
        Press("CnFire", 0.1f);
        Assert.NotNull(Live<grenade>());
        Assert.Equal("4", hud.fragGranadeText.text);
        Assert.Equal(saved - 1, DataManager.Instance.Gamedata.ammoCount["FragGrenade"]);
        hud.NonLauncherWeaponButtonClicked("PulsePistol");
        EngineLoop.RunSeconds(1f);
        Press("CnFire", 0.5f);
        Assert.Equal("1", hud.pulsepistolText.text);
        hud.NonLauncherWeaponButtonClicked("Molotov");
        EngineLoop.RunSeconds(1f);
        Assert.Equal("1/2", hud.gunStatus.currentGunAmmoText.text);
        Press("CnFire", 0.1f);
        Assert.NotNull(Live<molotovcocktail>());
        Assert.Equal("0/2", hud.gunStatus.currentGunAmmoText.text);
        EngineLoop.RunSeconds(2f);
        player.weaponManager.OnWeaponRequested("FlamerThrower");
        EngineLoop.RunSeconds(1f);
        Assert.Equal("100/300", hud.gunStatus.currentGunAmmoText.text);
        CnInputManager.SetButton("CnFire", true);
        EngineLoop.RunSeconds(0.5f);
        Assert.True(player.weaponManager.currentWeapon.GetComponentInChildren<flamedamage>().damageCollider.enabled);
        CnInputManager.SetButton("CnFire", false);
        EngineLoop.RunSeconds(0.1f);
        Assert.Equal("95/300", hud.gunStatus.currentGunAmmoText.text);
    }

    // A grenade limit used up in one life comes back after the player respawns.
    [Fact]
    public void UsedUpGrenadeLimitComesBackAfterRespawn()
    {
        System.IO.File.WriteAllText(System.IO.Path.Combine(Application.persistentDataPath, "firebase.json"), "{\"remoteConfig\":{\"maxGrenade\":\"1\"}}");
        PlayerManager player = StartMatch(out PlayerManager enemy);
        int saved = DataManager.Instance.Gamedata.ammoCount["FragGrenade"];
        for (int life = 1; life <= 2; life++)
        {
            player.weaponManager.OnWeaponRequested("FragGrenade");
            EngineLoop.RunSeconds(1f);
            Press("CnFire", 2f);
            Press("CnFire", 2f);
            Assert.Equal(saved - life, DataManager.Instance.Gamedata.ammoCount["FragGrenade"]);
            player.Damage(new DamageParameters { damage = 2000f, originalSource = enemy.transform, sourceId = 0 });
            EngineLoop.RunSeconds(3f);
            MainMenuManager.Instance.inGamePlayui.respawningUiPanel.RespawnButtonPressed();
            EngineLoop.RunSeconds(2f);
        }
    }

    // Switching back to a gun already taken out shows that gun's ammo.
    [Fact]
    public void SwitchingBackShowsTheGunsAmmo()
    {
        PlayerManager player = StartMatch(out PlayerManager _);
        Press("CnFire", 0.5f);
        string p26 = MainMenuManager.Instance.inGamePlayui.gunStatus.currentGunAmmoText.text;
        player.weaponManager.OnWeaponRequested("Glock19");
        EngineLoop.RunSeconds(1f);
        Assert.NotEqual(p26, MainMenuManager.Instance.inGamePlayui.gunStatus.currentGunAmmoText.text);
        player.weaponManager.OnWeaponRequested("P26");
        EngineLoop.RunSeconds(1f);
        Assert.Equal(p26, MainMenuManager.Instance.inGamePlayui.gunStatus.currentGunAmmoText.text);
    }
}
