// The prefabs and play scenes that the game loads by name, built in code: the player prefab that
// Weapons registers (Resources "PlayerPrefab"), the gun models its weapons load ("<gun>Prefab", "<gun>PrefabFPS") and
// the offline play scenes "corridors" and "TutorialScene". Art is blank: cameras, animators and
// colliders with no meshes.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using PathologicalGames;
using CnControls;
using Ixnenor.MazeMilitia.Gameplaycode;

public static class Gameplay
{
    // The guns a weapon set can hold (primary and secondary), as the weapon data lists them.
    static readonly List<string> Guns = new List<string>();
    // Inspector references left empty on the prefab: the game checks them for null or sets them.
    static readonly Type[] Unset = { typeof(PlayerUiManager), typeof(GunData) };
    static readonly string[] UnsetFields = { "_myLastKiller", "scope", "temp" };

    public static void Register()
    {
        Guns.Clear();
        foreach (torrelio.ui.mazemilitia.WeaponUpgradeData data in torrelio.ui.mazemilitia.WeaponUpgradeDataHolder.Instance.weaponUpgradeDataList)
        {
            if (data.weaponCategory == torrelio.ui.mazemilitia.WeaponCategory.Primary || data.weaponCategory == torrelio.ui.mazemilitia.WeaponCategory.Secondary)
            {
                Guns.Add(data.name);
            }
        }
        foreach (string gun in Guns)
        {
            Resources.AddPrefab(gun + "Prefab", () => Weapons.GunModel(gun, false));
            Resources.AddPrefab(gun + "PrefabFPS", () => Weapons.GunModel(gun, true));
        }
        SceneManager.AddScene("corridors", Corridors);
        SceneManager.AddScene("TutorialScene", Tutorial);
    }

    // The offline match: the level's managers (the game mode's rules among them), its spawn points,
    // floor and exit gate, the pools, the offline player spawner and the enemies.
    static void Corridors()
    {
        Level("corridors", false);
        Enemies();
    }

    // The enemy manager with its way points, and the "Enemy" pool's soldier: a nav mesh agent with its
    // sight (a trigger sphere), its body (the collider its health switches off) and a gun firing bullets.
    static void Enemies()
    {
        GameObject bullet = new GameObject("EnemyBullet");
        bullet.SetActive(false);
        bullet.tag = "Enemy";
        bullet.AddComponent<SphereCollider>().radius = 0.1f;
        bullet.AddComponent<Rigidbody>().useGravity = false;
        Bullet shot = bullet.AddComponent<Bullet>();
        shot.Speed = shot.SpeedMax = 20f;
        shot.trail = bullet.AddComponent<TrailRenderer>();
        bullet.AddComponent<BulletDamage>();

        GameObject soldier = new GameObject("Enemy");
        soldier.SetActive(false);
        soldier.tag = "Enemy";
        soldier.AddComponent<UnityEngine.AI.NavMeshAgent>().stoppingDistance = 0.5f;
        SphereCollider sight = soldier.AddComponent<SphereCollider>();
        sight.isTrigger = true;
        sight.radius = 20f;
        soldier.AddComponent<EnemySight>();
        EnemyAI ai = soldier.AddComponent<EnemyAI>();
        soldier.AddComponent<EnemyHealth>().trigger = soldier.AddComponent<CapsuleCollider>();
        ai.gun = Scenes.Child<BasicLauncherWeapon>(soldier.transform, "Gun");
        ai.gun.transform.localPosition = new Vector3(0f, 0.5f, 0.8f);
        ai.gun.MissileOuter = ai.gun.ShellOuter = new Transform[0];
        ai.gun.Missile = bullet;
        ai.gun.weaponDamage = 30;
        ai.gun.FireRate = 0.5f;
        SpawnPool pool = PoolManager.Pools["Enemy"];
        pool.dontReparent = true;
        pool.CreatePrefabPool(new PrefabPool(soldier.transform));

        EnemyManager manager = new GameObject("EnemyManager").AddComponent<EnemyManager>();
        manager.wayPoints = Scenes.Child<Transform>(manager.transform, "WayPoints");
        foreach (Vector3 point in new[] { new Vector3(-30f, 1f, 70f), new Vector3(30f, 1f, 70f), new Vector3(0f, 1f, 80f), new Vector3(-30f, 1f, 90f), new Vector3(30f, 1f, 90f) })
        {
            Scenes.Child<Transform>(manager.wayPoints, "WayPoint").position = point;
        }
    }

    // The first match of a new player: the level with four AI targets ahead, the tutorial's steps
    // (blank panels) and its cinematic camera, which hands the tutorial on.
    static void Tutorial()
    {
        OfflinePlayerSetup setup = Level("TutorialScene", true);
        GameObject go = new GameObject("Tutorial");
        go.SetActive(false);
        torrelio.ui.mazemilitia.TutorialGamePlay tutorial = go.AddComponent<torrelio.ui.mazemilitia.TutorialGamePlay>();
        tutorial.playerOflinePlayerSetup = setup;
        tutorial.enemySpawnPoint = new Transform[4];
        for (int i = 0; i < tutorial.enemySpawnPoint.Length; i++)
        {
            tutorial.enemySpawnPoint[i] = Scenes.Child<Transform>(go.transform, "EnemySpawnPoint" + i);
            tutorial.enemySpawnPoint[i].position = setup.spawnPoint.position + new Vector3(4f * i - 6f, 0f, 15f);
        }
        tutorial.tutorialSteps = new CanvasGroup[12];
        for (int i = 0; i < tutorial.tutorialSteps.Length; i++)
        {
            tutorial.tutorialSteps[i] = Scenes.Child<CanvasGroup>(go.transform, "Step" + i);
        }
        go.AddComponent<torrelio.ui.mazemilitia.TutorialManager>().tutorialGamePlay = tutorial;
        Fill(go.transform, go, 0);
        go.SetActive(true);
    }

    static OfflinePlayerSetup Level(string name, bool tutorial)
    {
        List<GameObject> objects = new List<GameObject>();
        Maze maze = Level(name, 4, new Vector3(0f, 0f, 10f), 10f, objects);
        // the game mode's match events, wired to the kept main menu UI
        objects.First(go => go.GetComponent<GameModeManager>() != null).AddComponent<GameModeInjector>();
        objects.Add(Gate(name).gameObject);
        GameManager game = Object("GameManager", objects).AddComponent<GameManager>();
        game.maze = maze;
        game.gameObject.AddComponent<GameManagerEventRegister>();
        game.minimap = Object("MiniMap", objects).AddComponent<bl_MiniMap>();
        Object("TouchControls", objects).AddComponent<TouchControls>();
        // each scene has its screen fader (it is not kept across scenes)
        torrelio.ui.mazemilitia.ScreenFader fader = Object("ScreenFader", objects).AddComponent<torrelio.ui.mazemilitia.ScreenFader>();
        fader.fadeInOutImage = Scenes.Child<UnityEngine.UI.Image>(fader.transform, "FadeImage");
        OfflinePlayerSetup setup = Object("OfflinePlayerSetup", objects).AddComponent<OfflinePlayerSetup>();
        setup.spawnPoint = maze.spawnPointsParent.GetChild(0);
        setup.isTutorial = tutorial;
        foreach (GameObject go in objects)
        {
            go.SetActive(true);
        }
        MatchUi();
        return setup;
    }

    // The in-match HUD and scoreboard are the main menu's, kept across scenes: the parts of them the
    // match uses, completed once, when the first match is built.
    static void MatchUi()
    {
        torrelio.ui.mazemilitia.MainMenuManager menu = torrelio.ui.mazemilitia.MainMenuManager.Instance;
        if (menu == null)
        {
            return;
        }
        // the gun status is a button; the end-of-round scoreboard fades between its score and reward pages
        Ensure<UnityEngine.UI.Button>(menu.inGamePlayui.gunStatus.gameObject);
        Ensure<CanvasGroup>(menu.scoreboardPanel.scoreboardPanel);
        Ensure<CanvasGroup>(menu.scoreboardPanel.rewardPanel.gameObject);
        // the reward page flashes in its XP, gold and cash
        torrelio.ui.mazemilitia.RewardPanel rewards = menu.scoreboardPanel.rewardPanel;
        if (rewards.animations != null && rewards.animations.Length > 0)
        {
            return;
        }
        rewards.animations = new[] { rewards.xpText, rewards.goldText, rewards.cashText }.Select(text =>
        {
            torrelio.ui.mazemilitia.FlashAnimation flash = Scenes.Child<torrelio.ui.mazemilitia.FlashAnimation>(text.transform, "Flash");
            flash.callOnEnable = false;
            flash.obj = text.rectTransform;
            flash.flashImage = flash.gameObject.AddComponent<UnityEngine.UI.Image>();
            return flash;
        }).ToArray();
    }

    static void Ensure<T>(GameObject go) where T : Component
    {
        if (go.GetComponent<T>() == null)
        {
            go.AddComponent<T>();
        }
    }

    // The exit gate: a trigger the player crosses to win the round, with its doors behind it. Each
    // maze has one of the gate kinds (the offline and tutorial mazes the swinging door; the LAN and
    // online mazes, by their number, a slide, double slide, double push or swinging door).
    internal static GateController Gate(string mazeName)
    {
        GameObject gate = new GameObject("Gate");
        gate.SetActive(false);
        gate.tag = "Gate";
        gate.transform.position = new Vector3(30f, 1f, 20f);
        BoxCollider entry = gate.AddComponent<BoxCollider>();
        entry.isTrigger = true;
        entry.size = new Vector3(6f, 4f, 2f);
        GateController gateController = gate.AddComponent<GateController>();
        gateController.timeToOpen = 1f;
        com.ixnenor.mazemilitia.MazeType maze;
        if (Enum.TryParse(mazeName.Replace("Maze", ""), true, out maze))
        {
            gateController.gateType = (GateController.GateType)((int)maze % 4);
        }
        gateController.gateDoors = Scenes.Child<Transform>(gate.transform, "Doors");
        gateController.gateDoors.localPosition = new Vector3(0f, 0f, 3f);
        if (gateController.gateType == GateController.GateType.Simple || gateController.gateType == GateController.GateType.SingleSlide)
        {
            gateController.gateDoors.gameObject.AddComponent<BoxCollider>().size = new Vector3(6f, 4f, 0.2f);
            return gateController;
        }
        gateController.leftDoor = Scenes.Child<Transform>(gateController.gateDoors, "LeftDoor");
        gateController.leftDoor.localPosition = new Vector3(-1.5f, 0f, 0f);
        gateController.leftDoor.gameObject.AddComponent<BoxCollider>().size = new Vector3(3f, 4f, 0.2f);
        gateController.rightDoor = Scenes.Child<Transform>(gateController.gateDoors, "RightDoor");
        gateController.rightDoor.localPosition = new Vector3(1.5f, 0f, 0f);
        gateController.rightDoor.gameObject.AddComponent<BoxCollider>().size = new Vector3(3f, 4f, 0.2f);
        return gateController;
    }

    // The objects every play scene of a maze holds, added to objects inactive: the floor (its top at
    // height 0), the maze with its numbered spawn points (spacing apart), the level's managers (the game
    // mode's rules among them) and the pools.
    internal static Maze Level(string mazeName, int spawnPoints, Vector3 spacing, float floorDepth, List<GameObject> objects)
    {
        GameObject floor = Object("Floor", objects);
        floor.AddComponent<BoxCollider>().size = new Vector3(200f, floorDepth, 200f);
        floor.transform.position = new Vector3(0f, -floorDepth / 2f, 0f);
        Maze maze = Object("Maze", objects).AddComponent<Maze>();
        maze.mazeName = mazeName;
        SpawnPoints(maze, spawnPoints, spacing);
        Object("MazeManager", objects).AddComponent<MazeManager>();
        Object("GameModeManager", objects).AddComponent<GameModeManager>();
        Object("CameraManager", objects).AddComponent<CameraManager>();
        Object("GunPrefabManager", objects).AddComponent<GunPrefabManager>();
        Object("AudioListenerInstance", objects).AddComponent<AudioListenerInstance>();
        foreach (string pool in new[] { "Bullet", "Enemy" })
        {
            Object(pool, objects).AddComponent<SpawnPool>();
        }
        return maze;
    }

    // The maze's spawn points "1".."count", 2 above the ground, each spacing further from the maze.
    internal static void SpawnPoints(Maze maze, int count, Vector3 spacing)
    {
        maze.spawnPointsParent = new GameObject("SpawnPoints").transform;
        maze.spawnPointsParent.SetParent(maze.transform, false);
        for (int i = 1; i <= count; i++)
        {
            Transform point = new GameObject(i.ToString()).transform;
            point.SetParent(maze.spawnPointsParent, false);
            point.localPosition = new Vector3(0f, 2f, 0f) + spacing * i;
        }
    }

    internal static GameObject Object(string name, List<GameObject> objects)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        objects.Add(go);
        return go;
    }

    // The player: the root scripts, a first-person character (camera and guns) and a third-person
    // one (animator, camera and guns), a body collider, then every other reference filled.
    internal static GameObject Player()
    {
        GameObject root = new GameObject("PlayerPrefab");
        root.tag = "Player";
        root.AddComponent<CharacterController>();
        root.AddComponent<PlayerManager>();
        foreach (Type type in new[] { typeof(PlayerId), typeof(PlayerHealth), typeof(PlayerAnimationController), typeof(PropackEffector),
            typeof(PlayerConfig), typeof(PlayerBoneColliderManager), typeof(EventRegister), typeof(TransformSync), typeof(WeaponsInputTrigger),
            typeof(playercontroller), typeof(WeaponManager), typeof(weaponselector), typeof(PlayerViewManager), typeof(Shooter),
            typeof(BasicLauncherShooter), typeof(PlayerRotation), typeof(PlayerInjector), typeof(PlayerHighlighter), typeof(PlayerDetector), typeof(LaserBeam) })
        {
            root.AddComponent(type);
        }
        PlayerManager player = root.GetComponent<PlayerManager>();

        GameObject fps = Scenes.Child<GameObject>(root.transform, "FPSCharacter");
        Camera fpsCamera = Scenes.Child<Camera>(fps.transform, "FPSCamera");
        fpsCamera.gameObject.AddComponent<CameraController>().playerCamera = fpsCamera;
        CharacterReferences fpsReferences = fps.AddComponent<CharacterReferences>();
        fpsReferences.cameraTransform = fpsCamera.transform;

        GameObject third = Scenes.Child<GameObject>(root.transform, "ThirdPersonCharacter");
        third.SetActive(false);
        Animator animator = third.AddComponent<Animator>();
        animator.Play("ChestLayer.trooperAim", 1);
        third.AddComponent<ThirdPersonAnimationController>().animator = animator;
        Camera thirdCamera = Scenes.Child<Camera>(third.transform, "ThirdPersonCamera");
        thirdCamera.gameObject.AddComponent<CameraController>().playerCamera = thirdCamera;

        player.fpsCamera = fpsCamera.GetComponent<CameraController>();
        player.thirdPersonCamera = thirdCamera.GetComponent<CameraController>();
        PlayerViewManager view = root.GetComponent<PlayerViewManager>();
        view.fpsCharacter = fps;
        view.thirdPersonCharacter = third;
        view._thirdPersonAnimationController = third.GetComponent<ThirdPersonAnimationController>();
        view.capsuleCollider = root.AddComponent<CapsuleCollider>();

        GameObject body = Scenes.Child<GameObject>(root.transform, "Body");
        body.AddComponent<CapsuleCollider>();
        root.GetComponent<PlayerBoneColliderManager>().boneColliders.Add(body.GetComponent<Collider>());
        // the ragdoll the body falls as when the player dies: one bone of the third-person model
        RagdollController ragdoll = third.AddComponent<RagdollController>();
        ragdoll.myAnimator = animator;
        ragdoll.disableOnAwake = true;
        GameObject hips = Scenes.Child<GameObject>(third.transform, "Hips");
        ragdoll.ragdollColliders.Add(hips.AddComponent<SphereCollider>());
        ragdoll.bodies.Add(hips.AddComponent<Rigidbody>());
        player.ragdollController = ragdoll;
        Outfits(root.GetComponent<PlayerConfig>(), third.transform);
        // the box other players aim at: the upper body, which the local player's eye (its camera at the
        // root, raised by the local player's scale ×1.8) meets on a level look
        player.aimTarget = Scenes.Child<Transform>(root.transform, "AimTarget");
        player.aimTarget.localPosition = new Vector3(0f, 0.5f, 0f);
        player.aimTarget.gameObject.AddComponent<BoxCollider>();
        // the weapon detector: a trigger on the WeaponDetector layer that meets a dead player's body; it
        // reaches past the player's own body (radius 0.5), as a body the player walks up to stops it flush
        GameObject detector = Scenes.Child<GameObject>(root.transform, "playerCollisionResponse");
        detector.layer = LayerMask.NameToLayer("WeaponDetector");
        SphereCollider reach = detector.AddComponent<SphereCollider>();
        reach.isTrigger = true;
        reach.radius = 1f;
        player.playerCollisionResponse = detector.AddComponent<PlayerCollisionResponse>();
        // the crosshair, on the player's screen overlay canvas
        GameObject overlay = Scenes.Child<GameObject>(root.transform, "Overlay");
        overlay.AddComponent<ScreenOverlay>();
        root.GetComponent<LaserBeam>().crossHairRectTransform = (RectTransform)new GameObject("CrossHair", typeof(RectTransform)).transform;
        root.GetComponent<LaserBeam>().crossHairRectTransform.SetParent(overlay.transform, false);

        weaponselector selector = root.GetComponent<weaponselector>();
        List<Transform> fpsGuns = new List<Transform>();
        List<Transform> thirdGuns = new List<Transform>();
        List<raycastfire> firers = new List<raycastfire>();
        Transform grenade = Grenade();
        foreach (string gun in Guns)
        {
            fpsGuns.Add(Weapons.Weapon(gun, CharacterType.FPS, fpsCamera.transform, root.transform, grenade, firers).transform);
            thirdGuns.Add(Weapons.Weapon(gun, CharacterType.ThirdPerson, thirdCamera.transform, root.transform, grenade, firers).transform);
            thirdGuns[thirdGuns.Count - 1].SetParent(third.transform, false);
        }
        selector.Weapons = fpsGuns.ToArray();
        selector.thirdPersonWeapons = thirdGuns.ToArray();
        root.GetComponent<PlayerInjector>().raycastfirer = firers.ToArray();

        Fill(root.transform, root, 0);
        return root;
    }

    // The outfits of the outfit data, by their ids: each its accessory (off until the outfit is chosen) and its
    // body and helmet materials for the third-person model's skins (blank art named after the outfit).
    static void Outfits(PlayerConfig config, Transform model)
    {
        config.allAccessories = Scenes.Child<Transform>(model, "Accessories");
        config.bodyRenderer = Scenes.Child<SkinnedMeshRenderer>(model, "BodySkin");
        config.helmetRenderer = Scenes.Child<SkinnedMeshRenderer>(model, "HelmetSkin");
        foreach (torrelio.ui.mazemilitia.PlayerUpgradeData outfit in torrelio.ui.mazemilitia.PlayerUpgradeDataHolder.Instance.playerUpgradeDataList.OrderBy(o => o.playerId))
        {
            GameObject accessory = Scenes.Child<GameObject>(config.allAccessories, outfit.name);
            accessory.SetActive(false);
            config.accessoriesPerPlayer.Add(new PlayerConfig.AccessoriesForPlayer
            {
                accessories = new List<Transform> { accessory.transform },
                bodyMaterial = new Material((Shader)null) { name = outfit.name + "Body" },
                helmetMaterial = new Material((Shader)null) { name = outfit.name + "Helmet" }
            });
        }
    }

    // The thrown grenade (a pooled body on the projectiles' layer, which the project's layers let pass
    // through the local player who throws it) and the explosion it spawns.
    static Transform Grenade()
    {
        GameObject grenade = new GameObject("Grenade");
        grenade.layer = LayerMask.NameToLayer("Projectiles");
        Physics.IgnoreLayerCollision(grenade.layer, LayerMask.NameToLayer("Player"));
        grenade.AddComponent<SphereCollider>();
        grenade.AddComponent<Rigidbody>();
        GameObject explosion = new GameObject("Explosion");
        explosion.AddComponent<ParticleSystem>();
        explosion.AddComponent<explosionForce>().mask = ~0;
        grenade.AddComponent<grenade>().explosion = explosion.transform;
        return grenade.transform;
    }

    // The rest of the inspector references: a null serialized field of a component gets a component
    // of its type from the same object or elsewhere in the prefab, else a new child object holding one (a plain
    // object, a placeholder for art).
    internal static void Fill(Transform node, GameObject root, int depth)
    {
        if (depth > 7)
        {
            return;
        }
        foreach (Component component in node.GetComponents<Component>())
        {
            Scenes.Fill(component, field => field.DeclaringType.Assembly == typeof(GameObject).Assembly || Array.IndexOf(Unset, field.FieldType) >= 0
                || Array.IndexOf(UnsetFields, field.Name) >= 0 ? null : Fresh(field.FieldType, field.Name, node, root));
        }
        for (int i = 0; i < node.childCount; i++)
        {
            Fill(node.GetChild(i), root, depth + 1);
        }
    }

    static UnityEngine.Object Fresh(Type type, string name, Transform node, GameObject root)
    {
        if (type == typeof(Transform) && name == "myTransform")
        {
            return node;
        }
        if (type == typeof(GameObject) || type == typeof(Transform))
        {
            return Scenes.New(type, name, node);
        }
        if (typeof(Component).IsAssignableFrom(type))
        {
            return node.GetComponent(type) ?? root.GetComponentInChildren(type, true) ?? Scenes.New(type, name, node);
        }
        if (typeof(ScriptableObject).IsAssignableFrom(type))
        {
            return ScriptableObject.CreateInstance(type);
        }
        UnityEngine.Object placeholder = (UnityEngine.Object)Activator.CreateInstance(type, true);
        placeholder.name = name;
        return placeholder;
    }
}

// The play scene's on-screen controls (the CN joystick and buttons), for the host's "press" command:
// e.g. "press TouchControls.Tap CnFire", "press TouchControls.Walk 1", "press TouchControls.Turn -0.5".
public class TouchControls : MonoBehaviour
{
    public void Tap(string button)
    {
        CnInputManager.SetButton(button, true);
        CnInputManager.SetButton(button, false);
    }

    public void Hold(string button)
    {
        CnInputManager.SetButton(button, true);
    }

    public void Release(string button)
    {
        CnInputManager.SetButton(button, false);
    }

    public void Walk(float forward)
    {
        CnInputManager.SetAxis("CnVertical", forward);
    }

    public void Strafe(float right)
    {
        CnInputManager.SetAxis("CnHorizontal", right);
    }

    // the look pad: turns the player (negative to the left)
    public void Turn(float right)
    {
        CnInputManager.SetAxis("CnHorizontal1", right);
    }
}

// A screen space overlay canvas of a prefab: Unity lays it over the screen whatever its parent, so it
// leaves the prefab's hierarchy and stands at the screen's centre.
public class ScreenOverlay : MonoBehaviour
{
    void Awake()
    {
        transform.SetParent(null, false);
        transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
    }
}
