using System.Linq;
using CnControls;
using Ixnenor.MazeMilitia.Gameplaycode;
using torrelio.ui.mazemilitia;
using UnityEngine;
using Xunit;

// The in-match HUD and cameras of the offline match ("corridors") and the tutorial.
public class HudTests : GameTest
{
    static PlayerManager StartMatch(bool proPack = false, System.Action atLoad = null)
    {
        return GameplayTests.StartMatch(atLoad,
            () => torrelio.ui.mazemilitia.DataManager.Instance.Gamedata.playerProfile.hasPropackPurchased = proPack);
    }

    static void Press(string button, float seconds)
    {
        GameplayTests.Press(button, seconds);
    }

    // The HUD's camera button cycles first person → third person → top view → first person, with one
    // camera on in each: the first-person one, the third-person one, the level's top view camera.
    [Fact]
    public void CameraButtonCyclesTheViews()
    {
        PlayerManager player = StartMatch();
        InGamePlayUi hud = MainMenuManager.Instance.inGamePlayui;
        Camera[] cameras = { player.fpsCamera.playerCamera, player.thirdPersonCamera.playerCamera, CameraManager.Instance.playerCamera2D.camera2D };
        Assert.Equal(CameraMode.FPS, CameraManager.Instance.cameraMode);
        foreach (CameraMode mode in new[] { CameraMode.ThirdPerson, CameraMode.TopView, CameraMode.FPS })
        {
            hud.OnChangeCameraViewButtonClicked();
            EngineLoop.RunSeconds(0.5f);
            Assert.Equal(mode, CameraManager.Instance.cameraMode);
            Assert.Equal(new[] { cameras[(int)mode] }, cameras.Where(c => c.enabled && c.gameObject.activeInHierarchy));
        }
    }

    // The HUD shows the gun's clip and reserve as the player fires, and the health and a damage arrow
    // after a hit.
    [Fact]
    public void HudShowsAmmoAndHealth()
    {
        PlayerManager player = StartMatch();
        GunStatusShower gunStatus = MainMenuManager.Instance.inGamePlayui.gunStatus;
        Press("CnFire", 0.5f);
        WeaponCommonProperties gun = player.weaponManager.currentWeapon;
        Assert.True(gun.CurrentAmmo < gun.ClipSize);
        Assert.Equal(gun.CurrentAmmo + "/" + gun.TotalAmmo, gunStatus.currentGunAmmoText.text);
        player.Damage(new DamageParameters { damage = 300f, originalSource = new GameObject("Attacker").transform, damageType = DamageParameters.DamageType.bullet });
        EngineLoop.Step();
        Assert.Single(player.playerUiManager.damageHud.attackers);
        Assert.True(player.playerHealth.Health < 100f);
        Assert.Equal(Utility.RoundToNearestInt(player.playerHealth.Health).ToString(), MainMenuManager.Instance.inGamePlayui.healthValues.text);
    }

    // Tapping the HUD's gun status switches to the other gun of the weapon set, and shows its ammo.
    [Fact]
    public void GunStatusButtonSwitchesTheGun()
    {
        PlayerManager player = StartMatch();
        GunStatusShower gunStatus = MainMenuManager.Instance.inGamePlayui.gunStatus;
        gunStatus.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        EngineLoop.RunSeconds(1f);
        Assert.Equal("Glock19", player.weaponManager.currentWeaponName);
        WeaponCommonProperties gun = player.weaponManager.currentWeapon;
        Assert.Equal(gun.CurrentAmmo + "/" + gun.TotalAmmo, gunStatus.currentGunAmmoText.text);
    }

    // A dead player's respawn panel steps the spectator camera through the living players, and back.
    [Fact]
    public void DeadPlayerSpectatesTheOthers()
    {
        PlayerManager player = StartMatch();
        PlayerManager bot = null;
        for (int i = 1; i <= 2; i++)
        {
            bot = Object.Instantiate(PrefabManager.Instance.GetAIPlayerPrefab());
            bot.playerId.Mediator.Id = i;
        }
        EngineLoop.RunSeconds(1f);
        Kill(player, bot);
        Assert.False(player.IsAlive());
        RespawningUIPanel panel = MainMenuManager.Instance.inGamePlayui.respawningUiPanel;
        panel.OnNextPlayerForSpectatorCameraButtonClicked();
        PlayerManager first = CameraManager.Instance.GetSpectatorTarget();
        panel.OnNextPlayerForSpectatorCameraButtonClicked();
        PlayerManager second = CameraManager.Instance.GetSpectatorTarget();
        Assert.NotEqual(player, first);
        Assert.NotEqual(first, second);
        panel.OnPrevPlayerForSpectatorCameraButtonClicked();
        Assert.Equal(first, CameraManager.Instance.GetSpectatorTarget());
    }

    // A player with the Pro-Pack starts the match with full kevlar, shown on the HUD, and sees landmines.
    [Fact]
    public void ProPackGivesKevlarInTheMatch()
    {
        PlayerManager player = StartMatch(true);
        Assert.True(player.propackEffector.IsProPackAvailable());
        Assert.Equal(100f, player.playerHealth.KevlarHealth);
        Assert.Equal("100", MainMenuManager.Instance.inGamePlayui.kevlarHealthValue.text);
        Assert.NotEqual(0, player.fpsCamera.playerCamera.cullingMask & LayerMask.GetMask("Landmine"));
    }

    // A kill shows in the HUD's kill feed: the shooter, the victim and the gun.
    [Fact]
    public void KillShowsInTheKillFeed()
    {
        PlayerManager bot = null;
        PlayerManager player = StartMatch(false, () =>
        {
            bot = Object.Instantiate(PrefabManager.Instance.GetAIPlayerPrefab());
            bot.playerId.Mediator.Id = 1;
        });
        DeadInformationPanel feed = MainMenuManager.Instance.inGamePlayui.deadInformationPanel;
        Kill(bot, player);
        Assert.Equal(1, feed.containerTransform.childCount);
        DeadInformation entry = feed.containerTransform.GetChild(0).GetComponent<DeadInformation>();
        Assert.Equal(player.playerId.PlayerName.Split(null)[0], entry.shooterPlayerNameText.text);
        Assert.Equal("Bot", entry.victimPlayerNameText.text);
    }

    static void Kill(PlayerManager target, PlayerManager by)
    {
        target.Damage(new DamageParameters { damage = 100000f, originalSource = by.transform, damageType = DamageParameters.DamageType.bullet });
        EngineLoop.RunSeconds(1f);
    }

    // Walks the player ahead until the tutorial shows what the next step needs.
    static void WalkUntil(System.Func<bool> reached)
    {
        CnInputManager.SetAxis("CnVertical", 1f);
        for (int i = 0; i < 500 && !reached(); i++)
        {
            EngineLoop.Step();
        }
        CnInputManager.SetAxis("CnVertical", 0f);
        Assert.True(reached());
    }

    // The tutorial after the hand-over: turning to bot 1 (the aim detector finds it, the indicator over
    // it shows its name, the auto fire kills it), aiming at bot 2 and killing it move the steps on, then
    // walking to the circles,
    // picking up the AKM, the camera step, the last kill,
    // the scoreboard's 2x claim and the name popup, back to the main menu with the tutorial done.
    [Fact]
    public void TutorialStepsRunToTheMainMenu()
    {
        BootToMainMenu();
        EngineLoop.RunSeconds(15f);
        TutorialGamePlay tutorial = Live<TutorialGamePlay>();
        PlayerManager player = tutorial.playerOflinePlayerSetup.player;
        Transform laser = player.weaponManager.laserBeam.Line;
        Assert.Equal(1, TutorialManager.Instance.tutorialStepNumber);
        Vector3 way = tutorial.targetPlayer[0].transform.position - player.transform.position;
        float angle = Mathf.DeltaAngle(player.transform.eulerAngles.y, Mathf.Atan2(way.x, way.z) * Mathf.Rad2Deg);
        CnInputManager.SetAxis("CnHorizontal1", Mathf.Sign(angle));
        EngineLoop.RunSeconds(Mathf.Abs(angle) / 240f);
        CnInputManager.SetAxis("CnHorizontal1", 0f);
        EngineLoop.RunSeconds(1f);
        Assert.Equal(2, TutorialManager.Instance.tutorialStepNumber);
        Assert.True(GameManager.Instance.AutoFireOn);
        PlayerIndicatorCanvas indicator = player.playerUiManager.playerIndicator;
        Assert.True(indicator.gameObject.activeSelf);
        Assert.Equal(tutorial.targetPlayer[0].playerId.PlayerName, indicator.playerName.text);
        EngineLoop.RunSeconds(8f);
        Assert.Equal(3, TutorialManager.Instance.tutorialStepNumber);
        tutorial.targetPlayer[1].transform.position = laser.position + laser.forward * 26f;
        EngineLoop.RunSeconds(1f);
        Assert.Equal(4, TutorialManager.Instance.tutorialStepNumber);
        Kill(tutorial.targetPlayer[1], player);
        Assert.True(tutorial.circle1.gameObject.activeSelf);

        WalkUntil(() => tutorial.gunPickupMenu.activeSelf);
        tutorial.PickupGun();
        EngineLoop.RunSeconds(1f);
        Assert.Equal("AKM", player.weaponManager.currentWeaponName);
        WalkUntil(() => tutorial.cameraSwitchBtn.gameObject.activeSelf);
        tutorial.cameraSwitchBtn.onClick.Invoke();
        EngineLoop.RunSeconds(1f);
        Assert.Equal(CameraMode.ThirdPerson, CameraManager.Instance.cameraMode);
        WalkUntil(() => tutorial.circle4.gameObject.activeSelf);
        WalkUntil(() => !tutorial.circle4.gameObject.activeSelf);
        Kill(tutorial.targetPlayer[3], player);
        EngineLoop.RunSeconds(10f);
        Assert.True(MainMenuManager.Instance.scoreboardPanel.gameObject.activeSelf);

        GameObject.Find("TutorialTwoXScreen(Clone)").GetComponentInChildren<UnityEngine.UI.Button>().onClick.Invoke();
        EngineLoop.RunSeconds(1f);
        Assert.True(MainMenuManager.Instance.enternamePopup.gameObject.activeSelf);
        MainMenuManager.Instance.enternamePopup.okBtn.onClick.Invoke();
        EngineLoop.RunSeconds(6f);
        Assert.Equal(1, PlayerPrefs.GetInt("Tutorial"));
        Assert.Equal("Mainmenu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }
}
