/*
 * Runs a third-person machine gun for the player who holds authority over it. Update reads
 * one-frame input flags that are set from outside and cleared at the end of every frame. It turns
 * them into shots, reloads, grenade throws and aim state, and shows or hides eight bullet meshes
 * to match the rounds left. Shots and reloads are refused while the animator's chest layer is
 * still in its fire or reload state, so that layer's animation sets the rate of fire. Ammo is kept
 * in step with the weaponselector inventory after each shot and reload, and SetReferences must
 * supply the animation and bullet transforms before Start runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MovementEffects;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    /// <summary>
    /// Drives firing, reloading, grenade throwing and the matching Animation clips and Animator
    /// triggers for one weapon instance.
    /// </summary>
    public class machinegunThirdPerson : MonobehaviorBase, IWeaponFunctions
    {
        public Vector3 normalposition;
        public Vector3 aimposition;
        public Vector3 retractPos;
        public float aimFOV = 45;
        public float normalFOV = 65;
        public float weaponnormalFOV = 32;
        public float weaponaimFOV = 20;
        public float speed = 1;
        public string fireSound;
        public string readySound;
        public string reloadSound;
        public string reload2Sound;

        public Transform bullet1;
        public Transform bullet2;
        public Transform bullet3;
        public Transform bullet4;
        public Transform bullet5;
        public Transform bullet6;
        public Transform bullet7;
        public Transform bullet8;
        /// <summary>
        /// The highest bullet mesh still shown once fewer than eight rounds remain; fire hides it
        /// when a shot is taken and shows it again when the shot is refused, and it is null when
        /// eight or more rounds are loaded.
        /// </summary>
        Transform nextbullet;

        public AnimationClip fireAnim;
        public AnimationClip reload2Anim;
        public AnimationClip reloadAnim;
        public GameObject shell;
        public Transform shellPos;
        public float shellejectdelay;
        public Transform muzzle;
        public Camera weaponcamera;
        public Transform recoilCamera;
        public int projectilecount = 1;
        /// <summary>
        /// The current spread, copied to the raycast firer every frame; Update sets it to spreadAim
        /// while aiming and to spreadNormal otherwise.
        /// </summary>
        float inaccuracy = 0.02f;
        public float spreadNormal = 0.08f;
        public float spreadAim = 0.02f;
        public float force = 500;
        public float damage = 50;
        public float range = 100;
        public float smoothdamping = 2;
        public float recoil = 5;
        public float runYrotation = 0;
        public float fireAnimSpeed = 1.1f;
        public int ammo = 200;
        public int currentammo = 20;
        public int clipSize = 20;

        /// <summary>
        /// Target field-of-view values for the scene camera and the weapon camera, picked each
        /// frame from the aim, normal and retract states.
        /// </summary>
        float nextField;
        float weaponnextfield;
        Vector3 wantedrotation;
        bool canaim = true;
        /// <summary>
        /// Set for the 0.5 second grenade coroutine; while true, Update blocks firing and aiming.
        /// </summary>
        bool retract = false;
        bool isreloading = false;
        public Transform grenadethrower;
        public float runXrotation = 20;
        public Vector3 runposition = Vector3.zero;
        public Transform rayfirer;
        public Transform player;
        raycastfire weaponfirer;
        playercontroller playercontrol;
        weaponselector inventory;
        Animation myanimation;
        ThirdPersonAnimationController thirdPersonAnimationController;
        private Vector3 startingLocalRotation;
        bool canfire = true;
        bool canreload = true;
        /// <summary>
        /// Full-path hashes of the chest layer's fire and reload states, compared against layer 1
        /// of the animator to block new shots or reloads while either state is playing.
        /// </summary>
        private int trooperFireHash = Animator.StringToHash("ChestLayer.trooperFire");
        private int trooperReloadHash = Animator.StringToHash("ChestLayer.trooperReload");
        public float fireAnimationStateSpeed = 1f;
        public float reloadAnimationStateSpeed = 1f;
        /// <summary>
        /// Subtracted from the speed sent to the Animator, so with fireAnimationStateSpeed 1 and
        /// fireAnimSpeed 1.1 the chest layer's fire speed becomes 1.1 - 0.1 = 1.0.
        /// </summary>
        public float thirdPersonAnimationSpeedCompensator = 0.1f;
        [Header("Gun Clip Transform")]
        public Transform gunClipTransform;
        public Transform defaultGunClipTransform;
        public float gunClipPositionSetTimeAfterReload;
        public float gunClipPositionResetTimeAfterReload;
        public Vector3 reloadLocalPositionOfGunClip;
        AnimatorStateInfo _currentAnimtionStateInfo;
        Vector3 gunclipStartingLocalPosition;

        /// <summary>
        /// One-frame requests; Update consumes them and resets all four to false at its end, so a
        /// caller must set them again every frame.
        /// </summary>
        public bool FireInput { get; set; }
        public bool ReloadInput { get; set; }
        public bool ThrowGrenadeInput { get; set; }
        public bool AimInput { get; set; }
        public bool isGunFireReloadAnimationsPlayable = true;

        //================================UTILITY METHODS==========================================

        void Awake()
        {

            // Reports the starting ammo and damage to the shared properties component and
            // registers this weapon's functions with it.
            WeaponCommonProperties weaponCommonProperties = GetComponent<WeaponCommonProperties>();
            weaponCommonProperties.SetAmmoCount(currentammo, ammo);
            weaponCommonProperties.Damage = damage;

            weaponCommonProperties.RegisterWeaponFunctions(this, false);

            // The rest, aim, retract and run positions all start as the placed local position, and
            // both normal FOV values are read from the recoil camera.
            normalposition = myTransform.localPosition;
            aimposition = normalposition;
            retractPos = normalposition;
            runposition = normalposition;
            normalFOV = recoilCamera.GetComponent<Camera>().fieldOfView;
            weaponnormalFOV = recoilCamera.GetComponent<Camera>().fieldOfView;


            if (player == null)
                player = myTransform.root;
            thirdPersonAnimationController = GetComponentInParent<ThirdPersonAnimationController>();
            weaponfirer = rayfirer.GetComponent<raycastfire>();
            playercontrol = player.GetComponent<playercontroller>();
        }

        private void OnDestroy()
        {
            // Removes UpdateAmmoCount from the ammoCountUpdated event, but only when the
            // properties component is still present.
            if (GetComponent<WeaponCommonProperties>() != null)
                GetComponent<WeaponCommonProperties>().ammoCountUpdated -= UpdateAmmoCount;
        }

        /// <summary>
        /// Takes loaded and reserve counts from outside and overwrites both fields with no checks.
        /// </summary>
        public void UpdateAmmoCount(int currentAmmo, int totalAmmo)
        {
            currentammo = currentAmmo;
            ammo = totalAmmo;
        }

        void SetRuntimeAnimatorController()
        {
            if (thirdPersonAnimationController != null)
            {
                thirdPersonAnimationController.SetDefaultRuntimeAnimatorController();
            }
        }

        /// <summary>
        /// Restores the default controller, shows the default clip instead of the reload clip, and
        /// samples the fire clip at its final frame so the gun rests in that pose.
        /// </summary>
        void OnEnable()
        {
            SetRuntimeAnimatorController();

            if (defaultGunClipTransform != null)
                defaultGunClipTransform.gameObject.SetActive(true);


            if (gunClipTransform != null)
            {
                gunClipTransform.gameObject.SetActive(false);
            }

            // myanimation stays null until SetReferences has run, so this step is skipped on an
            // early enable.
            if (myanimation != null)
            {
                myanimation.Play(fireAnim.name);
                myanimation[fireAnim.name].normalizedTime = 1f;
                myanimation.Sample();
            }
        }

        /// <summary>
        /// Hides both clips and resets the Animator's fire and reload speed parameters to 1, so the
        /// character's next weapon starts from neutral speeds.
        /// </summary>
        void OnDisable()
        {
            defaultGunClipTransform.gameObject.SetActive(false);

            if (gunClipTransform != null)
            {
                gunClipTransform.gameObject.SetActive(false);
            }
            
            if(thirdPersonAnimationController != null)
            {
                thirdPersonAnimationController.animator.SetFloat(Constants.ReloadAnimationSpeedId, 1);
                thirdPersonAnimationController.animator.SetFloat(Constants.FireAnimationSpeedId, 1);
            }
        }

        /// <summary>
        /// Stores the clip's rest position and starting rotation, then calls onstart; myanimation
        /// must already be set by SetReferences or the Stop call fails.
        /// </summary>
        void Start()
        {
            if (gunClipTransform != null)
            {
                gunclipStartingLocalPosition = gunClipTransform.localPosition;
            }

            startingLocalRotation = myTransform.localEulerAngles;
            nextField = normalFOV;
            weaponnextfield = weaponnormalFOV;
            myanimation.Stop();
            onstart();
        }
        void Update()
        {
            // Instances held by other players do nothing here, so remote copies never fire, reload
            // or throw from input.
            if (!HasAuthorityToUse)
                return;

            // A reload is requested only when the clip is not exactly full and reserve ammo
            // remains.
            if (ReloadInput && currentammo != clipSize && ammo > 0)
            {
                reload();
            }
            weaponfirer.Inaccuracy = inaccuracy;


            // Throws are allowed at most once per second, timed by inventory.lastGrenade, which is
            // shared with the inventory.
            if (ThrowGrenadeInput && inventory.grenade > 0)
            {
                if (Time.timeSinceLevelLoad > inventory.lastGrenade + 1)
                {
                    inventory.lastGrenade = Time.timeSinceLevelLoad;
                    ThrowGrenade();
                }
            }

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
                // Aiming needs canaim, which reloads and grenade throws turn off for their
                // duration.
                if (AimInput && canaim)
                {//you are aiming
                    inaccuracy = spreadAim;
                    weaponnextfield = weaponaimFOV;
                    nextField = aimFOV;

                }
                else
                {
                    inaccuracy = spreadNormal;
                    weaponnextfield = weaponnormalFOV;//normalfield of view
                    nextField = normalFOV;

                }


            }
            // Below eight rounds, bullet meshes above the loaded count are hidden and nextbullet
            // points to the top one left; with 4 rounds, bullets 6 to 8 are hidden and bullet5
            // becomes nextbullet, so bullets 1 to 5 stay visible. A count of 7 matches no branch,
            // so the visuals and nextbullet keep what an earlier frame set.
            if (currentammo < 8)
            {
                if (currentammo == 6)
                {
                    bullet8.gameObject.SetActive(false);
                    nextbullet = bullet7;
                }
                else if (currentammo == 5)
                {
                    bullet7.gameObject.SetActive(false);
                    bullet8.gameObject.SetActive(false);
                    nextbullet = bullet6;
                }
                else if (currentammo == 4)
                {
                    nextbullet = bullet5;
                    bullet8.gameObject.SetActive(false);
                    bullet7.gameObject.SetActive(false);
                    bullet6.gameObject.SetActive(false);
                }
                else if (currentammo == 3)
                {
                    nextbullet = bullet4;
                    bullet8.gameObject.SetActive(false);
                    bullet7.gameObject.SetActive(false);
                    bullet6.gameObject.SetActive(false);
                    bullet5.gameObject.SetActive(false);
                }
                else if (currentammo == 2)
                {
                    nextbullet = bullet3;
                    bullet8.gameObject.SetActive(false);
                    bullet7.gameObject.SetActive(false);
                    bullet6.gameObject.SetActive(false);
                    bullet5.gameObject.SetActive(false);
                    bullet4.gameObject.SetActive(false);
                }
                else if (currentammo == 1)
                {
                    nextbullet = bullet2;
                    bullet8.gameObject.SetActive(false);
                    bullet7.gameObject.SetActive(false);
                    bullet6.gameObject.SetActive(false);
                    bullet5.gameObject.SetActive(false);
                    bullet4.gameObject.SetActive(false);
                    bullet3.gameObject.SetActive(false);
                }
                else if (currentammo == 0 || currentammo <= 0)
                {
                    nextbullet = bullet1;
                    bullet8.gameObject.SetActive(false);
                    bullet7.gameObject.SetActive(false);
                    bullet6.gameObject.SetActive(false);
                    bullet5.gameObject.SetActive(false);
                    bullet4.gameObject.SetActive(false);
                    bullet3.gameObject.SetActive(false);
                    bullet2.gameObject.SetActive(false);
                    bullet1.gameObject.SetActive(false);

                    if (ammo <= 0)
                    {
                        canfire = false;
                        canreload = false;
                        if (FireInput == true)
                        {
                            AudioManager.Instance.PlaySFXIfNotPlaying("dryfire", myTransform, 100f);
                        }
                    }
                    else
                    {
                        canreload = true;
                        reload();
                    }
                }

            }
            else
            {
                bullet8.gameObject.SetActive(true);
                bullet7.gameObject.SetActive(true);
                bullet6.gameObject.SetActive(true);
                bullet5.gameObject.SetActive(true);
                bullet4.gameObject.SetActive(true);
                bullet3.gameObject.SetActive(true);
                bullet2.gameObject.SetActive(true);
                bullet1.gameObject.SetActive(true);
                nextbullet = null;
            }

            // The crosshair is hidden while aiming, reloading or unable to fire, and shown only
            // when firing from the hip.
            if (isreloading == false && canfire)
            {
                if (weaponnextfield == weaponaimFOV)
                {
                    inventory.ShowAim(false);
                }
                else
                {
                    inventory.ShowAim(true);
                }
                if (FireInput == true)
                {
                    fire();
                }
            }
            else
                inventory.ShowAim(false);

            FireInput = false;
            ReloadInput = false;
            ThrowGrenadeInput = false;
            AimInput = false;
        }

        public void doRetract()
        {
        }

        /// <summary>
        /// Pushes spread, damage, range, force and projectile count to the raycast firer and loads
        /// the reserve into the inventory. This is the only place in this class that copies these
        /// values to the firer, so later changes reach it only when onstart runs again.
        /// </summary>
        void onstart()
        {
            if (weaponfirer == null)
                weaponfirer = rayfirer.GetComponent<raycastfire>();
            weaponfirer.Inaccuracy = inaccuracy;
            weaponfirer.damage = damage;
            weaponfirer.Range = range;
            weaponfirer.force = force;
            weaponfirer.projectilecount = projectilecount;

            if (inventory == null)
                inventory = player.GetComponent<weaponselector>();

            inventory.InitCurrentWeaponAmmo(ammo);
            inventory.ShowAim(false);
            myanimation.Stop();
            // A weapon brought back mid-reload starts a reload again; otherwise it plays the ready
            // sound and allows aiming and firing.
            if (isreloading)
            {
                reload();
            }
            else
            {

                AudioManager.Instance.PlaySFX(readySound, myTransform, 100.0F);

                canaim = true;
                canfire = true;


            }
        }

        /// <summary>
        /// Fires one round; Update calls it only while not reloading and able to fire.
        /// </summary>
        public void fire()
        {
            // Layer 1 is the chest layer whose state hashes are stored above.
            _currentAnimtionStateInfo = thirdPersonAnimationController.animator.GetCurrentAnimatorStateInfo(1);

            // While the chest layer is still in its fire or reload state the shot is refused and
            // the hidden next bullet is shown again, so one shot plays per fire animation.
            if ((_currentAnimtionStateInfo.fullPathHash == trooperFireHash
                    || _currentAnimtionStateInfo.fullPathHash == trooperReloadHash)
                &&
                    HasAuthorityToUse)
            {
                if (nextbullet != null)
                {
                    nextbullet.gameObject.SetActive(true);
                }
                return;
            }

            if (nextbullet != null)
            {
                nextbullet.gameObject.SetActive(false);
            }
            // An empty clip turns the shot into a reload request.
            if (currentammo <= 0 && HasAuthorityToUse)
            {
                reload();
                return;
            }

            flashthemuzzleMethod();
            weaponfirer.fire();
            AudioManager.Instance.PlaySFX(fireSound, myTransform, 100.0F);
            // The legacy clip plays at fireAnimationStateSpeed times fireAnimSpeed, and the
            // Animator gets the same value minus the compensator.
            myanimation[fireAnim.name].speed = fireAnimationStateSpeed * fireAnimSpeed;
            myanimation.Play(fireAnim.name);

            if (thirdPersonAnimationController != null)
            {
                thirdPersonAnimationController.animator.SetFloat(Constants.FireAnimationSpeedId, fireAnimationStateSpeed * fireAnimSpeed - thirdPersonAnimationSpeedCompensator);
                thirdPersonAnimationController.SetTrigger("Fire");
            }
            // The loaded count and the inventory's copy drop together after each shot.
            currentammo--;
            inventory.CurrentAmmo = currentammo;
            ejectshellMethod();
        }

        /// <summary>
        /// Starts a timed reload, blocked while the chest layer is in its fire or reload state,
        /// while canreload is false or while a reload is running. The blocks apply only with
        /// authority, since a non-authoritative instance always passes.
        /// </summary>
        public void reload()
        {
            _currentAnimtionStateInfo = thirdPersonAnimationController.animator.GetCurrentAnimatorStateInfo(1);

            if ((_currentAnimtionStateInfo.fullPathHash != trooperFireHash && _currentAnimtionStateInfo.fullPathHash != trooperReloadHash && canreload && isreloading == false) || (!HasAuthorityToUse))
            {
                inventory.ReloadWeapon();

                // The reloadAnim clip and sound play when more than 6 rounds remain or the clip is
                // empty, with at least 6 in reserve; every other case uses reload2Anim. With 3
                // loaded and 50 in reserve, reload2Anim plays.
                if ((currentammo > 6 || currentammo <= 0) && ammo >= 6)
                {
                    // The wait is the clip's length at its speed: a 2 second clip at speed 0.8
                    // gives 2 / 0.8 = 2.5 seconds.
                    Timing.RunCoroutine(setreload(myanimation[reloadAnim.name].length / reloadAnimationStateSpeed));
                    AudioManager.Instance.PlaySFX(reloadSound, myTransform, 100.0F);
                    myanimation[reloadAnim.name].speed = reloadAnimationStateSpeed;
                    myanimation.Play(reloadAnim.name);

                    if (thirdPersonAnimationController != null)
                    {
                        thirdPersonAnimationController.animator.SetFloat(Constants.ReloadAnimationSpeedId, reloadAnimationStateSpeed - thirdPersonAnimationSpeedCompensator);
                        thirdPersonAnimationController.SetTrigger("Reload");
                        // The loose clip is shown at its reload offset and later put back, at
                        // delays set per weapon and counted from this call.
                        Invoke("SetGunClipPosition", gunClipPositionSetTimeAfterReload);
                        Invoke("ResetGunClipPosition", gunClipPositionResetTimeAfterReload);
                    }
                }
                else
                {
                    Timing.RunCoroutine(setreload(myanimation[reload2Anim.name].length / reloadAnimationStateSpeed));
                    AudioManager.Instance.PlaySFX(reload2Sound, myTransform, 100.0F);
                    myanimation[reload2Anim.name].speed = reloadAnimationStateSpeed;
                    myanimation.Play(reload2Anim.name);

                    if (thirdPersonAnimationController != null)
                    {
                        thirdPersonAnimationController.animator.SetFloat(Constants.ReloadAnimationSpeedId, reloadAnimationStateSpeed - thirdPersonAnimationSpeedCompensator);
                        thirdPersonAnimationController.SetTrigger("Reload");
                        Invoke("SetGunClipPosition", gunClipPositionSetTimeAfterReload);
                        Invoke("ResetGunClipPosition", gunClipPositionResetTimeAfterReload);
                    }
                }
            }
        }

        /// <summary>
        /// Swaps the default clip for the loose reload clip and moves it to its reload pose.
        /// </summary>
        void SetGunClipPosition()
        {
            defaultGunClipTransform.gameObject.SetActive(false);

            if (gunClipTransform != null)
            {
                gunClipTransform.gameObject.SetActive(true);
                gunClipTransform.localPosition = reloadLocalPositionOfGunClip;
            }
        }

        /// <summary>
        /// Undoes SetGunClipPosition, returning the loose clip to the rest position saved in Start
        /// and showing the default clip again.
        /// </summary>
        void ResetGunClipPosition()
        {
            defaultGunClipTransform.gameObject.SetActive(true);

            if (gunClipTransform != null)
            {
                gunClipTransform.gameObject.SetActive(false);
                gunClipTransform.localPosition = gunclipStartingLocalPosition;
            }
        }

        /// <summary>
        /// Re-runs the onstart setup, which again pushes firer settings and plays the ready sound
        /// or resumes a pending reload.
        /// </summary>
        public void doNormal()
        {
            onstart();
        }

        /// <summary>
        /// Spawns a shell from the Bullet pool after a delay and pushes and spins it through its
        /// Rigidbody.
        /// </summary>
        IEnumerator<float> ejectshell(float waitTime)
        {
            yield return Timing.WaitForSeconds(waitTime);
            GameObject shellInstance = PathologicalGames.PoolManager.Pools["Bullet"].Spawn(shell, shellPos.transform.position, shellPos.transform.rotation).gameObject;
            shellInstance.GetComponent<Rigidbody>().AddRelativeForce(30, 80, 0);
            shellInstance.GetComponent<Rigidbody>().AddRelativeTorque(500, 20, 800);

        }

        /// <summary>
        /// Spawns a shell from the Bullet pool at shellPos with no added force and no delay, and
        /// only for the authoritative instance.
        /// </summary>
        void ejectshellMethod()
        {
            if (HasAuthorityToUse)
            {
                PathologicalGames.PoolManager.Pools["Bullet"].Spawn(shell, shellPos.transform.position, shellPos.transform.rotation);
            }
        }

        /// <summary>
        /// Runs for the whole reload time, blocking climbing, weapon switching and aiming. The
        /// rounds are moved 35% of the way through, and the blocks are lifted after the remaining
        /// 65%.
        /// </summary>
        IEnumerator<float> setreload(float waitTime)
        {
            //make so can not do the things while doing it
            playercontrol.canclimb = false;
            inventory.CanSwitch = false;
            int oldammo = currentammo;
            isreloading = true;
            canaim = false;
            yield return Timing.WaitForSeconds(waitTime * 0.35f);

            // Takes the smaller of the rounds needed and the reserve: with clipSize 20, 5 loaded
            // and 10 in reserve, 15 are needed, so 10 are added, giving 15 loaded and 0 in
            // reserve.
            int addition = Mathf.Clamp(clipSize - oldammo, clipSize - oldammo, ammo);
            currentammo = currentammo + addition;
            inventory.CurrentAmmo = currentammo;
            ammo = ammo - addition;
            inventory.UpdateCurrentWeaponAmmo(ammo);
            yield return Timing.WaitForSeconds(waitTime * 0.65f);

            isreloading = false;
            canaim = true;
            inventory.CanSwitch = true;
            playercontrol.canclimb = true;
        }

        /// <summary>
        /// Shows the muzzle with a random roll for 0.05 seconds and then hides it.
        /// </summary>
        IEnumerator<float> flashthemuzzle()
        {
            muzzle.transform.localEulerAngles = new Vector3(0, 0, Random.Range(0f, 360f));
            muzzle.gameObject.SetActive(true);
            yield return Timing.WaitForSeconds(0.05f);
            muzzle.gameObject.SetActive(false);
        }

        /// <summary>
        /// Reused across shots so the muzzle angle is built without a new vector each time; only
        /// its z component is ever changed.
        /// </summary>
        Vector3 _tempMuzzleRotation;

        /// <summary>
        /// Gives the muzzle a random roll from 0 to 360 degrees and shows it.
        /// </summary>
        void flashthemuzzleMethod()
        {
            _tempMuzzleRotation.z = Random.Range(0f, 360f);
            muzzle.transform.localEulerAngles = _tempMuzzleRotation;
            muzzle.gameObject.SetActive(true);
        }

        /// <summary>
        /// Holds retract for half a second while the grenade thrower is active, fires the GT
        /// trigger and sends throwstuff to the thrower. Afterwards it restores aiming and hides the
        /// thrower.
        /// </summary>
        IEnumerator<float> setThrowGrenade()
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
            canaim = true;
            grenadethrower.gameObject.SetActive(false);
        }

        /// <summary>
        /// Replaces the reserve count with the given value and passes it to the inventory.
        /// </summary>
        void pickAmmo(int inventoryAmmo)
        {
            ammo = inventoryAmmo;
            inventory.UpdateCurrentWeaponAmmo(ammo);
        }

        /// <summary>
        /// Updates the inventory's grenade state before starting the throw coroutine.
        /// </summary>
        public void ThrowGrenade()
        {
            inventory.ThrowGrenade();
            Timing.RunCoroutine(setThrowGrenade());
        }

        /// <summary>
        /// Gates Update, and inside fire and reload it decides whether the chest-layer and
        /// empty-clip checks apply.
        /// </summary>
        public bool HasAuthorityToUse { get; set; }

        public void SetPlayerAuthorityStatus(bool isLocal)
        {
            HasAuthorityToUse = isLocal;
        }

        public void InitializePlayerAuthority()
        {
            HasAuthorityToUse = true;
        }

        /// <summary>
        /// Changes only the stored damage; the raycast firer receives it the next time onstart
        /// runs.
        /// </summary>
        public void UpdateDamage(float damageReceived)
        {
            damage = damageReceived;
        }

        /// <summary>
        /// The new size affects the full-clip check in Update and the amount added by the next
        /// reload.
        /// </summary>
        public void UpdateClipSize(int clipSizeReceived)
        {
            clipSize = clipSizeReceived;
        }

        /// <summary>
        /// Expects the Animation at index 0, the default clip transform at 1 and bullet1 to bullet8
        /// at indices 2 to 9, so the list needs at least ten entries. The last entry's object is
        /// moved under gunClipTransform with a zero local pose.
        /// </summary>
        public void SetReferences(List<Component> references)
        {
            myanimation = (Animation)references[0];
            defaultGunClipTransform = (Transform)references[1];

            GameObject gunClip = references[references.Count - 1].gameObject;
            gunClip.transform.SetParent(gunClipTransform, false);
            gunClip.transform.localPosition = Constants.vector3Zero;
            gunClip.transform.localRotation = Constants.quaternionIdentity;

            bullet1 = (Transform)references[2];
            bullet2 = (Transform)references[3];
            bullet3 = (Transform)references[4];
            bullet4 = (Transform)references[5];
            bullet5 = (Transform)references[6];
            bullet6 = (Transform)references[7];
            bullet7 = (Transform)references[8];
            bullet8 = (Transform)references[9];
        }
    }
}
