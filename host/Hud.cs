// The match's Hud part, built in code. In the main menu's UI, which holds the HUD (InGamePlayUi): the gun
// status panel's button (the player taps it to switch guns), the kill feed and the respawn screen with
// its own feed. In each level: the kill banners, the top view camera and the respawn screen's prices. In
// the tutorial: the walking steps' triggers and the 2x claim screen. On the player prefab: its own HUD
// and the aim detection (the detector looks for the players' aim targets, the laser for their bodies).
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using torrelio.ui.mazemilitia;
using Ixnenor.MazeMilitia.Gameplaycode;

public static class Hud
{
    public static void Register()
    {
        SceneManager.sceneLoaded -= Loaded;
        SceneManager.sceneLoaded += Loaded;
        Resources.AddPrefab("TutorialTwoXScreen", TwoXScreen);
    }

    static void Loaded(Scene scene, LoadSceneMode mode)
    {
        if (scene.name == "Mainmenu")
        {
            MainmenuObjects();
        }
        else if (scene.name == "TutorialScene")
        {
            TutorialObjects(UnityEngine.Object.FindObjectOfType<TutorialGamePlay>());
        }
        CameraManager cameras = UnityEngine.Object.FindObjectOfType<CameraManager>();
        if (cameras != null)
        {
            LevelObjects(cameras);
        }
    }

    // The mission-credit prices of the guns on the respawn screen, as each level's price table lists them.
    static readonly (string, int)[] MissionPrices =
    {
        ("P26", 2500), ("IWIX95", 3500), ("FlamerThrower", 5000), ("KrissVector", 3000), ("Saiga", 4000), ("Remington", 4500),
        ("M4Carbine", 5500), ("AKM", 6000), ("CQ16", 6500), ("SpecialTwinBarrel", 8000), ("SpecialTsKIBS00SVU", 9000),
        ("Glock19", 500), ("HK45", 1000), ("Special357Magnum", 2000)
    };

    // What every level's scene holds for the HUD: the kill banners shown over the match ("First Blood",
    // "Double Kill" ...), the top view camera (an orthographic camera high above, looking down; off until
    // the top view) and the respawn screen's price table.
    static void LevelObjects(CameraManager cameras)
    {
        InGameEvents events = new GameObject("InGameEvents").AddComponent<InGameEvents>();
        events.inGamePlayEvents = Piece<RectTransform>(events.gameObject, "Banner").gameObject;
        events.inGamePlayEvents.SetActive(false);
        events.inGamePlayEventImage = Piece<Image>(events.inGamePlayEvents, "Image");
        Piece<Text>(events.inGamePlayEventImage.gameObject, "Text");
        GameObject top = new GameObject("TopViewCamera");
        top.SetActive(false);
        TopViewCameraFollow follow = top.AddComponent<TopViewCameraFollow>();
        follow.camera2D = top.AddComponent<Camera>();
        follow.camera2D.orthographic = true;
        follow.audioListener = top.AddComponent<AudioListener>();
        top.transform.position = new Vector3(0f, follow.topViewCameraHeight, 0f);
        top.transform.eulerAngles = new Vector3(90f, 0f, 0f);
        cameras.playerCamera2D = follow;
        new GameObject("InGameMissionWeaponDataHolder").AddComponent<InGameMissionWeaponDataHolder>().missionDataHolderList =
            MissionPrices.Select(p => new MissionDataHolder { weaponName = p.Item1, missionUpgradeValue = p.Item2 }).ToList();
    }

    // The tutorial's way ahead of the player: the trigger of each walking step (the step's number;
    // 7, 9, 11 and 12 at the circles the steps point to), the camera button that ends the camera
    // step, and the 2x claim screen that closes the tutorial.
    static void TutorialObjects(TutorialGamePlay tutorial)
    {
        Vector3 start = tutorial.playerOflinePlayerSetup.spawnPoint.position;
        SpriteRenderer[] circles = { null, tutorial.circle1, tutorial.circle2, tutorial.circle3, tutorial.circle4 };
        int[] steps = { 6, 7, 9, 11, 12 };
        for (int i = 0; i < steps.Length; i++)
        {
            GameObject trigger = new GameObject("TutorialCollider" + steps[i]);
            trigger.transform.position = start + new Vector3(0f, 0f, 2f * (i + 1));
            BoxCollider box = trigger.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = new Vector3(6f, 6f, 0.5f);
            trigger.AddComponent<TutorialColliders>().numbers = steps[i];
            if (circles[i] != null)
            {
                circles[i].transform.position = trigger.transform.position;
                circles[i].gameObject.SetActive(false);
            }
        }
        tutorial.tutorial2xButtonScreen = Resources.Load<GameObject>("TutorialTwoXScreen");
        tutorial.cameraSwitchBtn.onClick.AddListener(tutorial.OnClickCameraChangeButton);
        tutorial.cameraSwitchBtn.onClick.AddListener(() => tutorial.TutorialSwitchCash(10));
    }

    // The main menu's HUD: the gun status panel's button, the kill feed (a part of the HUD, its row a
    // prefab), and the respawn screen's kill feed of its own (the HUD's and the respawn screen's feeds are
    // two panels).
    public static void MainmenuObjects()
    {
        InGamePlayUi hud = Scenes.Built<InGamePlayUi>();
        if (hud != null && hud.gunStatus != null && hud.gunStatus.GetComponent<Button>() == null)
        {
            hud.gunStatus.gameObject.AddComponent<Button>().onClick.AddListener(hud.gunStatus.GunStatusClicked);
        }
        InGameRespawn respawn = Scenes.Built<InGameRespawn>();
        if (hud != null && respawn != null && respawn.deadInformationPanelRespawn == hud.deadInformationPanel)
        {
            hud.deadInformationPanel.transform.SetParent(hud.transform, false);
            hud.deadInformationPanel.gameObject.SetActive(true);
            hud.deadInformationPanel.deadInformationPrefab.gameObject.SetActive(true);
            DeadInformationPanel feed = Scenes.Child<DeadInformationPanel>(respawn, "deadInformationPanelRespawn");
            feed.deadInformationPrefab = hud.deadInformationPanel.deadInformationPrefab;
            feed.containerTransform = new GameObject("containerTransform").transform;
            feed.containerTransform.SetParent(feed.transform, false);
            respawn.deadInformationPanelRespawn = feed;
            RespawnScreen(respawn, hud.respawningUiPanel);
        }
    }

    // The respawning panel's early-respawn button respawns the player. The respawn screen lies on that panel and
    // shows with it while the player is dead (the killer, its own kill feed and the scoreboard): a button per
    // primary and secondary gun (named after the gun; tapping it asks to buy it), the two category buttons (named
    // as their lists), the counts of the medkits and the two explosives, and the buy popup with its equip and
    // cancel buttons.
    static void RespawnScreen(InGameRespawn respawn, RespawningUIPanel panel)
    {
        panel.respawnButton.onClick.AddListener(panel.RespawnButtonPressed);
        respawn.transform.SetParent(panel.transform, false);
        respawn.gameObject.SetActive(true);
        foreach (var (list, category, button) in new[] { (respawn.primaryWeaponObject, WeaponCategory.Primary, respawn.primaryWeapons),
            (respawn.secondaryWeaponObject, WeaponCategory.Secondary, respawn.secondaryWeapons) })
        {
            list.name = button.name = category + "Weapons";
            button.onClick.AddListener(() => respawn.CategoryOpen(button));
            list.content = Scenes.Child<RectTransform>(list, "Content");
            foreach (WeaponUpgradeData weapon in WeaponUpgradeDataHolder.Instance.weaponUpgradeDataList.Where(w => w.weaponCategory == category))
            {
                Button gun = Scenes.Child<Button>(list.content, weapon.name);
                gun.gameObject.AddComponent<Image>();
                gun.onClick.AddListener(() => respawn.OnGunBuyClick(gun));
            }
        }
        respawn.explosiveValuesText = new[] { "MedKit", "FragGrenade", "RemoteC4" }.Select(name => Scenes.Child<Text>(respawn, name)).ToArray();
        respawn.minusAnimationText.gameObject.SetActive(false);
        respawn.buyPopup.SetActive(false);
        Scenes.Child<Button>(respawn.buyPopup.transform, "Equip").onClick.AddListener(respawn.OnEquipButtonClicked);
        Scenes.Child<Button>(respawn.buyPopup.transform, "Cancel").onClick.AddListener(respawn.OnCancelButtonClicked);
    }

    // The local player's own HUD: target indicator, damage arrows, kill reward, crosshair (four arms),
    // damage arrows (a pooled arrow image), reload indicator and clip indicator (two rotating halves), the rest filled as the prefab's references.
    static PlayerUiManager PlayerUi(GameObject root)
    {
        GameObject ui = new GameObject("PlayerUi");
        ui.transform.SetParent(root.transform, false);
        PlayerUiManager manager = ui.AddComponent<PlayerUiManager>();
        manager.crosshairController = Piece<CrosshairController>(ui, "Crosshair");
        manager.crosshairController.crossHairTransforms = new RectTransform[4];
        for (int i = 0; i < 4; i++)
        {
            manager.crosshairController.crossHairTransforms[i] = Piece<RectTransform>(manager.crosshairController.gameObject, "Arm" + i);
        }
        manager.gunClipIndicator = Piece<GunClipIndicator>(ui, "GunClipIndicator");
        manager.gunClipIndicator.transformsToRotate = new Transform[]
        {
            Piece<Transform>(manager.gunClipIndicator.gameObject, "Half0"), Piece<Transform>(manager.gunClipIndicator.gameObject, "Half1")
        };
        manager.playerIndicator = Piece<PlayerIndicatorCanvas>(ui, "PlayerIndicator");
        manager.playerIndicator.gameObject.SetActive(false);
        manager.damageHud = Piece<DamageHUD>(ui, "DamageHud");
        manager.damageHud.referenceImage = Piece<RectTransform>(manager.damageHud.gameObject, "DamageArrow").gameObject;
        manager.damageHud.referenceImage.SetActive(false);
        Piece<Image>(manager.damageHud.referenceImage, "Arrow");
        Gameplay.Fill(ui.transform, root, 0);
        return manager;
    }

    static T Piece<T>(GameObject parent, string name) where T : Component
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent.transform, false);
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    // The tutorial's closing screen over the scoreboard: a panel with its 2x claim button.
    static GameObject TwoXScreen()
    {
        GameObject screen = new GameObject("TutorialTwoXScreen", typeof(RectTransform));
        GameObject panel = new GameObject("Panel", typeof(RectTransform));
        panel.transform.SetParent(screen.transform, false);
        GameObject button = new GameObject("TwoXClaimButton", typeof(RectTransform), typeof(Image), typeof(Button));
        button.transform.SetParent(panel.transform, false);
        return screen;
    }

    // The detector's ray looks for aim targets and the laser for bodies; the body is kinematic,
    // so a hit on a player's part names the player.
    internal static GameObject Aiming(GameObject root)
    {
        root.GetComponent<PlayerDetector>().mask = LayerMask.GetMask("PlayerDetector");
        root.GetComponent<LaserBeam>().maskForOpponentDetectingRaycast = LayerMask.GetMask("Body");
        PlayerManager player = root.GetComponent<PlayerManager>();
        if (player.playerUiManager == null)
        {
            player.playerUiManager = PlayerUi(root);
        }
        if (root.GetComponent<Rigidbody>() == null)
        {
            root.AddComponent<Rigidbody>().isKinematic = true;
        }
        return root;
    }
}
