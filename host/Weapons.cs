// The match's Weapons part: the special weapons the player holds besides the guns of a weapon set,
// built in code. The player prefab that Gameplay registers gets the knife (melee) and the remote
// bomb (RemoteC4) in the third-person view, as the weapon data names them; their scripts are the
// game's own (knifeThirdPerson, remoterThirdPerson, remotebomb, explosionForce). Art is blank.
using System;
using UnityEngine;
using Ixnenor.MazeMilitia.Gameplaycode;

public static class Weapons
{
    public static void Register()
    {
        Resources.AddPrefab("PlayerPrefab", () =>
        {
            GameObject root = Gameplay.Player();
            AddSpecialWeapons(root);
            Gameplay.Fill(root.transform, root, 0);
            return Hud.Aiming(root);
        });
    }

    // Appends the knife and the remote bomb to the third-person weapons (after the guns, so the
    // first-person list keeps the same order as the start of the third-person one).
    static void AddSpecialWeapons(GameObject root)
    {
        weaponselector selector = root.GetComponent<weaponselector>();
        PlayerViewManager view = root.GetComponent<PlayerViewManager>();
        Transform third = view.thirdPersonCharacter.transform;
        Transform camera = third.GetComponentInChildren<Camera>(true).transform;
        third.gameObject.AddComponent<AnimatorGraph>();

        GameObject knife = Weapon("Knife", WeaponType.MELEE, third, typeof(WeaponEventsRegister));
        knifeThirdPerson knifeScript = knife.AddComponent<knifeThirdPerson>();
        knifeScript.player = root.transform;
        knifeScript.rayfirer = Firer(knife.transform);
        PlayerInjector injector = root.GetComponent<PlayerInjector>();
        raycastfire[] firers = new raycastfire[injector.raycastfirer.Length + 1];
        injector.raycastfirer.CopyTo(firers, 0);
        firers[firers.Length - 1] = knifeScript.rayfirer.GetComponent<raycastfire>();
        injector.raycastfirer = firers;
        knifeScript.grenadethrower = Thrower(knife.transform, selector);
        knifeScript.knifeAnimatorController = new AnimatorOverrideController { name = AnimatorGraph.KnifeController };

        GameObject remoter = Weapon("RemoteC4", WeaponType.Thrown, third, typeof(RemoterEventRegister));
        WeaponCommonProperties properties = remoter.GetComponent<WeaponCommonProperties>();
        properties.usageLimitApplied = true;
        remoterThirdPerson remoterScript = remoter.AddComponent<remoterThirdPerson>();
        remoterScript.player = root.transform;
        remoterScript.weaponcamera = Child(camera, "RemoterCamera").AddComponent<Camera>();
        remoterScript.bombprefab = Bomb();
        remoterScript.bombposition = Child(remoter.transform, "BombPosition").transform;
        remoterScript.bombposition.localPosition = new Vector3(0f, 0f, 1f);
        remoterScript.grenadethrower = Thrower(remoter.transform, selector);
        RemoterEventRegister register = remoter.GetComponent<RemoterEventRegister>();
        register.remoterThirdPerson = remoterScript;
        // the first-person copy is not built: its place holds an inactive one, which the register
        // keeps in step as the game does
        GameObject firstPerson = Child(remoter.transform, "RemoterFPS");
        firstPerson.SetActive(false);
        register.remoter = firstPerson.AddComponent<remoter>();

        Transform[] weapons = new Transform[selector.thirdPersonWeapons.Length + 2];
        selector.thirdPersonWeapons.CopyTo(weapons, 0);
        weapons[weapons.Length - 2] = knife.transform;
        weapons[weapons.Length - 1] = remoter.transform;
        selector.thirdPersonWeapons = weapons;
    }

    static GameObject Weapon(string name, WeaponType type, Transform parent, Type register)
    {
        GameObject weapon = Child(parent, name);
        weapon.SetActive(false);
        WeaponCommonProperties properties = weapon.AddComponent<WeaponCommonProperties>();
        properties.weaponName = name;
        properties.weaponType = type;
        properties.supportedCameraModes.Remove(CameraMode.FPS);
        weapon.AddComponent(register);
        return weapon;
    }

    // The ray a melee hit is cast along (it sits on a camera, whose field of view the knife reads).
    static Transform Firer(Transform weapon)
    {
        GameObject firer = Child(weapon, "rayfirer");
        firer.AddComponent<Camera>();
        firer.AddComponent<raycastfire>().mask = ~0;
        return firer.transform;
    }

    // The grenade thrower a weapon holds out: the one of the player's first gun, copied.
    static Transform Thrower(Transform weapon, weaponselector selector)
    {
        throwgrenade gunThrower = selector.thirdPersonWeapons[0].GetComponentInChildren<throwgrenade>(true);
        GameObject thrower = Child(weapon, "grenadethrower");
        thrower.SetActive(false);
        thrower.AddComponent<throwgrenade>().grenadePrefab = gunThrower.grenadePrefab;
        return thrower.transform;
    }

    // The pooled remote bomb and the explosion it spawns.
    static Transform Bomb()
    {
        GameObject bomb = new GameObject("RemoteBomb");
        bomb.AddComponent<SphereCollider>().radius = 0.2f;
        GameObject explosion = new GameObject("Explosion");
        explosion.AddComponent<ParticleSystem>();
        explosion.AddComponent<explosionForce>().mask = ~0;
        bomb.AddComponent<remotebomb>().explosion = explosion.transform;
        return bomb.transform;
    }

    static GameObject Child(Transform parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        return go;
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
