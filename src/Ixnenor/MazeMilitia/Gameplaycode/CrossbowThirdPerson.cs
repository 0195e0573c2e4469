/*
 * Runs a third-person crossbow: each frame it reads input flags set by other code, picks target
 * fields of view, fires pooled arrows, reloads from reserve ammo and throws grenades, then clears
 * the flags. Ammo is kept both here and in the weapon selector on the player root, and every
 * change is pushed to it. Reloads and grenade throws run as MEC coroutines that lock aiming,
 * switching and climbing while they last. Legacy Animation clips animate the weapon. The parent
 * animator's layer 1 state gates shots and reloads, so a new one waits until the fire or reload
 * state has finished.
 */
using System;
using System.Collections.Generic;
using MovementEffects;
using PathologicalGames;
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class crossbowThirdPerson : MonobehaviorBase,IWeaponFunctionsExtended
    {
        public float aimFOV = 45.0f, normalFOV = 65.0f;
        public float weaponnormalFOV = 32f;
        public float weaponaimFOV = 20f;
        public float speed = 1.0f;
        public int ammoToReload = 1;
        public float smoothdamping = 2.0f;
        public Vector3 normalposition, aimposition, retractPos;
        public float recoil = 5.0f;
        public string fireSound, readySound, reloadSound;
        public Transform arrow,  projectile, projectilePos;
        public float fireAnimSpeed = 1.1f;
        public AnimationClip fireAnim, reloadAnim;
        /// <summary>
        /// ammo is the reserve, currentammo is what is loaded, and clipSize is the most a reload
        /// fills the clip to.
        /// </summary>
        public int ammo = 200, currentammo = 20, clipSize = 20;
        public Camera weaponcamera;
        public Transform recoilCamera;
        public float runXrotation = 20.0f, runYrotation = 0.0f;
        public Vector3 runposition = Vector3.zero;
        /// <summary>
        /// Update picks these target field-of-view values each frame. weaponnextfield is also
        /// compared with weaponaimFOV to decide whether the crosshair shows.
        /// </summary>
        private float nextField, weaponnextfield;
        private Vector3 wantedrotation;
        /// <summary>
        /// Update recomputes canfire and canaim each frame from retract and the ammo state.
        /// canreload turns false only when both clip and reserve are empty.
        /// </summary>
        private bool canaim = true, canfire = true, canreload = true;
        private bool retract;
        public Transform grenadethrower;
        private bool isreloading = false;
        public Transform player;
        private playercontroller playercontrol;
        private weaponselector inventory;
        private Animation myanimation;
        ThirdPersonAnimationController thirdPersonAnimationController;
        private raycastfire _weaponFirer;
        public float range = 200.0f;
        private Vector3 startingLocalRotation;
        AnimatorStateInfo _currentAnimtionStateInfo;
        /// <summary>
        /// These are the full-path hashes of the chest-layer fire and reload states. fire and
        /// reload will not start while layer 1 is in either state.
        /// </summary>
        int trooperFireHash = Animator.StringToHash("ChestLayer.trooperFire");
        int trooperReloadHash = Animator.StringToHash("ChestLayer.trooperReload");
        public float fireAnimationStateSpeed = 1.0f;
        public float reloadAnimationStateSpeed = 1.0f;
        /// <summary>
        /// This is subtracted from the speed sent to the character animator. With the defaults,
        /// fire speed 1.0 × 1.1 reaches the animator as 1.0.
        /// </summary>
        public float thirdPersonAnimationSpeedCompensator = 0.1f;
        public float damage;
        public RPGHelper aimHelper;

        private WeaponCommonProperties weaponProperties;

        /// <summary>
        /// Update reads these flags once and clears them at its end, so a caller must set them
        /// again on every frame it wants the action.
        /// </summary>
        public bool FireInput { get; set; }
        public bool ReloadInput { get; set; }
        public bool ThrowGrenadeInput { get; set; }
        public bool AimInput { get; set; }

        /// <summary>
        /// Seeds the shared weapon properties with this weapon's ammo and damage and registers it.
        /// It records the resting local position as every pose target and reads both base fields of
        /// view from the recoil camera. player falls back to the root transform, so the controller
        /// can still be found when none is assigned.
        /// </summary>
        private void Awake()
        {
            weaponProperties = GetComponent<WeaponCommonProperties>();
            weaponProperties.SetAmmoCount(currentammo,ammo);
            weaponProperties.Damage = damage;
            weaponProperties.RegisterWeaponFunctions(this, false);
            normalposition = myTransform.localPosition;
            aimposition = normalposition;
            retractPos = normalposition;
            runposition = normalposition;
            normalFOV = recoilCamera.GetComponent<Camera>().fieldOfView;
            weaponnormalFOV = recoilCamera.GetComponent<Camera>().fieldOfView;
            if (player == null)
                player = myTransform.root;
            thirdPersonAnimationController = GetComponentInParent<ThirdPersonAnimationController>();
            playercontrol = player.GetComponent<playercontroller>();
            _weaponFirer = recoilCamera.GetComponent<raycastfire>();

        }

        /// <summary>
        /// Removes UpdateAmmoCount from the ammoCountUpdated event so the event no longer calls
        /// into this destroyed weapon.
        /// </summary>
        void OnDestroy()
        {
            if (GetComponent<WeaponCommonProperties>() != null)
            {
                GetComponent<WeaponCommonProperties>().ammoCountUpdated -= UpdateAmmoCount;
            }
        }

        /// <summary>
        /// Overwrites both local counters with the loaded and reserve counts it receives.
        /// </summary>
        public void UpdateAmmoCount(int currentAmmo, int totalAmmo)
        {
            currentammo = currentAmmo;
            ammo = totalAmmo;
        }

        private void SetRuntimeAnimatorController()
        {
            if (thirdPersonAnimationController != null)
            {
                thirdPersonAnimationController.SetDefaultRuntimeAnimatorController();
            }
        }

        /// <summary>
        /// Hides the raycast firer's damage display while the crossbow is active. When the
        /// animation is set, it jumps the fire clip to its end and samples it, so the weapon shows
        /// its post-shot pose.
        /// </summary>
        void OnEnable()
        {
            _weaponFirer.showDamage = false;
            SetRuntimeAnimatorController();
            if (myanimation != null)
            {
                myanimation.Play(fireAnim.name);
                myanimation[fireAnim.name].normalizedTime = 1;
                myanimation.Sample();
            }
        }

        /// <summary>
        /// Restores the damage display and resets both animator speed floats to 1, so the next
        /// weapon does not inherit this crossbow's speeds.
        /// </summary>
        void OnDisable()
        {
            _weaponFirer.showDamage = true;
            if (thirdPersonAnimationController != null)
            {
                thirdPersonAnimationController.animator.SetFloat(Constants.ReloadAnimationSpeedId, 1);
                thirdPersonAnimationController.animator.SetFloat(Constants.FireAnimationSpeedId, 1);
            }
        }

        // Use this for initialization
        void Start()
        {
            // Start expects SetReferences to have supplied myanimation already, because it is used
            // here and in onstart without a null check.
            startingLocalRotation = myTransform.localEulerAngles;
            nextField = normalFOV;
            weaponnextfield = weaponnormalFOV;
            myanimation.Stop();
            onstart();
        }
        // Update is called once per frame
        void Update()
        {
            // Copies without authority skip all input handling. Their fire and reload are driven
            // only through the public methods.
            if (!HasAuthorityToUse)
            {
                return;
            }
            // A grenade throw needs grenades in the inventory and at least one second since the
            // last throw. For example, a throw at 10.0 s blocks the next one until after 11.0 s.
            if (ThrowGrenadeInput && inventory.grenade > 0 && Time.timeSinceLevelLoad > inventory.lastGrenade + 1.0f)
            {
                inventory.lastGrenade = Time.timeSinceLevelLoad;
                ThrowGrenade();
            }

            // While a grenade is being thrown, retract forces firing and aiming off and resets
            // both target fields of view.
            if (retract)
            {
                canfire = false;
                canaim = false;
                weaponnextfield = weaponnormalFOV;
                nextField = normalFOV;
            }
            else
            {
                canfire = true;
                wantedrotation = startingLocalRotation;
                if (AimInput && canaim)
                {
                    weaponnextfield = weaponaimFOV;
                    nextField = aimFOV;
                }
                else
                {
                    weaponnextfield = weaponnormalFOV;
                    nextField = normalFOV;
                }
            }

            // With an empty clip, the weapon reloads automatically if reserve remains. With no
            // reserve it disables fire and reload and plays a dry-fire sound when the trigger is
            // pressed.
            if (currentammo == 0 || currentammo <= 0)
            {
                if (ammo <= 0)
                {
                    canfire = false;
                    canreload = false;
                    if (FireInput)
                    {
                        AudioManager.Instance.PlaySFX("dryfire", myTransform, 100);
                    }
                }
                else
                {
                    canreload = true;
                    reload();
                }
            }

            if (ReloadInput && currentammo < clipSize && ammo > 0)
            {
                reload();
            }

            // The crosshair shows only when the weapon is ready to fire and not zoomed. Aiming or
            // reloading hides it.
            if (isreloading == false && canfire == true)
            {
                if (weaponnextfield == weaponaimFOV)
                {
                    inventory.ShowAim(false);
                }
                else
                {
                    inventory.ShowAim(true);
                }

                if (FireInput)
                {
                    fire();
                }
            }
            else
            {
                inventory.ShowAim(false);
            }

            FireInput = false;
            ReloadInput = false;
            ThrowGrenadeInput = false;
            AimInput = false;
        }

        /// <summary>
        /// Passes false to the aim helper's MaroVaroAvyo when a helper is assigned. doNormal passes
        /// true.
        /// </summary>
        public void doRetract()
        {

            if (aimHelper)
            {
                aimHelper.MaroVaroAvyo(false);
            }
        }

        /// <summary>
        /// Finds the weapon selector when needed and hands reserve ammo and range to the inventory
        /// and the raycast firer. It then either resumes an interrupted reload or shows the loaded
        /// arrow and plays the ready sound.
        /// </summary>
        private void onstart()
        {
            if (inventory == null)
                inventory = player.GetComponent<weaponselector>();


            inventory.InitCurrentWeaponAmmo(ammo);
            inventory.ShowAim(false);
            _weaponFirer.Range = range;

            myanimation.Stop();
            if (isreloading)
            {
                reload();
            }
            else
            {
                arrow.gameObject.SetActive(true);
                AudioManager.Instance.PlaySFX(readySound, myTransform, 100.0f);
                canaim = true;
                canfire = true;
            }

        }


        /// <summary>
        /// Fires only when animator layer 1 is in neither the fire nor the reload state; copies
        /// without authority always fire. A shot triggers the raycast firer, hides the loaded arrow
        /// and spawns a projectile from the Bullet pool carrying owner, weapon id and damage. It
        /// then plays the clip and the animator trigger and takes one arrow from the clip. Only the
        /// authoritative copy reloads when the clip empties.
        /// </summary>
        public void fire()
        {
            _currentAnimtionStateInfo = thirdPersonAnimationController != null ? thirdPersonAnimationController.animator.GetCurrentAnimatorStateInfo(1) : default(AnimatorStateInfo);
            if ((_currentAnimtionStateInfo.fullPathHash != trooperFireHash && _currentAnimtionStateInfo.fullPathHash != trooperReloadHash) || HasAuthorityToUse == false)
            {
                _weaponFirer.fire();
                arrow.gameObject.SetActive(false);
                var arrowSpawned = PoolManager.Pools["Bullet"].Spawn(projectile, projectilePos.transform.position, projectilePos.transform.rotation).GetComponent<arrow>();
                arrowSpawned.owner = myTransform.root.gameObject;
                arrowSpawned.sourceWeaponId = weaponProperties.weaponId;
                arrowSpawned.damage = weaponProperties.Damage;
                AudioManager.Instance.PlaySFX(fireSound, myTransform, 100.0f);
                myanimation[fireAnim.name].speed = fireAnimationStateSpeed * fireAnimSpeed;
                myanimation.Play(fireAnim.name);
                if (thirdPersonAnimationController != null)
                {
                    thirdPersonAnimationController.animator.SetFloat(Constants.FireAnimationSpeedId, (fireAnimationStateSpeed*fireAnimSpeed) - thirdPersonAnimationSpeedCompensator);
                    thirdPersonAnimationController.SetTrigger("Fire");
                }

             
                currentammo--;
                inventory.CurrentAmmo = currentammo;
                if (currentammo <= 0 && HasAuthorityToUse)
                {
                    reload();
                }
            }
        }
        /// <summary>
        /// Starts only when layer 1 is free of the fire and reload states, reloading is allowed and
        /// no reload is running; copies without authority skip these checks. The wait is the clip
        /// length divided by the state speed: a 2 s clip at speed 0.8 waits 2 / 0.8 = 2.5 s.
        /// </summary>
        public void reload()
        {
            _currentAnimtionStateInfo = thirdPersonAnimationController != null ? thirdPersonAnimationController.animator.GetCurrentAnimatorStateInfo(1) : default(AnimatorStateInfo);
            if (((_currentAnimtionStateInfo.fullPathHash != trooperFireHash && _currentAnimtionStateInfo.fullPathHash != trooperReloadHash) && canreload && isreloading == false )|| HasAuthorityToUse == false)
            {
                inventory.ReloadWeapon();
                Timing.RunCoroutine(setreload(myanimation[reloadAnim.name].length / reloadAnimationStateSpeed));
                AudioManager.Instance.PlaySFX(reloadSound, myTransform, 100.0f);
                myanimation[reloadAnim.name].speed = reloadAnimationStateSpeed;
                myanimation.Play(reloadAnim.name);
                if (thirdPersonAnimationController != null)
                {
                    thirdPersonAnimationController.animator.SetFloat(Constants.ReloadAnimationSpeedId, reloadAnimationStateSpeed - thirdPersonAnimationSpeedCompensator);
                    thirdPersonAnimationController.SetTrigger("Reload");
                }
            }
        }
        /// <summary>
        /// Passes true to the aim helper and reruns onstart, which restores the ready state or
        /// resumes a pending reload.
        /// </summary>
        public void doNormal()
        {
            if (aimHelper)
            {
                aimHelper.MaroVaroAvyo(true);
            }

            onstart();
        }
        #region Coroutines
        /// <summary>
        /// Blocks climbing, weapon switching and aiming for the whole wait. After 60% of the wait
        /// the clip is refilled and the arrow shown, and the locks are released at the end. With
        /// the 2.5 s example, ammo arrives at 1.5 s and control returns at 2.5 s.
        /// </summary>
        System.Collections.Generic.IEnumerator<float> setreload(float waitTime)
        {
            playercontrol.canclimb = false;
            inventory.CanSwitch = false;
            int oldammo = currentammo;
            isreloading = true;
            canaim = false;
            yield return Timing.WaitForSeconds(waitTime*0.6f);

            // Because the value equals the minimum, the clamp yields the smaller of the clip gap
            // and the reserve. With clipSize 20 and 5 loaded, a reserve of 40 adds 15 and a
            // reserve of 8 adds 8.
            int addition = Mathf.Clamp(clipSize - oldammo, clipSize - oldammo, ammo);
            currentammo += addition;
            inventory.CurrentAmmo = currentammo;
            ammo -= addition;
            arrow.gameObject.SetActive(true);
            inventory.UpdateCurrentWeaponAmmo(ammo);

            yield return Timing.WaitForSeconds(waitTime*0.4f);
            isreloading = false;
            canaim = true;
            inventory.CanSwitch = true;
            playercontrol.canclimb = true;
        }

        /// <summary>
        /// Sets retract for half a second so Update suppresses firing and aiming. It shows the
        /// grenade thrower, sends it throwstuff, then hides it again.
        /// </summary>
        System.Collections.Generic.IEnumerator<float> setThrowGrenade()
        {
            retract = true;
            grenadethrower.gameObject.SetActive(true);
            if (thirdPersonAnimationController != null)
            {
                thirdPersonAnimationController.SetTrigger("GT");
            }
            grenadethrower.gameObject.SendMessage("throwstuff");
            yield return Timing.WaitForSeconds(0.5f);
            retract = false;
            canaim = !isreloading;
            grenadethrower.gameObject.SetActive(false);
        }

        private void pickAmmo(int inventoryAmmo)
        {
            ammo = inventoryAmmo;
            inventory.UpdateCurrentWeaponAmmo(ammo);
        }

        #endregion

        #region helper

        /// <summary>
        /// Moves the projectile spawn point to the given pose before firing, so the arrow leaves
        /// from that position and rotation.
        /// </summary>
        public void fire(Vector3 position, Quaternion rotation)
        {
            projectilePos.position = position;
            projectilePos.rotation = rotation;
            fire();
        }

        public void ThrowGrenade()
        {
            inventory.ThrowGrenade();
            Timing.RunCoroutine(setThrowGrenade());
        }
        #endregion

        #region Network
        public bool HasAuthorityToUse { get; set; }

        /// <summary>
        /// Only the local player's copy gains authority, so Update ignores input on remote copies.
        /// </summary>
        public void SetPlayerAuthorityStatus(bool isLocal)
        {
            HasAuthorityToUse = isLocal;
        }

        public void InitializePlayerAuthority()
        {
            HasAuthorityToUse = true;
        }
        #endregion

        public void UpdateDamage(float damageReceived)
        {
            damage = damageReceived;
        }

        public void UpdateClipSize(int clipSizeReceived)
        {
            clipSize = clipSizeReceived;
        }

        /// <summary>
        /// Expects the Animation first and the arrow Transform second in the list. Any other order
        /// fails the casts.
        /// </summary>
        public void SetReferences(List<Component> references)
        {
            myanimation = (Animation)references[0];
            arrow = (Transform)references[1];
        }
    }
}
