/*
 * Runs a third-person revolver. Each Update reads one-frame input flags set from outside, then
 * handles reload and grenade requests, picks the aim or hip spread and field-of-view targets,
 * shows the loaded rounds in the cylinder, and fires when allowed. Firing and reloading only start
 * while layer 1 of the third-person animator is outside the chest fire and reload states.
 * Reloading runs as a coroutine that loads one round per cycle and locks aiming, climbing and
 * weapon switching until it ends. SetReferences must supply the Animation before Start runs, since
 * Start calls myanimation.Stop.
 */
using Ixnenor.MazeMilitia.Gameplaycode;
using MovementEffects;
using System;
using System.Collections.Generic;

using PathologicalGames;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class revolverThirdPerson : MonobehaviorBase, IWeaponFunctions
    {
        /// <summary>
        /// Target field-of-view values for aiming and normal view; Awake overwrites normalFOV and
        /// weaponnormalFOV with the recoil camera's current field of view.
        /// </summary>
        public float aimFOV = 45;
        public float normalFOV = 65;
        public float weaponnormalFOV = 32;
        public float weaponaimFOV = 20;
        /// <summary>
        /// Awake sets all four pose vectors to the weapon's starting local position.
        /// </summary>
        public Vector3 normalposition;
        public Vector3 aimposition;
        public Vector3 retractPos;
        public float speed = 1;
        public int projectilecount = 1; // for shotguns
        /// <summary>
        /// Number of rounds drawn in the cylinder, from 0 to 6; any other value leaves the six
        /// bullet objects as they were. The reload coroutine sets and raises it.
        /// </summary>
        private int bulletactivator = 6;
        /// <summary>
        /// Spread in use, copied to the ray firer each Update; switches between spreadAim and
        /// spreadNormal.
        /// </summary>
        private float inaccuracy = 0.02f;
        public float spreadNormal = 0.08f;
        public float spreadAim = 0.02f;
        public float force = 500;
        public float damage = 50;
        public float range = 100;
        public float smoothdamping = 2;
        public float recoil = 10;
        public string fireSound;
        public string toreloadSound;
        public string readySound;
        public string reloadonceSound;
        public string reloadlastSound;
        public float fireAnimSpeed = 1.1f;
        public int ammo = 200; // ammo count
        public int currentammo = 20; // This is clipAmmo
        public int clipSize = 20;
        public Transform bullet1;
        public Transform bullet2;
        public Transform bullet3;
        public Transform bullet4;
        public Transform bullet5;
        public Transform bullet6;
        public AnimationClip fireAnim; // fire animation
        public AnimationClip toreloadAnim; // setreload anim
        public AnimationClip reloadonceAnim; // single bullet
        public AnimationClip reloadlastAnim; // resume

        public AnimationClip readyAnim; // ready animation

        public AnimationClip hideAnim; // retract anim

        public GameObject shell; // bullet shell
        public Transform shellPos; // bullet eject position
        public float shellejectdelay = 0.6f;

        public Transform muzzle;
        public Camera weaponcamera;
        public Transform recoilCamera;
        public float runXrotation = 20;
        public float runYrotation;
        public Vector3 runposition = Vector3.zero;
        /// <summary>
        /// Used to estimate reload duration: one perBulletReloadTime per round to load plus
        /// extraReloadTime.
        /// </summary>
        public float perBulletReloadTime = 0.6f;
        public float extraReloadTime = 2.1f;
        
        // private
        private float nextField;
        /// <summary>
        /// Set each Update; comparing it with weaponaimFOV decides whether the crosshair is shown.
        /// </summary>
        private float weaponnextfield;
        private Vector3 wantedrotation;
        private bool retract;
        private bool isreloading;
        private bool canaim = true;
        private bool canfire = true;
        private bool canreload = true;
        // Aim and Fire Inputs
        public bool FireInput
        {
            get;
            set;
        }
        
        public bool ReloadInput
        {
            get;
            set;
        }
        public bool ThrowGrenadeInput
        {
            get;
            set;
        }
        public bool AimInput
        {
            get;
            set;
        }

        // Prefabs
        public Transform rayfirer;
        private raycastfire weaponfirer;

        public Transform player;
        public Transform grenadethrower;
        private playercontroller playercontrol;
        private weaponselector inventory;
        private camerarotate cameracontroller;
        
        private Animation myanimation;

        // Weapon Animation State
        private ThirdPersonAnimationController thirdPersonAnimationController;

        // Hashes
        private int trooperFireHash = Animator.StringToHash("ChestLayer.trooperFire");
        private int trooperReloadHash = Animator.StringToHash("ChestLayer.trooperReload");
        private int trooperReloadStartHash = Animator.StringToHash("ChestLayer.trooperReloadStart");

        public float fireAnimationStateSpeed = 1;

        public RuntimeAnimatorController defaultRuntimeAnimatorController;
        public RuntimeAnimatorController revolverRuntimeAnimatorController;

        public float reloadAnimationStateSpeed = 1;
        public float reloadOnceAnimationStateSpeed = 1;
        public float reloadEndAnimationStateSpeed = 1;

        /// <summary>
        /// Subtracted from the legacy Animation speed before sending it to the Animator, e.g. 1 *
        /// 1.1 - 0.1 gives an Animator fire speed of 1.0.
        /// </summary>
        public float thirdPersonAnimationSpeedCompensator = 0.1f;
        
        /// <summary>
        /// Reused for every muzzle flash; only z is changed.
        /// </summary>
        private Vector3 _tempMuzzleRotation = Constants.vector3Zero;
        private Vector3 startingLocalRotation;
        private AnimatorStateInfo _currentAnimtionStateInfo;
        /// <summary>
        /// Set when a grenade throw starts so OnDisable keeps the revolver controller; OnEnable
        /// clears it.
        /// </summary>
        private bool _isGrenadeThrowing = false;
        
        /// <summary>
        /// Registers ammo, damage and this weapon's functions with WeaponCommonProperties, then
        /// caches components. rayfirer and recoilCamera must be assigned or the GetComponent calls
        /// throw.
        /// </summary>
        private void Awake()
        {
            var commonWeaponProperty = GetComponent<WeaponCommonProperties>();
            commonWeaponProperty.SetAmmoCount(currentammo,ammo);
            commonWeaponProperty.Damage = damage;
            commonWeaponProperty.RegisterWeaponFunctions(this, false);
            normalposition = myTransform.localPosition;
            aimposition = normalposition;
            retractPos = normalposition;
            runposition = normalposition;
            normalFOV = recoilCamera.GetComponent<Camera>().fieldOfView;
            weaponnormalFOV = recoilCamera.GetComponent<Camera>().fieldOfView;
            
            // Without an assigned player, the hierarchy root is taken as the player.
            if(player == null) {
                player = myTransform.root;
            }

            thirdPersonAnimationController = GetComponentInParent<ThirdPersonAnimationController>();

            weaponfirer = rayfirer.GetComponent<raycastfire>();
            playercontrol = player.GetComponent<playercontroller>();
            cameracontroller = recoilCamera.GetComponent<camerarotate>();
        }

        /// <summary>
        /// Removes UpdateAmmoCount from the shared ammo event when the component is still present.
        /// </summary>
        private void OnDestroy()
        {
            if (GetComponent<WeaponCommonProperties>() != null)
            {
                GetComponent<WeaponCommonProperties>().ammoCountUpdated -= UpdateAmmoCount;
            }
        }

        /// <summary>
        /// Overwrites clip and reserve counts from outside, without touching the inventory display.
        /// </summary>
        public void UpdateAmmoCount(int currentAmmo,int totalAmmo)
        {
            currentammo = currentAmmo;
            ammo = totalAmmo;
        }
        
        /// <summary>
        /// Stores the world euler angles as the rest rotation and starts FOV targets at normal view
        /// before the first onstart.
        /// </summary>
        private void Start()
        {
            startingLocalRotation = myTransform.eulerAngles;
            nextField = normalFOV;
            weaponnextfield = weaponnormalFOV;
            
            myanimation.Stop();

            onstart();
        }

        /// <summary>
        /// Saves the controller in use so OnDisable can put it back.
        /// </summary>
        void GetDefaultRunTimeAnimatorController()
        {
            defaultRuntimeAnimatorController = thirdPersonAnimationController.overrideController;
        }

        /// <summary>
        /// Plays the fire clip at its last frame and samples it, posing the model without running
        /// the animation.
        /// </summary>
        private void OnEnable()
        {
            if (myanimation != null)
            {
                myanimation.Play(fireAnim.name);
                myanimation[fireAnim.name].normalizedTime = 1;
                myanimation.Sample();
            }

            if (_isGrenadeThrowing)
            {
                _isGrenadeThrowing = false;
            }
            
            // The controller swap waits 0.05 s after enabling.
            this.InvokeAction(ChangeAnimation,0.05f);
        }

        /// <summary>
        /// Swaps only when the animator isn't already on the revolver controller, so the saved
        /// default is never replaced by the revolver controller itself.
        /// </summary>
        void ChangeAnimation()
        {
            if (thirdPersonAnimationController != null)
            {
                bool isNotRevolver = thirdPersonAnimationController.animator.runtimeAnimatorController !=
                                     revolverRuntimeAnimatorController;

                if (isNotRevolver)
                {
                    GetDefaultRunTimeAnimatorController();
                    thirdPersonAnimationController.SetRuntimeAnimatorController(revolverRuntimeAnimatorController);
                }
            }
        }
        
        /// <summary>
        /// Restores the saved controller and resets both speed parameters to 1, except while a
        /// grenade throw is running.
        /// </summary>
        private void OnDisable()
        {
            if (thirdPersonAnimationController != null && !_isGrenadeThrowing)
            {
                thirdPersonAnimationController.SetRuntimeAnimatorController(defaultRuntimeAnimatorController);
                thirdPersonAnimationController.animator.SetFloat(Constants.ReloadAnimationSpeedId, 1);
                thirdPersonAnimationController.animator.SetFloat(Constants.FireAnimationSpeedId,1);
            }

        }
        
        private void Update()
        {
            // Copies without authority skip all input handling.
            if (!HasAuthorityToUse)
            {
                return;
            }
            
            // Reload needs a clip that isn't full and some reserve.
            if(ReloadInput && currentammo != clipSize && ammo > 0) {
                    reload();
            }
            // A grenade needs stock and at least one second since the last throw, timed through
            // inventory.lastGrenade.
            if(ThrowGrenadeInput && inventory.grenade > 0 && Time.timeSinceLevelLoad > inventory.lastGrenade + 1) {
                inventory.lastGrenade = Time.timeSinceLevelLoad;
                ThrowGrenade();
            }

            // Pushed before the aim branch below, so the ray firer gets the spread chosen on the
            // previous frame.
            weaponfirer.Inaccuracy = inaccuracy;

            // During a grenade throw, firing and aiming are blocked and view targets reset; canaim
            // stays false until the throw coroutine ends.
            if(retract) {
                canfire = false;
                canaim = false;
                weaponnextfield = weaponnormalFOV;
                nextField = normalFOV;
            }else{
                canfire = true;

                wantedrotation = startingLocalRotation;

                // canaim is false during reload, so aiming is ignored then.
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

            // Rounds appear in the order bullet6/bullet5 first: 1 shows bullet5, 2 adds bullet6, 3
            // adds bullet3, 4 adds bullet4, 5 adds bullet2, 6 shows all.
            if(bulletactivator == 0) {
                bullet1.gameObject.SetActive(false);
                bullet2.gameObject.SetActive(false);
                bullet3.gameObject.SetActive(false);
                bullet4.gameObject.SetActive(false);
                bullet5.gameObject.SetActive(false);
                bullet6.gameObject.SetActive(false);
            } else if(bulletactivator == 1) {
                bullet1.gameObject.SetActive(false);
                bullet2.gameObject.SetActive(false);
                bullet3.gameObject.SetActive(false);
                bullet4.gameObject.SetActive(false);
                bullet5.gameObject.SetActive(true);
                bullet6.gameObject.SetActive(false);
            } else if(bulletactivator == 2) {
                bullet1.gameObject.SetActive(false);
                bullet2.gameObject.SetActive(false);
                bullet3.gameObject.SetActive(false);
                bullet4.gameObject.SetActive(false);
                bullet5.gameObject.SetActive(true);
                bullet6.gameObject.SetActive(true);
            } else if(bulletactivator == 3) {
                bullet1.gameObject.SetActive(false);
                bullet2.gameObject.SetActive(false);
                bullet3.gameObject.SetActive(true);
                bullet4.gameObject.SetActive(false);
                bullet5.gameObject.SetActive(true);
                bullet6.gameObject.SetActive(true);
            } else if(bulletactivator == 4) {
                bullet1.gameObject.SetActive(false);
                bullet2.gameObject.SetActive(false);
                bullet3.gameObject.SetActive(true);
                bullet4.gameObject.SetActive(true);
                bullet5.gameObject.SetActive(true);
                bullet6.gameObject.SetActive(true);
            } else if(bulletactivator == 5) {
                bullet1.gameObject.SetActive(false);
                bullet2.gameObject.SetActive(true);
                bullet3.gameObject.SetActive(true);
                bullet4.gameObject.SetActive(true);
                bullet5.gameObject.SetActive(true);
                bullet6.gameObject.SetActive(true);
            } else if(bulletactivator == 6) {
                bullet1.gameObject.SetActive(true);
                bullet2.gameObject.SetActive(true);
                bullet3.gameObject.SetActive(true);
                bullet4.gameObject.SetActive(true);
                bullet5.gameObject.SetActive(true);
                bullet6.gameObject.SetActive(true);
            }

            // An empty clip with reserve asks for a reload each frame, and reload ignores the
            // request once one is running. With no reserve, firing and reloading are disabled and
            // fire input plays a dry-fire sound only if one isn't already playing.
            if(currentammo ==0 || currentammo <= 0) {
                if(ammo <= 0) {
                    canfire = false;
                    canreload = false;

                    if (FireInput)
                    {
                        AudioManager.Instance.PlaySFXIfNotPlaying("dryfire",myTransform,100);
                    }
                    
                } else {
                    canreload = true;
                    reload();
                }
            }

            // The crosshair shows only when the weapon can fire, isn't reloading and isn't aimed.
            if(!isreloading && canfire )
            {
                if (weaponnextfield == weaponaimFOV)
                {
                    inventory.ShowAim(false);
                }
                else
                {
                    inventory.ShowAim(true);
                }

                if(FireInput) {
                    fire();
                }
            }
            else 
            {
                inventory.ShowAim(false);
            }
                   
            // Inputs last one frame; the caller has to set them again every frame.
            FireInput = false;
            ReloadInput = false;
            ThrowGrenadeInput = false;
            AimInput = false;

        }

        public void doRetract(){
        }

        /// <summary>
        /// Pushes this weapon's stats to the ray firer, fetches the inventory if needed and
        /// publishes the reserve ammo. It then branches on isreloading; otherwise it plays the
        /// ready animation and re-enables aim and fire.
        /// </summary>
        void onstart() {
            if(weaponfirer == null) {
                weaponfirer = rayfirer.GetComponent<raycastfire>();
            }

            weaponfirer.Inaccuracy = inaccuracy;
            weaponfirer.damage = damage;
            weaponfirer.Range = range;
            weaponfirer.force = force;
            weaponfirer.projectilecount = projectilecount;
           
            if(inventory == null) {
                inventory = player.GetComponent<weaponselector>();
            }
      
            inventory.InitCurrentWeaponAmmo(ammo);
            inventory.ShowAim(false);

            myanimation.Stop();

            if (isreloading)
            {
                reload();
            }
            else
            {
                AudioManager.Instance.PlaySFX(readySound, myTransform, 100);
                myanimation.Play(readyAnim.name);
                canaim = true;
                canfire = true;
            }
        }

        /// <summary>
        /// Copies with authority fire only when chest layer 1 isn't in the fire or reload state;
        /// copies without authority skip that check. An empty clip on an authoritative copy reloads
        /// instead of firing.
        /// </summary>
        public void fire() {
            _currentAnimtionStateInfo = thirdPersonAnimationController.animator.GetCurrentAnimatorStateInfo(1);
            if ((_currentAnimtionStateInfo.fullPathHash != trooperFireHash &&
                 _currentAnimtionStateInfo.fullPathHash != trooperReloadHash) || !HasAuthorityToUse)
            {
                if (currentammo <= 0 && HasAuthorityToUse)
                {
                    reload();
                    return;
                }

                var recoilVar = Random.Range(-0.05f, -0.01f);
                cameracontroller.dorecoil(recoil);

                flashthemuzzleMethod();
                weaponfirer.fire();

                AudioManager.Instance.PlaySFX(fireSound, myTransform, 100);
                // The legacy clip and the Animator share the same speed product, e.g. 1 * 1.1 =
                // 1.1 here.
                myanimation[fireAnim.name].speed = fireAnimationStateSpeed * fireAnimSpeed;
                myanimation.Play(fireAnim.name);
                if (thirdPersonAnimationController != null)
                {
                    thirdPersonAnimationController.animator.SetFloat(Constants.FireAnimationSpeedId,
                        fireAnimationStateSpeed * fireAnimSpeed - thirdPersonAnimationSpeedCompensator);
                    thirdPersonAnimationController.SetTrigger("Fire");
                }

                // The clip count is reduced after the shot and mirrored to the inventory.
                currentammo--;
                inventory.CurrentAmmo = currentammo;
            }
        }

        /// <summary>
        /// Uses the same animator-state gate as fire, then starts a reload only if allowed and none
        /// is running.
        /// </summary>
        public void reload()
        {
            _currentAnimtionStateInfo = thirdPersonAnimationController.animator.GetCurrentAnimatorStateInfo(1);
            if ((_currentAnimtionStateInfo.fullPathHash != trooperFireHash &&
                 _currentAnimtionStateInfo.fullPathHash != trooperReloadHash) || !HasAuthorityToUse)
            {
                if (canreload && !isreloading)
                {
                    // Estimated reload time, e.g. clip 6, 2 loaded, 10 in reserve: min(4, 10) *
                    // 0.6 + 2.1 = 4.5 s.
                    GetComponent<WeaponCommonProperties>().reloadTime = Mathf.Min(clipSize - currentammo, ammo) * perBulletReloadTime + extraReloadTime;
                    inventory.ReloadWeapon();
                    Timing.RunCoroutine(setreload());
                }
            }
        }

        public void doNormal()
        {
            onstart();
        }

        /// <summary>
        /// After the delay, spawns one casing per empty chamber counted at that moment, e.g. clip 6
        /// with 2 loaded gives 4 casings; only on the authoritative copy.
        /// </summary>
        private IEnumerator<float> ejectshell(float waitTime)
        {
            if (HasAuthorityToUse)
            {
                yield return Timing.WaitForSeconds(waitTime);
                for (var i = 0; i < clipSize - currentammo; i++)
                {
                    PathologicalGames.PoolManager.Pools["Bullet"].Spawn(this.shell, shellPos.transform.position, shellPos.transform.rotation);
                }
            }
        }

        /// <summary>
        /// Order: lock aiming, climbing and switching, play reload start, wait 60% of its length,
        /// begin casing ejection, show the current rounds, wait the other 40%, load rounds one at a
        /// time, play the end clip, then unlock. Every wait is divided by
        /// reloadAnimationStateSpeed, including the once and end phases.
        /// </summary>
        private IEnumerator<float> setreload()
        {
            isreloading = true;
            canaim = false;
            playercontrol.canclimb = false;

            inventory.CanSwitch = false;

            AudioManager.Instance.PlaySFX(toreloadSound, myTransform, 100);
            myanimation[toreloadAnim.name].speed = reloadAnimationStateSpeed;
            myanimation.Play(toreloadAnim.name);
            if (thirdPersonAnimationController != null)
            {
                thirdPersonAnimationController.animator.SetFloat(Constants.ReloadAnimationSpeedId,
                reloadAnimationStateSpeed - thirdPersonAnimationSpeedCompensator);
                thirdPersonAnimationController.SetTrigger("Reload");
            }

            // E.g. a 1 s start clip at speed 1 waits 0.6 s here and 0.4 s after ejection starts.
            yield return Timing.WaitForSeconds(myanimation[toreloadAnim.name].length / reloadAnimationStateSpeed * 0.6f);

            Timing.RunCoroutine(ejectshell(shellejectdelay));

            bulletactivator = currentammo;

            yield return Timing.WaitForSeconds(myanimation[toreloadAnim.name].length / reloadAnimationStateSpeed * 0.4f);

            // Stops when the clip is full or the reserve is empty, so a partial reserve leaves a
            // partial clip.
            while(currentammo != clipSize && ammo>=1) {
                myanimation[reloadonceAnim.name].speed = reloadAnimationStateSpeed;
                myanimation.Play(reloadonceAnim.name);

                if (thirdPersonAnimationController != null)
                {
                    thirdPersonAnimationController.animator.SetFloat("reloadOnceAnimationSpeed",
                reloadOnceAnimationStateSpeed - thirdPersonAnimationSpeedCompensator);
                    thirdPersonAnimationController.SetTrigger("ReloadOnce");
                }

                AudioManager.Instance.PlaySFX(reloadonceSound, myTransform, 100);
                // The drawn round appears at the start of each cycle, before the wait that moves
                // one round from reserve to clip.
                bulletactivator += 1;
                yield return Timing.WaitForSeconds(myanimation[reloadonceAnim.name].length / reloadAnimationStateSpeed);
                ammo -= 1;
                currentammo += 1;
                inventory.CurrentAmmo = currentammo;
                inventory.UpdateCurrentWeaponAmmo(ammo);
            }

            AudioManager.Instance.PlaySFX(reloadlastSound, myTransform, 100);
            myanimation[reloadlastAnim.name].speed = reloadAnimationStateSpeed;
            myanimation.Play(reloadlastAnim.name);
            
            if (thirdPersonAnimationController != null)
            {
                thirdPersonAnimationController.animator.SetFloat("reloadEndAnimationSpeed",
                    reloadEndAnimationStateSpeed - thirdPersonAnimationSpeedCompensator);
                thirdPersonAnimationController.SetTrigger("ReloadEnd");
            }

            yield return Timing.WaitForSeconds(myanimation[reloadlastAnim.name].length / reloadAnimationStateSpeed );

            playercontrol.canclimb = true;
            isreloading = false;
            canaim = true;

            inventory.CanSwitch = true;
        }

        private IEnumerator<float> flashthemuzzle()
        {
            muzzle.transform.localEulerAngles = new Vector3(0, 0, Random.Range(0f, 360f));
            muzzle.gameObject.SetActive(true);
            yield return Timing.WaitForSeconds(.05f);
            muzzle.gameObject.SetActive(false);
        }

        /// <summary>
        /// Gives each flash a random roll around z and turns the muzzle object on.
        /// </summary>
        private void flashthemuzzleMethod()
        {
            _tempMuzzleRotation.z = Random.Range(0f, 360f);
            muzzle.transform.localEulerAngles = _tempMuzzleRotation;
            muzzle.gameObject.SetActive(true);
        }

        /// <summary>
        /// Sets retract for 0.5 s, which blocks fire and aim in Update, while the grenade thrower
        /// object is active and told to throw via SendMessage. _isGrenadeThrowing is left set here.
        /// </summary>
        private IEnumerator<float> setThrowGrenade()
        {
            retract = true;
            grenadethrower.gameObject.SetActive(true);

            _isGrenadeThrowing = true;
           
            if (thirdPersonAnimationController != null)
            {
                thirdPersonAnimationController.SetTrigger("GT");
            }
            grenadethrower.gameObject.SendMessage("throwstuff");
            yield return Timing.WaitForSeconds(.5f);

            retract = false;
            canaim = true;
            grenadethrower.gameObject.SetActive(false);

        }
        
        /// <summary>
        /// Replaces the reserve count and mirrors it to the inventory.
        /// </summary>
        private void pickAmmo(int inventoryAmmo) {
            ammo = inventoryAmmo;
            inventory.UpdateCurrentWeaponAmmo(ammo);
            
        }

        /// <summary>
        /// Lets the inventory record the throw before the coroutine runs the animation and thrower.
        /// </summary>
        public void ThrowGrenade()
        {
            inventory.ThrowGrenade();
            Timing.RunCoroutine(setThrowGrenade());
        }

        /// <summary>
        /// Gates Update, casing ejection, and whether fire and reload check the animator state.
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
        /// Only the field changes; the ray firer receives it on the next onstart.
        /// </summary>
        public void UpdateDamage(float damageReceived)
        {
            damage = damageReceived;
        }

        /// <summary>
        /// Affects the reload condition, the loading loop's end and the casing count.
        /// </summary>
        public void UpdateClipSize(int clipSizeReceived)
        {
            clipSize = clipSizeReceived;
        }

        /// <summary>
        /// Index 0 must be the Animation and 1 to 6 the bullet transforms in order; other types
        /// fail the casts.
        /// </summary>
        public void SetReferences(List<Component> references)
        {
            myanimation = (Animation)references[0];
            bullet1 = (Transform)references[1];
            bullet2 = (Transform)references[2];
            bullet3 = (Transform)references[3];
            bullet4 = (Transform)references[4];
            bullet5 = (Transform)references[5];
            bullet6 = (Transform)references[6];
        }

    }
}
