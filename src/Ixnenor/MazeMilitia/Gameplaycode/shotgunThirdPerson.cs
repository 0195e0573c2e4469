/*
 * Turns per-frame input flags into shotgun firing, shell-by-shell reloading, grenade throws and
 * aim state for a third-person character. When the component has authority, Update reads
 * FireInput, ReloadInput, ThrowGrenadeInput and AimInput, acts on them, then clears all four, so
 * callers set them again each frame. Firing and reloading run as MovementEffects coroutines that
 * drive a legacy Animation component (supplied through SetReferences) alongside an Animator
 * reached through ThirdPersonAnimationController, and they push ammo counts to weaponselector.
 * OnEnable swaps in the shotgun animator controller after a short delay, and OnDisable puts the
 * saved controller back unless a grenade throw is underway.
 */
using System.Collections.Generic;
using MovementEffects;
using PathologicalGames;
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class shotgunThirdPerson : MonobehaviorBase, IWeaponFunctions
    {
        public float aimFOV = 45f;
        /// <summary>
        /// The inspector value is replaced in Awake by the recoil camera's field of view, and
        /// weaponnormalFOV is replaced the same way.
        /// </summary>
        public float normalFOV = 65f;
        float nextField = 0;
        public float weaponnormalFOV = 32f;
        public float weaponaimFOV = 20f;
        float weaponnextfield = 0;
        public float speed = 1f;
        
        /// <summary>
        /// Copied to raycastfire in onstart, so a change only reaches the firer on the next
        /// onstart.
        /// </summary>
        public int projectilecount = 1;      
        /// <summary>
        /// Starts at spreadNormal in Start, is switched between spreadNormal and spreadAim every
        /// frame in Update, and is pushed to weaponfirer on each authorised frame.
        /// </summary>
        float inaccuracy = 0.02f;
        public float spreadNormal = 0.08f;
        public float spreadAim = 0.02f;
        public float force = 500;
        public float damage = 50;
        public float range = 100;
        public float smoothdamping = 2f;
        public float recoil = 5;
        Vector3 wantedrotation;
        /// <summary>
        /// Reserve rounds outside the clip; each reload step moves one round from here to
        /// currentammo.
        /// </summary>
        public int ammo = 200;
        public int currentammo = 20;
        public int clipSize = 20;
        public float runXrotation = 20;
        public float runYrotation = 0;
        public Vector3 runposition = Vector3.zero;
        /// <summary>
        /// Used only to compute the reload time reported to WeaponCommonProperties, as rounds to
        /// load × perBulletReloadTime + pumpingTime; the reload coroutine's own waits come from
        /// clip lengths instead.
        /// </summary>
        public float perBulletReloadTime = 0.875f;
        public float pumpingTime = 1.2f;
        public Vector3 normalposition;
        public Vector3 aimposition;
        public Vector3 retractPos;
        public string fireSound;
        public string pumpSound;
        public string readySound;
        public string reloadonceSound;
        public string reloadlastSound;
        public AnimationClip fireAnim;
        public AnimationClip toreloadAnim;
        public AnimationClip reloadonceAnim;
        public AnimationClip reloadlastAnim;
        public AnimationClip readyAnim;
        public AnimationClip pumpAnim;
        public AnimationClip hideAnim;
        private bool canaim = true;
        /// <summary>
        /// Set true for the length of a grenade throw; while true, Update blocks firing and aiming.
        /// </summary>
        private bool retract = false;
        private bool canfire = true;
        private bool canreload = true;
        /// <summary>
        /// True for the whole run of setreload; reload will not start a second coroutine while it
        /// is set, and Update hides the crosshair and skips firing.
        /// </summary>
        private bool isreloading = false;
        
        public GameObject shell;
        public Transform shellPos;
        public float shellejectdelay;
        public Transform muzzle;
        public Camera weaponcamera;
        public Transform recoilCamera;
        public Transform grenadethrower;
        public Transform rayfirer;
        private raycastfire weaponfirer;
        public Transform player;
        private playercontroller playercontrol;
        private weaponselector inventory;
        private Animation myanimation;
        private ThirdPersonAnimationController thirdPersonAnimationController;
        public RuntimeAnimatorController defaultRuntimeAnimatorController;
        public RuntimeAnimatorController shotgunRuntimeAnimatorController;
        private int trooperFireHash = Animator.StringToHash("ChestLayer.trooperFire");
        /// <summary>
        /// fire and reload compare the animator's layer-1 state against this hash and only act
        /// while the chest layer is in the aim state, or when this copy has no authority.
        /// </summary>
        private int trooperAimHash = Animator.StringToHash("ChestLayer.trooperAim");
        private int trooperPumpHash = Animator.StringToHash("ChestLayer.trooperPump");
        private int trooperReloadStartHash = Animator.StringToHash("ChestLayer.trooperReloadStart");
        private int trooperReloadOnceHash = Animator.StringToHash("ChestLayer.trooperReloadOnce");
        private int trooperReloadEndHash = Animator.StringToHash("ChestLayer.trooperReloadEnd");
        
        private Vector3 startingLocalRotation;
        private Vector3 gunclipStartingLocalPosition;
        private AnimatorStateInfo _currentAnimatorStateInfo;
        public float fireAnimationStateSpeed = 1f;
        public float reloadAnimationStateSpeed = 1f;
        /// <summary>
        /// Subtracted from the state speeds before they are sent to the Animator; with the
        /// defaults, 1 − 0.1 sends 0.9.
        /// </summary>
        public float thirdPersonAnimationSpeedCompensator = 0.1f;
        /// <summary>
        /// Keeps OnDisable from restoring the default animator controller while a grenade throw is
        /// in progress.
        /// </summary>
        private bool _isGrenadeThrowing = false;
        /// <summary>
        /// Reused for each muzzle flash so that only its z value is rewritten, instead of building
        /// a new vector.
        /// </summary>
        private Vector3 _tempMuzzleRotation = Constants.vector3Zero;
        
        /// <summary>
        /// Input flags written by the caller; Update clears all four at the end of each authorised
        /// frame.
        /// </summary>
        public bool FireInput { get; set; }
        public bool ReloadInput { get; set; }
        public bool ThrowGrenadeInput { get; set; }
        public bool AimInput { get; set; }

        private void Awake()
        {
            var weaponCommonProperties = GetComponent<WeaponCommonProperties>();
            // Publishes the starting counts and damage, and registers this component as the
            // weapon's function set.
            weaponCommonProperties.SetAmmoCount(currentammo,ammo);
            weaponCommonProperties.Damage = damage;
            weaponCommonProperties.RegisterWeaponFunctions(this, false);
            // All four pose positions start as the current local position, so any inspector values
            // for them are overwritten here.
            normalposition = myTransform.localPosition;
            aimposition = normalposition;
            retractPos = normalposition;
            runposition = normalposition;
            normalFOV = recoilCamera.GetComponent<Camera>().fieldOfView;
            weaponnormalFOV = recoilCamera.GetComponent<Camera>().fieldOfView;
            // Falls back to the hierarchy root when no player is assigned; this has to come before
            // the playercontroller lookup below.
            if (player == null) player = myTransform.root;
            thirdPersonAnimationController = GetComponentInParent<ThirdPersonAnimationController>();
            weaponfirer = rayfirer.GetComponent<raycastfire>();
            playercontrol = player.GetComponent<playercontroller>();
        }

        private void OnDestroy()
        {
            // Unsubscribes UpdateAmmoCount from ammoCountUpdated, but only when the
            // WeaponCommonProperties component is still present.
            if(GetComponent<WeaponCommonProperties>()!=null)
                GetComponent<WeaponCommonProperties>().ammoCountUpdated -= UpdateAmmoCount;
        }

        /// <summary>
        /// Overwrites both the clip and the reserve counts with the values it receives, replacing
        /// local state outright.
        /// </summary>
        public void UpdateAmmoCount(int currentAmmo, int totalAmmo)
        {
            currentammo = currentAmmo;
            ammo = totalAmmo;
        }

        private void GetDefaultRunTimeAnimatorController()
        {
            // Saves the controller's override controller as the one that OnDisable restores.
            defaultRuntimeAnimatorController = thirdPersonAnimationController.overrideController;
        }

        private void OnEnable()
        {
            // Plays the fire clip and samples it at its last frame, so the weapon is posed at the
            // end of the fire motion rather than partway through it.
            if (myanimation != null)
            {
                myanimation.Play(fireAnim.name);
                myanimation[fireAnim.name].normalizedTime = 1f;
                myanimation.Sample();
            }

            if (_isGrenadeThrowing)
            {
                _isGrenadeThrowing = false;
            }
            
            // The controller swap is scheduled 0.05 s later rather than done during enable.
            this.InvokeAction(ChangeAnimation, 0.05f);
        }

        private void ChangeAnimation()
        {
            if (thirdPersonAnimationController != null)
            {
                bool isDifferent = thirdPersonAnimationController.animator.runtimeAnimatorController != shotgunRuntimeAnimatorController;
                
                // When the shotgun controller is already active, this skips saving a default and
                // reassigning, so repeated enables do not replace the saved controller.
                if (isDifferent)
                {
                    GetDefaultRunTimeAnimatorController();
                    thirdPersonAnimationController.SetRuntimeAnimatorController(shotgunRuntimeAnimatorController);
                }
            }
        }

        private void OnDisable()
        {
            // During a grenade throw the shotgun controller stays, so the throw animation is not
            // cut off.
            if (thirdPersonAnimationController != null && !_isGrenadeThrowing)
            {
                thirdPersonAnimationController.SetRuntimeAnimatorController(defaultRuntimeAnimatorController);
            }
        }

        // Use this for initialization
        void Start()
        {
            startingLocalRotation = myTransform.localEulerAngles;
            nextField = normalFOV;
            weaponnextfield = weaponnormalFOV;
            // myanimation is used here without a null check, so SetReferences must have run before
            // Start.
            myanimation.Stop();
            inaccuracy = spreadNormal;
            onstart();
        }

        // Update is called once per frame
        void Update()
        {
            // Without authority nothing runs, and the input flags keep their values.
            if (!HasAuthorityToUse)
                return;

            // A manual reload is ignored when the clip is already full or the reserve is empty.
            if (ReloadInput && currentammo != clipSize)
            {
                if (ammo > 0)
                    reload();
            }
            
            weaponfirer.Inaccuracy = inaccuracy;

            // One-second cooldown on grenades: if lastGrenade is 10.0, the next throw is allowed
            // once timeSinceLevelLoad passes 11.0.
            if (ThrowGrenadeInput && inventory.grenade > 0 && Time.timeSinceLevelLoad > inventory.lastGrenade + 1f)
            {
                inventory.lastGrenade = Time.timeSinceLevelLoad;
                ThrowGrenade();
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
                if (AimInput && canaim)
                {
                    inaccuracy = spreadAim;
                    weaponnextfield = weaponaimFOV;
                    nextField = aimFOV;
                }
                else
                {
                    inaccuracy = spreadNormal;
                    weaponnextfield = weaponnormalFOV;
                    nextField = normalFOV;
                }
            }

            // With an empty clip and no reserve, firing and reloading are disabled and fire input
            // only plays the dry-fire sound; with reserve left, a reload is started automatically.
            if (currentammo == 0 || currentammo <= 0)
            {
                if (ammo <= 0)
                {
                    canfire = false;
                    canreload = false;
                    
                    if(FireInput)
                        AudioManager.Instance.PlaySFX("dryfire", myTransform, 100f);
                }
                else
                {
                    canreload = true;
                    reload();
                }
            }

            if(!isreloading && canfire)
            {
                // The weapon FOV target equals weaponaimFOV only while aiming, so the crosshair is
                // hidden when aimed and shown when firing from the hip.
                if (weaponnextfield == weaponaimFOV)
                {
                    inventory.ShowAim(false);
                }
                else
                {
                    inventory.ShowAim(true);
                }
                if (FireInput)
                    fire();
            }
            else
            {
                // Also hidden while reloading or while firing is blocked, for example during a
                // grenade throw.
                inventory.ShowAim(false);
            } 

            FireInput = false;
            ReloadInput = false;
            ThrowGrenadeInput = false;
            AimInput = false;
        }

        public void doRetract()
        {
        }
        //Starting varriables
        void onstart()
        {
            // Lazy lookups let onstart run through doNormal even if Awake's references were not
            // set.
            if (weaponfirer == null)
                weaponfirer = rayfirer.GetComponent<raycastfire>();

            weaponfirer.Inaccuracy = inaccuracy;
            weaponfirer.damage = damage;
            weaponfirer.Range = range;
            weaponfirer.force = force;
            weaponfirer.projectilecount = projectilecount;

            if (inventory == null)
                inventory = player.GetComponent<weaponselector>();

            // Sends the reserve count to the inventory before the crosshair is reset and the ready
            // sound is played.
            inventory.InitCurrentWeaponAmmo(ammo);
            inventory.ShowAim(false);
            
            myanimation.Stop();
            if (isreloading)
                reload();
            else
            {
                AudioManager.Instance.PlaySFX(readySound, myTransform, 100f);
                canaim = true;
                canfire = true;
            }
        }


        public void fire()
        {
            // An empty clip turns a fire request into a reload for the authorised copy.
            if (currentammo <= 0 && HasAuthorityToUse)
            {
                reload();
                return;
            }
            _currentAnimatorStateInfo = thirdPersonAnimationController.animator.GetCurrentAnimatorStateInfo(1);
            // Remote copies (no authority) skip the aim-state check, so they play shots whenever
            // fire is called.
            if (_currentAnimatorStateInfo.fullPathHash == trooperAimHash ||!(HasAuthorityToUse))
            {
                float roty = Random.Range(-0.05f, -0.01f);
                
                // The coroutine is tied to this GameObject and ends if the object is destroyed.
                MovementEffects.Timing.RunCoroutine(setfire().CancelWith(gameObject));
            }
        }

        public void reload()
        {
            _currentAnimatorStateInfo = thirdPersonAnimationController.animator.GetCurrentAnimatorStateInfo(1);
            if (_currentAnimatorStateInfo.fullPathHash == trooperAimHash ||!(HasAuthorityToUse))
            {
                if (canreload)
                {
                    if (!isreloading)
                    {
                        // Rounds to load, used only for the reported time: clip 20, current 18 and
                        // reserve 1 gives count 1, so reloadTime = 0.875 + 1.2 = 2.075 s. When
                        // ammo ≥ clipSize, the override gives the same result as the Min.
                        int count = Mathf.Min(ammo, clipSize - currentammo);
                        if (ammo >= clipSize)
                        {
                            count = clipSize - currentammo;
                        }
                        GetComponent<WeaponCommonProperties>().reloadTime = count * perBulletReloadTime + pumpingTime;
                        inventory.ReloadWeapon();
                        MovementEffects.Timing.RunCoroutine(setreload());
                    }
                }
            }
        }


        public void doNormal()
        {
            onstart();
        }

        /// <summary>
        /// Spawns a spent shell from the "Bullet" pool at shellPos after waitTime; copies without
        /// authority spawn none.
        /// </summary>
        IEnumerator<float> ejectshell(float waitTime)
        {
            if (HasAuthorityToUse)
            {
                yield return MovementEffects.Timing.WaitForSeconds(waitTime);
                PoolManager.Pools["Bullet"].Spawn(shell, shellPos.transform.position, shellPos.transform.rotation);
            }
        }

        IEnumerator<float> setreload()
        {
            
            isreloading = true;
            
            // Aiming, weapon switching and climbing are locked for the whole reload and unlocked
            // together at the end.
            canaim = false;
            inventory.CanSwitch = false;
            playercontrol.canclimb = false;
            
            myanimation[toreloadAnim.name].speed = reloadAnimationStateSpeed;
            myanimation.Play(toreloadAnim.name);
            if (thirdPersonAnimationController != null)
            {
                thirdPersonAnimationController.animator.SetFloat(Constants.ReloadAnimationSpeedId, reloadAnimationStateSpeed - thirdPersonAnimationSpeedCompensator);
                thirdPersonAnimationController.SetTrigger("Reload");
            }
            // Waits one play of the enter clip at the chosen speed; a 0.5 s clip at speed 1 waits
            // 0.5 s.
            yield return MovementEffects.Timing.WaitForSeconds(myanimation[toreloadAnim.name].length / reloadAnimationStateSpeed);
            // Loads one shell per pass until the clip is full or the reserve is empty.
            while (currentammo != clipSize && ammo >= 1)
            {
                myanimation[reloadonceAnim.name].speed = reloadAnimationStateSpeed;
                myanimation.Play(reloadonceAnim.name);
                if (thirdPersonAnimationController != null)
                {
                    thirdPersonAnimationController.SetTrigger("ReloadOnce");
                }

                // Each shell is counted 40% of the way into the clip and the remaining 60% is
                // waited afterwards, so the sound and the count change line up with the insert
                // motion.
                yield return MovementEffects.Timing.WaitForSeconds(myanimation[reloadonceAnim.name].length / reloadAnimationStateSpeed * 0.4f);
                AudioManager.Instance.PlaySFX(reloadonceSound, myTransform, 100f);
                ammo--;
                currentammo++;
                inventory.CurrentAmmo = currentammo;
                inventory.UpdateCurrentWeaponAmmo(ammo);
                yield return MovementEffects.Timing.WaitForSeconds(myanimation[reloadonceAnim.name].length / reloadAnimationStateSpeed * 0.6f);
            }
            
            AudioManager.Instance.PlaySFX(reloadlastSound, myTransform, 100f);
            myanimation[pumpAnim.name].speed = fireAnimationStateSpeed;
            myanimation.Play(pumpAnim.name);
            if (thirdPersonAnimationController != null)
            {
                thirdPersonAnimationController.SetTrigger("ReloadEnd");
            }
            // The scale factor is 2 − fireAnimationStateSpeed: at 1 it waits one clip length, and
            // at 0.8 it waits 1.2 lengths.
            yield return MovementEffects.Timing.WaitForSeconds(myanimation[pumpAnim.name].length * (1f + (1f - fireAnimationStateSpeed)));
            MovementEffects.Timing.RunCoroutine(ejectshell(shellejectdelay));
            
            playercontrol.canclimb = true; 
            isreloading = false;
            canaim = true;
            inventory.CanSwitch = true;
        }

        IEnumerator<float> setfire()
        {
            // With more than one round, the shot is followed by the pump clip, sound and shell
            // ejection; the final round skips the pump.
            if (currentammo > 1)
            {                              
                flashthemuzzleMethod();
                weaponfirer.fire();
                AudioManager.Instance.PlaySFX(fireSound, myTransform, 100f);
                // The legacy fire clip plays at 60% of the configured state speed.
                myanimation[fireAnim.name].speed = fireAnimationStateSpeed * 0.6f;
                myanimation.Play(fireAnim.name);
                if (thirdPersonAnimationController != null)
                {
                    thirdPersonAnimationController.animator.SetFloat(Constants.FireAnimationSpeedId, fireAnimationStateSpeed - thirdPersonAnimationSpeedCompensator);
                    thirdPersonAnimationController.SetTrigger("Fire");
                }
                currentammo--;
                inventory.CurrentAmmo = currentammo;
                myanimation.Play(pumpAnim.name);
                // The shell leaves halfway through the pump clip, scaled by the same 2 − speed
                // factor that is used for the waits.
                MovementEffects.Timing.RunCoroutine(ejectshell(myanimation[pumpAnim.name].length * 0.5f * (1f + (1f - fireAnimationStateSpeed))));
                yield return MovementEffects.Timing.WaitForSeconds(myanimation[pumpAnim.name].length);
                AudioManager.Instance.PlaySFX(pumpSound, myTransform, 100f);
            }
            else if (currentammo <= 1)
            {
                // Still guards against an empty clip, since the count can change between fire and
                // this coroutine starting.
                if (currentammo <= 0 && HasAuthorityToUse)
                {
                    reload();
                    yield break;
                }

                flashthemuzzleMethod();
                weaponfirer.fire();
                AudioManager.Instance.PlaySFX(fireSound, myTransform, 100f);
                myanimation[fireAnim.name].speed = fireAnimationStateSpeed * 0.6f;
                myanimation.Play(fireAnim.name);
                if (thirdPersonAnimationController != null)
                {
                    thirdPersonAnimationController.animator.SetFloat(Constants.FireAnimationSpeedId, fireAnimationStateSpeed - thirdPersonAnimationSpeedCompensator);
                    thirdPersonAnimationController.SetTrigger("Fire");
                }
                currentammo--;
                inventory.CurrentAmmo = currentammo;
                // After the last round, the wait follows the fire clip length instead of the pump
                // clip.
                yield return MovementEffects.Timing.WaitForSeconds(myanimation[fireAnim.name].length * (1f + (1f - fireAnimationStateSpeed)));
            }
        }
        


        IEnumerator<float> flashthemuzzle()
        {
            muzzle.transform.localEulerAngles = new Vector3(0, 0, Random.Range(0f, 360f));
            muzzle.gameObject.SetActive(true);
            yield return MovementEffects.Timing.WaitForSeconds(0.05f);
            muzzle.gameObject.SetActive(false);
        }

        void flashthemuzzleMethod()
        {
            // A random roll around z makes each flash look different.
            _tempMuzzleRotation.z = Random.Range(0f, 360f);
            muzzle.transform.localEulerAngles = _tempMuzzleRotation;
            muzzle.gameObject.SetActive(true);

        }

        IEnumerator<float> setThrowGrenade()
        {
            // Holds retract and _isGrenadeThrowing for 0.5 s, then clears both and deactivates the
            // thrower; Update reads retract to block firing and aiming.
            retract = true;

            grenadethrower.gameObject.SetActive(true);
            _isGrenadeThrowing = true;
            if (thirdPersonAnimationController != null)
            {
                thirdPersonAnimationController.SetTrigger("GT");
            }
            grenadethrower.gameObject.SendMessage("throwstuff");
            yield return MovementEffects.Timing.WaitForSeconds(0.5f);
            retract = false;
            canaim = true;
            _isGrenadeThrowing = false;
            grenadethrower.gameObject.SetActive(false);
        }

        void pickAmmo(int inventoryAmmo)
        {
            // Replaces the reserve outright rather than adding to it, and pushes the new count to
            // the inventory.
            ammo = inventoryAmmo;
            inventory.UpdateCurrentWeaponAmmo(ammo);
        }

        public void ThrowGrenade()
        {
            // The inventory is told first, and then the coroutine runs the throw.
            inventory.ThrowGrenade();
            MovementEffects.Timing.RunCoroutine(setThrowGrenade());
        }

        public bool HasAuthorityToUse { get; set; }
        /// <summary>
        /// Only the local player's copy gets authority; every other copy skips Update and the
        /// aim-state checks.
        /// </summary>
        public void SetPlayerAuthorityStatus(bool isLocal)
        {
            HasAuthorityToUse = isLocal;
        }

        public void InitializePlayerAuthority()
        {
            HasAuthorityToUse = true;
        }
        /// <summary>
        /// Stores the value only; weaponfirer.damage picks it up on the next onstart.
        /// </summary>
        public void UpdateDamage(float damageReceived)
        {
            damage = damageReceived;
        }

        /// <summary>
        /// Changes the target that reload and the Update checks compare currentammo against.
        /// </summary>
        public void UpdateClipSize(int clipSizeReceived)
        {
            clipSize = clipSizeReceived;
        }

        public void SetReferences(List<Component> references)
        {
            // The first reference has to be the legacy Animation component; it is cast directly
            // without a type check.
            myanimation = (Animation)references[0];
        }
    }
}
