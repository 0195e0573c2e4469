// The match's Weapons part, built in code: the player prefab (Gameplay.Player with the special weapons),
// each weapon of the weapon data in the player's hands, the special weapons' models and the HUD's
// explosive buttons. A gun and each special weapon (knife, flashlight, remote bomb, frag grenade, pulse
// pistol, molotov) get a first- and a third-person copy carrying the game's script of their kind; where the
// code has no first-person script the first-person copy only holds the weapon's properties, without
// the first-person camera mode. The gun models hand each script the references it reads; the pooled
// grenade, remote bomb, molotov, rocket and arrow are the game's own projectiles. Art is blank.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Ixnenor.MazeMilitia.Gameplaycode;

public static class Weapons
{
    // the special weapons the player holds besides the guns of a weapon set
    static readonly string[] Specials = { "Knife", "Flashlight", "RemoteC4", "FragGrenade", "PulsePistol", "Molotov" };

    // the scripts of each weapon's kind: first person, third person (null: none in the code)
    static readonly Dictionary<string, Type[]> Kinds = new Dictionary<string, Type[]>();

    static Weapons()
    {
        foreach (string gun in new[] { "P26", "IWIX95", "KrissVector", "M4Carbine", "AKM", "CQ16" })
        {
            Kinds[gun] = new[] { typeof(genericShooter), typeof(machinegunThirdPerson) };
        }
        Kinds["Saiga"] = Kinds["SpecialTwinBarrel"] = new[] { typeof(genericShooter), typeof(shotgunThirdPerson) };
        Kinds["Special357Magnum"] = new[] { typeof(genericShooter), typeof(revolverThirdPerson) };
        Kinds["Remington"] = new[] { typeof(slugger), typeof(sluggerThirdPerson) };
        Kinds["SpecialTsKIBS00SVU"] = new[] { typeof(sniper), typeof(sniperThirdPerson) };
        Kinds["FlamerThrower"] = new[] { typeof(flamethrower), typeof(flamethrowerThirdPerson) };
        Kinds["RPG"] = new[] { typeof(RPG), typeof(RPGThirdPerson) };
        Kinds["Crossbow"] = new[] { null, typeof(crossbowThirdPerson) };
        Kinds["Shield"] = new[] { typeof(shield), typeof(shieldThirdPerson) };
        Kinds["Knife"] = new[] { null, typeof(knifeThirdPerson) };
        Kinds["Flashlight"] = new[] { null, typeof(flashlightThirdPerson) };
        Kinds["RemoteC4"] = new[] { typeof(remoter), typeof(remoterThirdPerson) };
        Kinds["FragGrenade"] = new[] { typeof(throwgrenade), typeof(throwgrenade) };
        Kinds["PulsePistol"] = new[] { typeof(pulser), typeof(pulserThirdPerson) };
        Kinds["Molotov"] = new[] { typeof(molotov), typeof(molotovThirdPerson) };
    }

    static Type Script(string name, CharacterType view)
    {
        Type[] kind;
        return Kinds.TryGetValue(name, out kind) ? kind[view == CharacterType.FPS ? 0 : 1] : typeof(genericShooter);
    }

    public static void Register()
    {
        Resources.AddPrefab("PlayerPrefab", () =>
        {
            GameObject root = Gameplay.Player();
            AddSpecialWeapons(root);
            Gameplay.Fill(root.transform, root, 0);
            return Hud.Aiming(root);
        });
        foreach (string name in Specials)
        {
            Resources.AddPrefab(name + "Prefab", () => GunModel(name, false));
            Resources.AddPrefab(name + "PrefabFPS", () => GunModel(name, true));
        }
        SceneManager.sceneLoaded -= Buttons;
        SceneManager.sceneLoaded += Buttons;
    }

    // The HUD's explosive menu: a button on each count (pulse pistol, frag grenade, remote bomb)
    // takes that weapon in hand.
    static void Buttons(Scene scene, LoadSceneMode mode)
    {
        torrelio.ui.mazemilitia.InGamePlayUi hud = scene.name == "Mainmenu" ? Scenes.Built<torrelio.ui.mazemilitia.InGamePlayUi>() : null;
        if (hud == null || hud.fragGranadeText.transform.parent.GetComponent<Button>() != null)
        {
            return;
        }
        foreach (KeyValuePair<string, Text> count in new Dictionary<string, Text> { { "PulsePistol", hud.pulsepistolText }, { "FragGrenade", hud.fragGranadeText }, { "RemoteC4", hud.remoterText } })
        {
            count.Value.transform.parent.gameObject.AddComponent<Button>().onClick.AddListener(() => hud.NonLauncherWeaponButtonClicked(count.Key));
        }
    }

    // Appends the special weapons to both views' lists (the third-person order is the weapon index).
    static void AddSpecialWeapons(GameObject root)
    {
        weaponselector selector = root.GetComponent<weaponselector>();
        PlayerManager player = root.GetComponent<PlayerManager>();
        Transform fpsCamera = player.fpsCamera.transform;
        Transform thirdCamera = player.thirdPersonCamera.transform;
        GameObject character = root.GetComponent<PlayerViewManager>().thirdPersonCharacter;
        character.AddComponent<AnimatorGraph>();
        // the character's aim rig, which the shield turns to hold itself out
        character.AddComponent<RootMotion.FinalIK.AimIK>();
        List<Transform> fps = new List<Transform>(selector.Weapons);
        List<Transform> third = new List<Transform>(selector.thirdPersonWeapons);
        List<raycastfire> firers = new List<raycastfire>(root.GetComponent<PlayerInjector>().raycastfirer);
        Transform grenade = selector.thirdPersonWeapons[0].GetComponentInChildren<throwgrenade>(true).grenadePrefab;
        foreach (string name in Specials)
        {
            GameObject first = Weapon(name, CharacterType.FPS, fpsCamera, root.transform, grenade, firers);
            GameObject second = Weapon(name, CharacterType.ThirdPerson, thirdCamera, root.transform, grenade, firers);
            second.transform.SetParent(thirdCamera.parent, false);
            fps.Add(first.transform);
            third.Add(second.transform);
            Join(name, first, second, player);
        }
        selector.Weapons = fps.ToArray();
        selector.thirdPersonWeapons = third.ToArray();
        root.GetComponent<PlayerInjector>().raycastfirer = firers.ToArray();
    }

    // A weapon of one view: its properties and the script of its kind, with the inspector references of
    // its view: the player, the cameras, the ray it fires along, the grenade thrower it holds out, its
    // clips and projectiles; its weapon type, the camera modes it supports and the input hook-up.
    internal static GameObject Weapon(string name, CharacterType view, Transform camera, Transform root, Transform grenade, List<raycastfire> firers)
    {
        GameObject weapon = Scenes.Child<GameObject>(camera, name);
        weapon.SetActive(false);
        WeaponCommonProperties properties = weapon.AddComponent<WeaponCommonProperties>();
        properties.weaponName = name;
        torrelio.ui.mazemilitia.WeaponCategory category = torrelio.ui.mazemilitia.WeaponUpgradeDataHolder.Instance.GetWeaponUpgradeDataOf(name).weaponCategory;
        properties.weaponType = category == torrelio.ui.mazemilitia.WeaponCategory.Melee ? WeaponType.MELEE
            : category == torrelio.ui.mazemilitia.WeaponCategory.Explosive ? WeaponType.Thrown : WeaponType.Range;
        properties.usageLimitApplied = properties.weaponType == WeaponType.Thrown;
        if (Script(name, CharacterType.FPS) == null)
        {
            properties.supportedCameraModes.Remove(CameraMode.FPS);
        }
        Type type = Script(name, view);
        if (type == null)
        {
            return weapon;
        }
        weapon.AddComponent(name == "RemoteC4" ? typeof(RemoterEventRegister) : typeof(WeaponEventsRegister));
        weapon.AddComponent<GunPrefabInstantiator>().characterType = view;
        Component script = weapon.AddComponent(type);
        if (properties.weaponType == WeaponType.Range)
        {
            Scenes.Child<LineRenderer>(weapon.transform, "Laser");
        }
        GameObject firer = Scenes.Child<GameObject>(weapon.transform, "rayfirer");
        // the melee weapons and the crossbow aim along a camera of their own
        if (properties.weaponType == WeaponType.MELEE || type == typeof(crossbowThirdPerson))
        {
            firer.AddComponent<Camera>();
        }
        raycastfire ray = firer.AddComponent<raycastfire>();
        ray.mask = ~0;
        ray.showDamage = true;
        firers.Add(ray);
        throwgrenade thrower = type == typeof(throwgrenade) ? (throwgrenade)script : Scenes.Child<throwgrenade>(weapon.transform, "grenadethrower");
        thrower.grenadePrefab = grenade;
        if (thrower != script)
        {
            thrower.gameObject.SetActive(false);
        }
        Set(script, "characterType", view);
        Set(script, "player", root);
        // the view camera kicks on a shot (camerarotate.dorecoil)
        if (camera.GetComponent<camerarotate>() == null)
        {
            camera.gameObject.AddComponent<camerarotate>();
        }
        Set(script, "recoilCamera", type == typeof(crossbowThirdPerson) ? firer.transform : camera);
        // the slug gun finds its ray, the remote bomb its view, as the parent of its weapon camera
        Set(script, "weaponcamera", type == typeof(slugger) || type == typeof(sluggerThirdPerson) ? Scenes.Child<Camera>(firer.transform, "weaponcamera")
            : type == typeof(remoterThirdPerson) ? Scenes.Child<Camera>(camera, "RemoterCamera") : camera.GetComponent<Camera>());
        Set(script, "rayfirer", firer.transform);
        Set(script, "grenadethrower", thrower.transform);
        // the projectile a launcher fires and the point, a metre ahead, it leaves from
        Set(script, "projectile", type.GetField("projectile") != null ? Projectile(name) : null);
        Set(script, "bombprefab", type.GetField("bombprefab") != null ? Bomb() : null);
        Set(script, "molotovPrefab", type.GetField("molotovPrefab") != null ? Cocktail() : null);
        foreach (string point in new[] { "bombposition", "throwPosition", "projectilePos" })
        {
            if (type.GetField(point) != null)
            {
                Transform position = Scenes.Child<Transform>(weapon.transform, point);
                position.localPosition = new Vector3(0f, 0f, 1f);
                Set(script, point, position);
            }
        }
        foreach (AnimationClip clip in Clips(type))
        {
            type.GetField(clip.name).SetValue(script, clip);
        }
        if (type == typeof(shieldThirdPerson))
        {
            weapon.AddComponent<IKTargetSetter>();
        }
        if (type == typeof(knifeThirdPerson))
        {
            ((knifeThirdPerson)script).knifeAnimatorController = new AnimatorOverrideController { name = AnimatorGraph.KnifeController };
        }
        flamethrower flamer = script as flamethrower;
        if (flamer != null)
        {
            // the flame's reach: a trigger ahead of the gun that burns the players in it
            GameObject zone = Scenes.Child<GameObject>(weapon.transform, "FlameZone");
            zone.transform.localPosition = new Vector3(0f, 0f, 3f);
            flamer.damageZone = zone.AddComponent<flamedamage>();
            CapsuleCollider reach = zone.AddComponent<CapsuleCollider>();
            reach.isTrigger = true;
            reach.direction = 2;
            reach.height = 6f;
            reach.radius = 1f;
            flamer.damageZone.damageCollider = reach;
        }
        return weapon;
    }

    // The clips a script plays on its gun model, each named as the script's field (reloads last 1 s).
    static IEnumerable<AnimationClip> Clips(Type type)
    {
        foreach (FieldInfo field in type == null ? new FieldInfo[0] : type.GetFields(BindingFlags.Instance | BindingFlags.Public))
        {
            if (field.FieldType == typeof(AnimationClip))
            {
                yield return new AnimationClip { name = field.Name, length = field.Name.StartsWith("reload") ? 1f : 0.1f };
            }
        }
    }

    static void Set(Component script, string field, object value)
    {
        FieldInfo info = script.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public);
        if (info != null && info.FieldType.IsInstanceOfType(value))
        {
            info.SetValue(script, value);
        }
    }

    // The registers that keep the two views of a special weapon in step and report it to the menu.
    static void Join(string name, GameObject first, GameObject second, PlayerManager player)
    {
        foreach (GameObject weapon in new[] { first, second })
        {
            bool fps = weapon == first;
            if (name == "RemoteC4")
            {
                RemoterEventRegister register = weapon.GetComponent<RemoterEventRegister>();
                register.isFPS = fps;
                register.player = player;
                register.remoter = first.GetComponent<remoter>();
                register.remoterThirdPerson = second.GetComponent<remoterThirdPerson>();
            }
            else if (name == "FragGrenade")
            {
                GrenadeEventRegister register = weapon.AddComponent<GrenadeEventRegister>();
                register.isFps = fps;
                register.player = player;
                register.throwgrenade = first.GetComponent<throwgrenade>();
                register.throwgrenadeThirdPerson = second.GetComponent<throwgrenade>();
            }
            else if (name == "PulsePistol")
            {
                PulsePistolHelper helper = weapon.AddComponent<PulsePistolHelper>();
                helper.isFps = fps;
                helper.player = player;
                helper.pulser = first.GetComponent<pulser>();
                helper.pulserThirdPerson = second.GetComponent<pulserThirdPerson>();
            }
            else if (name == "Molotov")
            {
                weapon.AddComponent<MolotovEventRegister>().isFps = fps;
            }
        }
    }

    // A weapon's model as GunPrefabInstantiator hands it to the script: an Animation, then the parts
    // the script of that view reads, in its order (a ":" names a part's component), at the gun's front
    // (out of the player's body).
    internal static GameObject GunModel(string name, bool fps)
    {
        Type type = Script(name, fps ? CharacterType.FPS : CharacterType.ThirdPerson);
        string parts = type == typeof(sniper) ? "shellPos muzzle scope:MeshRenderer scopeCamera:Camera"
            : type == typeof(slugger) ? "shellPos muzzle projectilePos"
            : type == typeof(RPG) ? "projectilePos muzzle rocket"
            : type == typeof(RPGThirdPerson) ? "rocket model"
            : type == typeof(machinegunThirdPerson) ? "clip bullet1 bullet2 bullet3 bullet4 bullet5 bullet6 bullet7 bullet8 looseClip"
            : type == typeof(revolverThirdPerson) ? "bullet1 bullet2 bullet3 bullet4 bullet5 bullet6"
            : type == typeof(crossbowThirdPerson) ? "arrow"
            : typeof(flamethrower).IsAssignableFrom(type) ? "flame:ParticleSystem"
            : typeof(molotov).IsAssignableFrom(type) || type == typeof(remoter) || type == typeof(remoterThirdPerson) || type == typeof(shieldThirdPerson) ? "model"
            : fps || typeof(pulser).IsAssignableFrom(type) ? "shellPos muzzle" : "clip looseClip";
        GameObject model = new GameObject(name + "Model");
        GunData data = model.AddComponent<GunData>();
        Animation animation = model.AddComponent<Animation>();
        foreach (AnimationClip clip in Clips(type))
        {
            animation.AddClip(clip, clip.name);
        }
        data.gunReferences.Add(animation);
        foreach (string part in parts.Split(' '))
        {
            string[] split = part.Split(':');
            GameObject go = Scenes.Child<GameObject>(model.transform, split[0]);
            go.transform.localPosition = new Vector3(0f, 0f, 1f);
            data.gunReferences.Add(split.Length > 1 ? go.AddComponent(split[1] == "Camera" ? typeof(Camera) : split[1] == "MeshRenderer" ? typeof(MeshRenderer) : typeof(ParticleSystem)) : go.transform);
        }
        return model;
    }

    // The pooled rocket of the RPG (it explodes on what it hits) and arrow of the crossbow (it sticks
    // in what it hits and damages it).
    static Transform Projectile(string name)
    {
        GameObject projectile = new GameObject(name == "Crossbow" ? "Arrow" : "Rocket");
        projectile.AddComponent<SphereCollider>().radius = 0.1f;
        Rigidbody body = projectile.AddComponent<Rigidbody>();
        body.useGravity = false;
        if (name == "Crossbow")
        {
            arrow shot = projectile.AddComponent<arrow>();
            shot.myRigidbody = body;
            shot.speed = 40f;
        }
        else
        {
            rocket shot = projectile.AddComponent<rocket>();
            shot.myRigidbody = body;
            shot.forceMode = ForceMode.VelocityChange;
            shot.speed = 30f;
            shot.explosion = Explosion().gameObject;
        }
        return projectile.transform;
    }

    // The pooled remote bomb and the explosion it spawns.
    static Transform Bomb()
    {
        GameObject bomb = new GameObject("RemoteBomb");
        bomb.AddComponent<SphereCollider>().radius = 0.2f;
        bomb.AddComponent<remotebomb>().explosion = Explosion();
        return bomb.transform;
    }

    // The thrown molotov: it breaks on what it hits and leaves its fire.
    static Transform Cocktail()
    {
        GameObject bottle = new GameObject("MolotovCocktail");
        bottle.AddComponent<SphereCollider>().radius = 0.1f;
        molotovcocktail cocktail = bottle.AddComponent<molotovcocktail>();
        cocktail.body = bottle.AddComponent<Rigidbody>();
        cocktail.explosion = Explosion();
        cocktail.brokenmodel = new GameObject("BrokenBottle").transform;
        cocktail.brokenmodel.gameObject.AddComponent<TimedDespawn>();
        return bottle.transform;
    }

    static Transform Explosion()
    {
        GameObject explosion = new GameObject("Explosion");
        explosion.AddComponent<ParticleSystem>();
        explosion.AddComponent<explosionForce>().mask = ~0;
        return explosion.transform;
    }
}

// The third-person character's animator graph, as far as the weapons read it: a controller set on
// the animator starts layer 1 ("ChestLayer") in its entry state, and the knife's SwitchA parameter
// moves between its two stances.
public class AnimatorGraph : MonoBehaviour
{
    public const string KnifeController = "KnifeController";
    Animator _animator;
    RuntimeAnimatorController _controller;
    bool _switchA = true;

    void Awake()
    {
        _animator = GetComponent<Animator>();
        _controller = _animator.runtimeAnimatorController;
    }

    void LateUpdate()
    {
        bool knife = _animator.runtimeAnimatorController != null && _animator.runtimeAnimatorController.name == KnifeController;
        if (_animator.runtimeAnimatorController != _controller)
        {
            _controller = _animator.runtimeAnimatorController;
            _animator.SetBool("SwitchA", true);
            _switchA = true;
            _animator.Play(knife ? "ChestLayer.KnifeSwitchA" : "ChestLayer.trooperAim", 1);
        }
        else if (knife && _animator.GetBool("SwitchA") != _switchA)
        {
            _switchA = _animator.GetBool("SwitchA");
            _animator.Play(_switchA ? "ChestLayer.KnifeSwitchA" : "ChestLayer.KnifeSwitchB", 1);
        }
    }
}
