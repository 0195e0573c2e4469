/*
 * Drives one weapon from four input flags that callers set and Update clears at the end of each
 * frame. Aiming eases the weapon into its aim pose and narrows both camera fields of view, firing
 * goes through raycastfire and spends one round, and an empty clip starts a reload that moves
 * rounds from the reserve halfway through the reload time. Awake registers the weapon with
 * WeaponCommonProperties and caches components, and Start records the resting pose and calls
 * onstart to push stats into the firer and inventory. FPS weapons allow fire and reload only while
 * no legacy Animation is playing; third-person weapons check the Animator chest layer instead.
 * myanimation and the shell, muzzle and scope references are only assigned in SetReferences.
 */
using System.Collections.Generic;
using UnityEngine;
using PathologicalGames;
using MovementEffects;
using Weapon;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class genericShooter : MonobehaviorBase, IWeaponFunctions
    {
        public CharacterType characterType;
        public float aimFOV = 45;
        public float normalFOV = 65;
        public float weaponnormalFOV = 32.0f;
        public float weaponaimFOV = 20.0f;
        public Vector3 normalposition;
        public Vector3 aimposition;
        public Vector3 retractPos;
        public float speed = 1;
        public int projectilecount = 1;
        /// <summary>
        /// Current spread, copied into the firer every frame; Update switches it between
        /// spreadNormal and spreadAim.
        /// </summary>
        float inaccuracy = 0.02f;
        public float spreadNormal = 0.08f;
        public float spreadAim = 0.02f;
        public float force = 500;
        public float damage = 50;
        public float range = 100;
        public float smoothdamping = 2;
        public float recoil = 5;
        public string fireSound;
        public string readySound;
        public string reloadSound;
        public AnimationClip fireAnim;
        public AnimationClip reloadAnim;
        public AnimationClip readyAnim;
        public AnimationClip hideAnim;
        public float fireAnimSpeed = 1.1f;
        public int ammo = 200;
        public int currentammo = 20;
        public int clipSize = 20;
        public GameObject shell;
        public Transform shellPos;
        public float shellejectdelay;
        public Transform muzzle;
        public Camera weaponcamera;
        public Transform recoilCamera;
        public float runXrotation = 20.0f;
        public float runYrotation = 0.0f;
        public Vector3 runposition = Vector3.zero;

        /// <summary>
        /// Target fields of view that Update eases the main and weapon cameras towards; each frame
        /// sets them to the aim or normal values.
        /// </summary>
        float nextField = 0.0f;
        float weaponnextfield = 0.0f;
        Vector3 wantedrotation;
        /// <summary>
        /// Set by setThrowGrenade for half a second; while true, firing and aiming are blocked and
        /// the FPS weapon moves towards retractPos.
        /// </summary>
        bool retract = false;
        /// <summary>
        /// True for the whole of setreload, which blocks the crosshair and firing in Update.
        /// </summary>
        bool isreloading = false;
        bool canaim = true;
        bool canfire = true;
        bool canreload = true;

        public Transform grenadethrower;
        public Transform rayfirer;
        public Transform player;
        raycastfire weaponfirer;
        playercontroller playercontrol;
        weaponselector inventory;
        Animation myanimation;
        /// <summary>
        /// Full-path hashes of the chest-layer fire and reload states; third-person fire and reload
        /// compare Animator layer 1 against these so neither starts while one of those states is
        /// active.
        /// </summary>
        int trooperFireHash = Animator.StringToHash("ChestLayer.trooperFire");
        int trooperReloadHash = Animator.StringToHash("ChestLayer.trooperReload");

        public float fireAnimationStateSpeed = 1.0f;
        public float reloadAnimationStateSpeed = 1.0f;
        /// <summary>
        /// Subtracted from the third-person fire and reload Animator speed parameters.
        /// </summary>
        public float thirdPersonAnimationSpeedCompensator = 0.1f;
        public bool isGunFireReloadAnimationsPlayable = true;
        public bool playHideAnimation = true;

        ThirdPersonAnimationController thirdPersonAnimationController;

        Vector3 startingLocalRotation;
        public Transform gunClipTransform;
        public Transform defaultGunClipTransform;
        private AnimatorStateInfo _currentAnimtionStateInfo;

        /// <summary>
        /// Delays passed to Invoke after a third-person reload trigger, for swapping the visible
        /// clip object in and back out.
        /// </summary>
        public float gunClipPositionSetTimeAfterReload;
        public float gunClipPositionResetTimeAfterReload;

        public Vector3 reloadLocalPositionOfGunClip;
        Vector3 gunclipStartingLocalPosition;

        public Material scopeMaterialAim;
        public Material scopeMaterial;
        public MeshRenderer scope;

        public Camera scopeCamera;

        //zero garbage
        private Camera _currentMainCamera;
        /// <summary>
        /// Working copy of the weapon's local position that aim and retract movement step from;
        /// OnEnable captures it from the transform.
        /// </summary>
        private Vector3 _tempLocalPosition;
        private float _step;
        private float _newField;
        private float _newfieldweapon;
        private float _currentField;
        private float _currentFieldWeapon;
        private float _deltaTime;
        private Vector3 _tempMuzzleRotation = Constants.vector3Zero;

        /// <summary>
        /// One-frame inputs: Update reads them and then resets all four to false, so each set acts
        /// for a single frame.
        /// </summary>
        public bool FireInput { get; set; }
        public bool ReloadInput { get; set; }
        public bool ThrowGrenadeInput { get; set; }
        public bool AimInput { get; set; }

        /// <summary>
        /// Pushes the configured ammo and damage into WeaponCommonProperties and registers this
        /// object as its weapon functions, passing whether it is FPS. For third person, the aim
        /// position equals the resting position and both normal fields of view come from the recoil
        /// camera.
        /// </summary>
        private void Awake()
        {
            WeaponCommonProperties weaponCommonProperties = GetComponent<WeaponCommonProperties>();
            weaponCommonProperties.SetAmmoCount(currentammo,ammo);
            weaponCommonProperties.Damage = damage;
            weaponCommonProperties.RegisterWeaponFunctions(this, characterType == CharacterType.FPS);

            normalposition = myTransform.localPosition;
            retractPos = normalposition;
            if (characterType == CharacterType.ThirdPerson)
            {
                aimposition = normalposition;
                normalFOV = recoilCamera.GetComponent<Camera>().fieldOfView;
                weaponnormalFOV = recoilCamera.GetComponent<Camera>().fieldOfView;
            }
            runposition = normalposition;
            // Without an assigned player, the hierarchy root is used, and playercontroller and
            // weaponselector are looked up from it.
            if (player == null)
            {
                player = myTransform.root;
            }

            weaponfirer = rayfirer.GetComponent<raycastfire>();
            playercontrol = player.GetComponent<playercontroller>();
            inventory = player.GetComponentInParent<weaponselector>();

            thirdPersonAnimationController = GetComponentInParent<ThirdPersonAnimationController>();

            _currentMainCamera = recoilCamera.GetComponent<Camera>();
        }

        /// <summary>
        /// Records the reload clip's start position and the resting rotation, starts both camera
        /// targets at their normal fields of view, and calls onstart.
        /// </summary>
        void Start()
        {
            if (gunClipTransform != null)
                gunclipStartingLocalPosition = gunClipTransform.localPosition;
            startingLocalRotation = myTransform.localEulerAngles;
            nextField = normalFOV;
            if (myanimation != null)
                myanimation.Stop();
            weaponnextfield = weaponnormalFOV;
            inaccuracy = spreadNormal;
            onstart();
            // OnEnable runs before Start, so _tempLocalPosition was captured earlier; this snaps
            // the transform to the resting pose.
            myTransform.localPosition = normalposition;
        }

        void SetRuntimeAnimatorController()
        {
            if (thirdPersonAnimationController != null)
            {
                thirdPersonAnimationController.SetDefaultRuntimeAnimatorController();
            }
        }

        /// <summary>
        /// Shows the default clip and hides the reload clip. It then samples the fire clip at its
        /// end and stops it, leaving the weapon in that pose with nothing playing, which FPS fire()
        /// needs before it will shoot.
        /// </summary>
        void OnEnable()
        {
            if (characterType == CharacterType.ThirdPerson)
            {
                SetRuntimeAnimatorController();
            }

            if (gunClipTransform != null)
                gunClipTransform.gameObject.SetActive(false);
            if (defaultGunClipTransform != null)
                defaultGunClipTransform.gameObject.SetActive(true);

            if (myanimation != null)
            {
                myanimation.Play(fireAnim.name);
                myanimation[fireAnim.name].normalizedTime = 1;
                myanimation.Sample();
                myanimation.Stop();
            }

            _tempLocalPosition = myTransform.localPosition;
        }

        /// <summary>
        /// Hides both clip objects and resets both Animator speed parameters to 1, so they don't
        /// keep this weapon's scaled values.
        /// </summary>
        void OnDisable()
        {
            if (gunClipTransform != null)
                gunClipTransform.gameObject.SetActive(false);
            if (defaultGunClipTransform != null)
                defaultGunClipTransform.gameObject.SetActive(false);

            if (thirdPersonAnimationController != null)
            {
                thirdPersonAnimationController.animator.SetFloat(Constants.ReloadAnimationSpeedId, 1);
                thirdPersonAnimationController.animator.SetFloat(Constants.FireAnimationSpeedId, 1);
            }
        }

        /// <summary>
        /// Removes UpdateAmmoCount from the ammoCountUpdated event when the component still exists.
        /// </summary>
        private void OnDestroy()
        {
            if (GetComponent<WeaponCommonProperties>() != null)
                GetComponent<WeaponCommonProperties>().ammoCountUpdated -= UpdateAmmoCount;
        }

        /// <summary>
        /// Receives the clip count and reserve count together and overwrites both fields.
        /// </summary>
        public void UpdateAmmoCount(int currentAmmo, int totalAmmo)
        {
            currentammo = currentAmmo;
            ammo = totalAmmo;
        }

        /// <summary>
        /// Third-person copies without authority skip all input handling. Otherwise the order is:
        /// manual reload, camera field of view easing, grenade throw, pose and spread for
        /// retract/aim/rest, empty-clip handling, then crosshair and fire.
        /// </summary>
        void Update()
        {
            if ((int)characterType == (int)CharacterType.ThirdPerson && !HasAuthorityToUse)
                return;

            if (ReloadInput)
            {
                // A manual reload runs only if the clip is not already full and some reserve
                // remains.
                if (currentammo != clipSize && ammo > 0)
                    reload();
            }

            _deltaTime = Time.deltaTime;
            // Movement per frame is speed times frame time; retracting uses twice this step.
            _step = speed * _deltaTime;

            weaponfirer.Inaccuracy = inaccuracy;
            if (characterType == CharacterType.FPS)
            {
                _currentField = _currentMainCamera.fieldOfView;
                _currentFieldWeapon = weaponcamera.fieldOfView;

                if (((_currentField - nextField) > 0.02f) || ((_currentField - nextField) < 0.02f))
                {
                    // Interpolates with t = deltaTime * 2, so the field of view closes a fraction
                    // of the remaining gap each frame rather than moving at a fixed rate.
                    _newField = FastImplementations.Lerp(_currentField, nextField, _deltaTime * 2);
                    _currentMainCamera.fieldOfView = _newField;

                }

                if (((_currentFieldWeapon - weaponnextfield) > 0.02f) || ((_currentFieldWeapon - weaponnextfield) < 0.02f))
                {
                    _newfieldweapon = FastImplementations.Lerp(_currentFieldWeapon, weaponnextfield, (_deltaTime * 2));
                    weaponcamera.fieldOfView = _newfieldweapon;
                }
            }

            if (ThrowGrenadeInput)
            {
                if (inventory.grenade > 0)
                {
                    // FPS weapons need myanimation and must not be playing the reload clip;
                    // third-person weapons skip this check.
                    if (((myanimation != null && !myanimation.IsPlaying(reloadAnim.name)) || characterType == CharacterType.ThirdPerson))
                    {
                        // Allows at most one throw per second; the timestamp is kept on the
                        // inventory rather than on this weapon.
                        if (Time.timeSinceLevelLoad > inventory.lastGrenade + 1.0f)
                        {
                            inventory.lastGrenade = Time.timeSinceLevelLoad;

                            ThrowGrenade();
                        }
                    }
                }
            }

            if (retract)
            {
                canfire = false;
                canaim = false;
                if (characterType == CharacterType.FPS)
                {
                    // Moves only while the weapon is further than the tolerance from the target,
                    // writing the transform only when it changes.
                    if (!FastImplementations.Equal(_tempLocalPosition, retractPos, 1e-07f))
                    {
                        _tempLocalPosition = FastImplementations.MoveTowards(_tempLocalPosition, retractPos, _step * 2);
                        myTransform.localPosition = _tempLocalPosition;
                    }
                }
                weaponnextfield = weaponnormalFOV;
                nextField = normalFOV;
            }
            else
            {
                canfire = true;
                wantedrotation = startingLocalRotation;

                if (AimInput && canaim)
                {
                    inaccuracy = spreadAim;
                    // Materials are compared by hash code so the swap and the scope camera toggle
                    // happen only on the frame the state changes; all four references must be set
                    // for either to run.
                    if (scope && scope.sharedMaterial && scopeMaterialAim && scope.sharedMaterial.GetHashCode() != scopeMaterialAim.GetHashCode())
                    {
                        scope.sharedMaterial = scopeMaterialAim;
                        scopeCamera.gameObject.SetActive(true);
                    }
                    if (characterType == CharacterType.FPS)
                    {
                        if (!FastImplementations.Equal(_tempLocalPosition, aimposition, 1e-07f))
                        {
                            _tempLocalPosition = FastImplementations.MoveTowards(_tempLocalPosition, aimposition, _step);
                            myTransform.localPosition = _tempLocalPosition;
                        }
                    }
                    weaponnextfield = weaponaimFOV;
                    nextField = aimFOV;
                }
                else
                {
                    inaccuracy = spreadNormal;
                    if (scope && scope.sharedMaterial && scopeMaterial && scope.sharedMaterial.GetHashCode() != scopeMaterial.GetHashCode())
                    {
                        scope.sharedMaterial = scopeMaterial;
                        scopeCamera.gameObject.SetActive(false);
                    }
                                       
                    if (characterType == CharacterType.FPS)
                    {
                        if (!FastImplementations.Equal(_tempLocalPosition, normalposition, 1e-07f))
                        {
                            _tempLocalPosition = FastImplementations.MoveTowards(_tempLocalPosition, normalposition, _step);
                            myTransform.localPosition = _tempLocalPosition;
                        }
                    }
                    weaponnextfield = weaponnormalFOV;
                    nextField = normalFOV;
                }
            }

            // If the clip is empty and there is no reserve, fire and reload are blocked and a fire
            // press plays the dry-fire sound unless it is already playing. If reserve remains,
            // reload is requested every frame until one of its own checks lets it start.
            if (currentammo == 0 || currentammo <= 0)
            {
                if (ammo <= 0)
                {
                    canfire = false;
                    canreload = false;
                    if (FireInput)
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

            // The crosshair shows only when not reloading, able to fire and not aiming; while
            // aiming it stays hidden.
            if (isreloading == false)
            {
                if (canfire == true)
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
            }
            else
            {
                inventory.ShowAim(false);
            }

            // Cleared last so the inputs act for this frame only.
            FireInput = false;
            ReloadInput = false;
            ThrowGrenadeInput = false;
            AimInput = false;
        }

        /// <summary>
        /// Plays the hide clip only when allowed, assigned and an Animation exists.
        /// </summary>
        public void doRetract()
        {
            if (playHideAnimation && hideAnim != null && myanimation != null)
            {
                myanimation.Play(hideAnim.name);
            }
        }

        /// <summary>
        /// Called from Start and doNormal. It resolves the inventory and firer if they are missing,
        /// registers the reserve ammo and copies spread, damage, range, force and projectile count
        /// into the firer. If a reload was in progress it calls reload; otherwise it plays the
        /// ready sound and re-enables aim, fire and crosshair.
        /// </summary>
        void onstart()
        {
            if (inventory == null)
            {
                inventory = player.GetComponentInParent<weaponselector>();
            }
            inventory.InitCurrentWeaponAmmo(ammo);
            if (weaponfirer == null)
            {
                weaponfirer = rayfirer.GetComponent<raycastfire>();
            }
            weaponfirer.Inaccuracy = inaccuracy;
            weaponfirer.damage = damage;
            weaponfirer.Range = range;
            weaponfirer.force = force;
            weaponfirer.projectilecount = projectilecount;

            inventory.ShowAim(false);
            if (myanimation != null)
                myanimation.Stop();
            if (isreloading)
            {
                reload();
            }
            else
            {
                AudioManager.Instance.PlaySFX(readySound, myTransform, 100f);

                canaim = true;
                canfire = true;
                inventory.ShowAim(true);
            }
        }

        /// <summary>
        /// With authority and an empty clip, this reloads instead of shooting; copies without
        /// authority skip that check. A shot flashes the muzzle, fires the raycast, plays sound and
        /// animation, spends one round, reports it to the inventory and spawns a shell.
        /// </summary>
        void FireExecution()
        {
            if (currentammo <= 0 && HasAuthorityToUse)
            {
                reload();
                return;
            }

            flashthemuzzleMethod();
            weaponfirer.fire();
            AudioManager.Instance.PlaySFX(fireSound, myTransform, 100f);

            if (isGunFireReloadAnimationsPlayable && myanimation != null)
            {
                // Playback speed is the product of both factors, for example 1.0 * 1.1 = 1.1.
                myanimation[fireAnim.name].speed = fireAnimationStateSpeed * fireAnimSpeed;
                myanimation.Play(fireAnim.name);
            }

            if (characterType == CharacterType.ThirdPerson)
            {
                FireAnimation();
            }
            currentammo--;
            inventory.CurrentAmmo = currentammo;

            ejectshellMethod(shellejectdelay);
        }

        void FireAnimation()
        {
            if (thirdPersonAnimationController != null)
            {
                // For example 1.0 * 1.1 - 0.1 gives an Animator fire speed of 1.0.
                thirdPersonAnimationController.animator.SetFloat(Constants.FireAnimationSpeedId, fireAnimationStateSpeed * fireAnimSpeed - thirdPersonAnimationSpeedCompensator);
                thirdPersonAnimationController.SetTrigger("Fire");
            }
        }

        void ReloadAnimation()
        {
            if (thirdPersonAnimationController != null)
            {
                // For example a reload speed of 1.0 minus 0.1 gives 0.9.
                thirdPersonAnimationController.animator.SetFloat(Constants.ReloadAnimationSpeedId, reloadAnimationStateSpeed - thirdPersonAnimationSpeedCompensator);
                thirdPersonAnimationController.SetTrigger("Reload");

                Invoke("SetGunClipPosition", gunClipPositionSetTimeAfterReload);
                Invoke("ResetGunClipPosition", gunClipPositionResetTimeAfterReload);
            }
        }

        /// <summary>
        /// The inventory handles the grenade itself; the coroutine retracts this weapon while the
        /// throw plays.
        /// </summary>
        public void ThrowGrenade()
        {
            inventory.ThrowGrenade();
            Timing.RunCoroutine(setThrowGrenade());
        }

        /// <summary>
        /// FPS shots wait until no legacy animation is playing, so the fire clip's length limits
        /// the fire rate. Third-person shots need layer 1 to be outside the fire and reload states
        /// and the legacy clip to be idle. Copies without authority bypass both checks.
        /// </summary>
        public void fire()
        {
            if (characterType == CharacterType.FPS && !myanimation.isPlaying)
            {
                FireExecution();
            }
            else if (characterType == CharacterType.ThirdPerson)
            {
                _currentAnimtionStateInfo = thirdPersonAnimationController.animator.GetCurrentAnimatorStateInfo(1);
                if ((_currentAnimtionStateInfo.fullPathHash != trooperFireHash && _currentAnimtionStateInfo.fullPathHash != trooperReloadHash) || !HasAuthorityToUse)
                {
                    if (myanimation != null)
                    {
                        if (!myanimation.isPlaying || !HasAuthorityToUse)
                        {
                            FireExecution();
                        }
                    }
                    else
                    {
                        FireExecution();
                    }
                }
            }
        }

        /// <summary>
        /// Reload time is the clip length divided by its speed: a 2 s clip at speed 1 takes 2
        /// s, and at speed 0.8 it takes 2 / 0.8 = 2.5 s. setreload adds the ammo at half of that
        /// time.
        /// </summary>
        private void ReloadExecution()
        {
            float time = myanimation[reloadAnim.name].length / reloadAnimationStateSpeed;
            Timing.RunCoroutine(setreload(time));
            AudioManager.Instance.PlaySFX(reloadSound, myTransform, 100f);

            if (characterType == CharacterType.ThirdPerson)
            {
                // Third-person weapons also play the legacy reload clip at the state speed.
                myanimation[reloadAnim.name].speed = reloadAnimationStateSpeed;
            }

            if (isGunFireReloadAnimationsPlayable)
            {
                myanimation.Play(reloadAnim.name);
            }

            if (characterType == CharacterType.ThirdPerson)
            {
                ReloadAnimation();
            }
        }

        /// <summary>
        /// Hides the default clip and shows the reload clip at its reload position.
        /// </summary>
        private void SetGunClipPosition()
        {
            defaultGunClipTransform.gameObject.SetActive(false);
            if (gunClipTransform != null)
            {
                gunClipTransform.gameObject.SetActive(true);
                gunClipTransform.localPosition = reloadLocalPositionOfGunClip;
            }

        }

        /// <summary>
        /// Restores the default clip and returns the reload clip to the position recorded in Start.
        /// </summary>
        private void ResetGunClipPosition()
        {
            defaultGunClipTransform.gameObject.SetActive(true);
            if (gunClipTransform != null)
            {
                gunClipTransform.gameObject.SetActive(false);
                gunClipTransform.localPosition = gunclipStartingLocalPosition;
            }
        }

        /// <summary>
        /// An FPS reload needs no animation playing, canreload and no reload already running. A
        /// third-person reload needs only the Animator layer check, which copies without authority
        /// bypass. Both paths tell the inventory before starting the timing.
        /// </summary>
        public void reload()
        {
            DebugHelper.Log("Reload Called in : " + myTransform.root.name, GetType().Name);
            if (characterType == CharacterType.FPS && !myanimation.isPlaying && canreload && !isreloading)
            {
                inventory.ReloadWeapon();
                ReloadExecution();
            }
            else if (characterType == CharacterType.ThirdPerson)
            {
                _currentAnimtionStateInfo = thirdPersonAnimationController.animator.GetCurrentAnimatorStateInfo(1);
                if ((_currentAnimtionStateInfo.fullPathHash != trooperFireHash && _currentAnimtionStateInfo.fullPathHash != trooperReloadHash) || !HasAuthorityToUse)
                {
                    inventory.ReloadWeapon();
                    ReloadExecution();
                }
            }
        }

        /// <summary>
        /// Re-runs onstart, which restores aim and fire or calls reload.
        /// </summary>
        public void doNormal()
        {
            onstart();
        }

        IEnumerator<float> ejectshell(float waitTime)
        {
            yield return Timing.WaitForSeconds(waitTime);
            GameObject shellInstance = PoolManager.Pools["Bullet"].Spawn(shell, shellPos.transform.position, shellPos.transform.rotation).gameObject;
            shellInstance.GetComponent<Rigidbody>().AddRelativeForce(30, 80, 0);
            shellInstance.GetComponent<Rigidbody>().AddRelativeTorque(500, 20, 800);
        }

        /// <summary>
        /// Only the authoritative instance spawns a shell from the Bullet pool at shellPos.
        /// </summary>
        void ejectshellMethod(float waitTime)
        {
            if (HasAuthorityToUse)
                Timing.RunCoroutine(ejectshell(waitTime));
        }

        IEnumerator<float> deactivateShell(float waitTime)
        {
            yield return Timing.WaitForSeconds(waitTime);
        }

        /// <summary>
        /// Climbing, weapon switching and aiming stay blocked for the whole wait. The ammo transfer
        /// happens at the midpoint, and the flags are released after the second half.
        /// </summary>
        IEnumerator<float> setreload(float waitTime)
        {
            playercontrol.canclimb = false;
            inventory.CanSwitch = false;
            int oldammo = currentammo;
            isreloading = true;
            canaim = false;
            yield return Timing.WaitForSeconds(waitTime * 0.5f);
            // Because the lower bound equals the value, this yields the smaller of the missing
            // rounds and the reserve: clip 20 holding 5 with 100 in reserve adds 15, and with 8 in
            // reserve it adds 8.
            int addition = Mathf.Clamp(clipSize - oldammo, clipSize - oldammo, ammo);
            currentammo += addition;
            inventory.CurrentAmmo = currentammo;
            ammo -= addition;
            inventory.UpdateCurrentWeaponAmmo(ammo);
            yield return Timing.WaitForSeconds(waitTime * 0.5f);
            isreloading = false;
            canaim = true;
            inventory.CanSwitch = true;
            playercontrol.canclimb = true;
        }

        IEnumerator<float> flashthemuzzle()
        {
            muzzle.gameObject.SetActive(true);
            yield return Timing.WaitForSeconds(0.05f);
            muzzle.gameObject.SetActive(false);
        }

        /// <summary>
        /// A random roll from 0 to 360 degrees about z makes successive flashes look different.
        /// </summary>
        void flashthemuzzleMethod()
        {
            _tempMuzzleRotation.z = Random.Range(0f, 360f);
            muzzle.transform.localEulerAngles = _tempMuzzleRotation;
            muzzle.gameObject.SetActive(true);
        }

        /// <summary>
        /// Retracts for 0.5 s. It enables the thrower object, fires the third-person GT trigger,
        /// sends throwstuff to the thrower, then re-enables aiming and hides the thrower.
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
        /// Overwrites the reserve with the inventory's count and reports it back.
        /// </summary>
        void pickAmmo(int inventoryAmmo)
        {
            //This is used to update the ammo form the inventory -For pickups
            ammo = inventoryAmmo;
            inventory.UpdateCurrentWeaponAmmo(ammo);
        }

        /// <summary>
        /// When false, third-person Update does nothing, no shells spawn, and an empty clip does
        /// not trigger a reload from FireExecution.
        /// </summary>
        public bool HasAuthorityToUse { get; set; }

        public void SetPlayerAuthorityStatus(bool isLocal)
        {
            HasAuthorityToUse = isLocal;
        }

        public void InitializePlayerAuthority()
        {
            HasAuthorityToUse = true;//Single Player
        }

        /// <summary>
        /// Only the field changes; the firer receives damage in onstart, so the new value reaches
        /// it on the next onstart.
        /// </summary>
        public void UpdateDamage(float damageReceived)
        {
            damage = damageReceived;
        }

        public void UpdateClipSize(int clipSizeReceived)
        {
            clipSize = clipSizeReceived;
        }

        /// <summary>
        /// Index 0 is always the Animation. FPS lists give shell position, muzzle and optionally
        /// scope and scope camera at 1 to 4. Third-person lists give the default clip at 1, and
        /// their last element is reparented under gunClipTransform with zero local position and
        /// identity rotation.
        /// </summary>
        public void SetReferences(List<Component> references)
        {
            myanimation = (Animation)references[0];

            if (characterType == CharacterType.FPS)
            {
                shellPos = (Transform)references[1];
                muzzle = (Transform)references[2];
                if (references.Count > 3)
                    scope = (MeshRenderer)references[3];
                if (references.Count > 4)
                    scopeCamera = (Camera)references[4];
            }
            else
            {
                defaultGunClipTransform = (Transform)references[1];
                var gunClip = references[references.Count - 1].gameObject;
                gunClip.transform.SetParent(gunClipTransform, false);
                gunClip.transform.localPosition = Constants.vector3Zero;
                gunClip.transform.localRotation = Constants.quaternionIdentity;
            }
        }
    }
}
