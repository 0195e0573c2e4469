/*
 * Drives a first-person shotgun-style weapon that fires through a shared raycast firer and keeps
 * its magazine and reserve counts in sync with the player's inventory. Each frame, Update reads
 * one-frame input flags and moves the weapon between its normal, aimed and retracted poses. It
 * also eases both camera fields of view toward targets chosen by that pose, then runs reload,
 * grenade and fire logic in turn. Most actions are gated by the Animation component: firing and
 * reloading only start when no clip is playing, so clip lengths set the fire rate and reload
 * timing. Reloads and grenade throws run as timed coroutines that flip the shared flags Update
 * reads.
 */
using UnityEngine;
using System.Collections;
using Ixnenor.MazeMilitia.Weapons;
using System.Collections.Generic;
using MovementEffects;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class slugger : MonobehaviorBase, IWeaponFunctions
    {
        //Weapon Transform values
        public Vector3 normalposition;
        /// <summary>
        /// Pose targets are local positions; Update moves the weapon toward one of them each frame
        /// depending on retract and aim state.
        /// </summary>
        public Vector3 aimposition;
        public Vector3 retractPos;

        public string fireSound, readySound, reloadSound;
        public Transform projectile, projectilePos;
        public GameObject shell;
        public Transform shellPos;
        public float shellejectdelay;
        public AnimationClip fireAnim, reloadAnim, readyAnim, hideAnim;
        public Transform muzzle;
        public Camera weaponcamera;
        public Transform recoilCamera;
        public float aimFOV = 45f, normalFOV = 65f, weaponnormalFOV = 32f, weaponaimFOV = 20f;
        public float speed = 1f, smoothdamping = 2f;
        public float recoil = 5f, fireAnimSpeed = 1.1f;
        /// <summary>
        /// currentammo is the loaded count and ammo the reserve; a reload moves rounds from ammo
        /// into currentammo up to clipSize.
        /// </summary>
        public int ammo = 200, currentammo = 20, clipSize = 20, projectileCount = 12;
        /// <summary>
        /// inaccuracy is rewritten every frame from spreadAim or spreadNormal and copied to the
        /// raycast firer, so setting it directly has no lasting effect.
        /// </summary>
        public float inaccuracy = 0.02f, spreadAim = 0.02f, spreadNormal = 0.03f;
        public float runXrotation = 20f, runYrotation;
        public Vector3 runposition = Vector3.zero;

        private bool canaim = true;
        /// <summary>
        /// Target fields of view for the main camera and weapon camera; Update eases the actual
        /// cameras toward these values.
        /// </summary>
        private float nextField, weaponnextfield;
        private bool retract;
        private bool canfire = true, canreload = true, isreloading = false;
        Vector3 wantedrotation = new Vector3(0, 0, 0);
        private playercontroller playercontrol;
        public Transform grenadethrower;
        private weaponselector inventory;
        private Animation myanimation;

        private Camera _currentMainCamera;
        private raycastfire _weaponFirer;
        /// <summary>
        /// Cached copy of the local position that MoveTowards advances from, so the transform is
        /// only written when the pose is not yet reached.
        /// </summary>
        private Vector3 _tempLocalPosition;
        private float _step;
        private float _newField, _newfieldweapon, _currentField, _currentFieldWeapon;
        private float _dt;
        private Vector3 _tempMuzzleRotation = Constants.vector3Zero;

        public Transform player;
        public float damage;
        WeaponCommonProperties weaponProperties;

        /// <summary>
        /// The input properties act as one-frame latches: Update clears all four at its end, so a
        /// caller must set them again each frame it wants them held.
        /// </summary>
        public bool FireInput { get; set; }
        public bool ReloadInput { get; set; }
        public bool ThrowGrenadeInput { get; set; }
        public bool AimInput { get; set; }

        void Awake()
        {
            // Registering with WeaponCommonProperties and pushing the starting ammo and damage
            // happen here, before Start, so the shared properties hold this weapon's values early.
            weaponProperties = GetComponent<WeaponCommonProperties>();
            weaponProperties.SetAmmoCount(currentammo, ammo);
            weaponProperties.Damage = damage;

            weaponProperties.RegisterWeaponFunctions(this, true);

            if (player == null)
            {
                player = myTransform.root;
            }

            playercontrol = player.GetComponent<playercontroller>();

            // The main camera is taken from recoilCamera and the raycast firer from the weapon
            // camera's parent, so both objects must exist when Awake runs.
            _currentMainCamera = recoilCamera.GetComponent<Camera>();
            _weaponFirer = weaponcamera.transform.parent.GetComponent<raycastfire>();
        }

        void OnDestroy()
        {
            if (GetComponent<WeaponCommonProperties>() != null)
            {
                GetComponent<WeaponCommonProperties>().ammoCountUpdated -= UpdateAmmoCount;
            }
        }

        public void UpdateAmmoCount(int currentAmmo, int totalAmmo)
        {
            currentammo = currentAmmo;
            ammo = totalAmmo;
        }

        void OnEnable()
        {
            // Syncs the cached position with the real transform so the first MoveTowards after
            // enabling starts from where the weapon actually is.
            _tempLocalPosition = myTransform.localPosition;

            // The null check covers enables that happen before SetReferences has supplied the
            // Animation; jumping the fire clip to its end and sampling it leaves the model in that
            // clip's final pose.
            if (myanimation != null)
            {
                myanimation.Play(fireAnim.name);
                myanimation[fireAnim.name].normalizedTime = 1f;
                myanimation.Sample();
            }
        }

        void OnDisable()
        {
        }

        void Start()
        {
            nextField = normalFOV;
            weaponnextfield = weaponnormalFOV;
            // myanimation must already be assigned through SetReferences here, since Start
            // dereferences it without a check.
            myanimation.Stop();
            onstart();
            myTransform.localPosition = normalposition;
            inaccuracy = spreadNormal;
        }

        void Update()
        {
            // Without authority the weapon runs no per-frame logic, and its input latches are not
            // cleared either.
            if (!HasAuthorityToUse)
            {
                return;
            }

            //Reload go
            if (ReloadInput && currentammo != clipSize && ammo > 0)
            {
                reload();
            }

            _dt = Time.deltaTime;
            _step = speed * _dt;
            _currentField = _currentMainCamera.fieldOfView;
            _currentFieldWeapon = weaponcamera.fieldOfView;
            _weaponFirer.inaccuracy = inaccuracy;

            //FOV  handling
            if (_currentField - nextField > 0.02f ||
                _currentField - nextField < 0.02f)
            {
                // The interpolation factor is _dt * 2, about 0.033 at 60 frames per second, so
                // each frame closes only a small part of the remaining gap and the zoom eases in.
                _newField = FastImplementations.Lerp(_currentField, nextField, _dt * 2);
                _currentMainCamera.fieldOfView = _newField;
            }
            if (_currentFieldWeapon - weaponnextfield > 0.02f ||
                _currentFieldWeapon - weaponnextfield < 0.02f)
            {
                _newfieldweapon = FastImplementations.Lerp(_currentFieldWeapon, weaponnextfield, _dt * 2);
                weaponcamera.fieldOfView = _newfieldweapon;
            }

            //Grenade check and fire
            if (ThrowGrenadeInput && !myanimation.IsPlaying(reloadAnim.name) && inventory.grenade > 0 &&
                Time.timeSinceLevelLoad > (inventory.lastGrenade + 1))
            {
                inventory.lastGrenade = Time.timeSinceLevelLoad;
                ThrowGrenade();
            }

            //Check for retract
            if (retract)
            {
                // While retracted, firing and aiming are blocked and the weapon slides toward
                // retractPos at a fixed 5 units per second rather than at speed.
                canfire = false;
                canaim = false;
                if (!FastImplementations.Equal(_tempLocalPosition, retractPos, 1e-07f))
                {
                    _tempLocalPosition = FastImplementations.MoveTowards(_tempLocalPosition, retractPos, 5 * _dt);
                    myTransform.localPosition = _tempLocalPosition;
                }
                weaponnextfield = weaponnormalFOV;
                nextField = normalFOV;
            }
            else
            {
                canfire = true;
                // Outside retraction, canfire is re-enabled every frame, so a false value set
                // earlier only lasts until the next non-retracted frame.
                wantedrotation = Constants.vector3Zero;
                //Aiming down sight
                if (AimInput && canaim)
                {
                    // Aiming narrows the spread and slides toward aimposition at speed * _dt,
                    // while both cameras are given the zoomed field-of-view targets.
                    inaccuracy = spreadAim;
                    if (!FastImplementations.Equal(_tempLocalPosition, aimposition, 1e-07f))
                    {
                        _tempLocalPosition = FastImplementations.MoveTowards(_tempLocalPosition, aimposition, _step);
                        myTransform.localPosition = _tempLocalPosition;
                    }
                    weaponnextfield = weaponaimFOV;
                    nextField = aimFOV;
                }
                //Normal position
                else
                {
                    inaccuracy = spreadNormal;
                    if (!FastImplementations.Equal(_tempLocalPosition, normalposition,
                        1e-07f))
                    {
                        _tempLocalPosition = FastImplementations.MoveTowards(_tempLocalPosition, normalposition, _step);
                        myTransform.localPosition = _tempLocalPosition;
                    }
                    weaponnextfield = weaponnormalFOV;
                    nextField = normalFOV;
                }
            }

            //Reload check
            if (currentammo == 0 || currentammo <= 0)
            {
                // With an empty magazine and no reserve, firing and reloading are disabled and
                // pressing fire only plays the dry-fire sound; with reserve left, a reload is
                // attempted every frame until one starts.
                if (ammo <= 0)
                {
                    canfire = false;
                    canreload = false;
                    if (FireInput)
                        AudioManager.Instance.PlaySFX("dryfire", myTransform, 100);
                }
                else
                {
                    canreload = true;
                    reload();
                }
            }

            //Fire the weapon
            if (!isreloading && canfire)
            {
                // The aimed state is detected by the weapon-camera target equalling weaponaimFOV;
                // ShowAim receives false while aiming and true otherwise.
                if (weaponnextfield == weaponaimFOV)
                    inventory.ShowAim(false);
                else
                    inventory.ShowAim(true);
                if (FireInput)
                {
                    fire();
                }
            }
            //Can't fire but still show crosshair
            else
            {
                inventory.ShowAim(false);
            }
            FireInput = false;
            ReloadInput = false;
            ThrowGrenadeInput = false;
            AimInput = false;
        }

        public void doRetract()
        {
            // Only plays the hide clip; while it plays, fire and reload stay blocked by their
            // animation checks.
            myanimation.Play(hideAnim.name);
        }

        //Initialize the weapon
        void onstart()
        {
            // Also runs when the weapon is brought back through doNormal, reapplying the
            // projectile count and ammo to shared objects the other weapons also use.
            _weaponFirer.projectilecount = projectileCount;
            if (inventory == null)
            {
                inventory = player.GetComponent<weaponselector>();
            }
            inventory.InitCurrentWeaponAmmo(ammo);
            inventory.ShowAim(false);
            myanimation.Stop();

            // If a reload was interrupted, it is restarted instead of playing the ready clip;
            // otherwise the ready clip plays and, being an animation, delays the first shot until
            // it ends.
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

        void FireProjectile()
        {
            rocket rocketInstance = (PathologicalGames.PoolManager.Pools["Bullet"].Spawn(projectile, projectilePos.transform.position, projectilePos.transform.rotation)).GetComponent<rocket>();
            rocketInstance.owner = myTransform.root.gameObject;
            rocketInstance.sourceWeaponId = weaponProperties.weaponId;
            rocketInstance.damage = weaponProperties.Damage;
        }
        
        /// <summary>
        /// Fire The weapon and spawn projectiles from the gun of the weapon
        /// </summary>
        public void fire()
        {
            // Requiring that no clip is playing makes the fire clip's length, divided by
            // fireAnimSpeed, the minimum time between shots.
            if (!myanimation.isPlaying)
            {
                _weaponFirer.fire();
                flashthemuzzleMethod();
                ejectshellMethod();
                AudioManager.Instance.PlaySFX(fireSound, myTransform, 100);
                AudioManager.Instance.PlaySFX("slugImpact", myTransform, 100);
                myanimation[fireAnim.name].speed = fireAnimSpeed;
                myanimation.Play(fireAnim.name);
                // Each call consumes a single round, even though the firer may produce several
                // projectiles from projectileCount.
                currentammo--;
                inventory.CurrentAmmo = currentammo;
                // This reload call usually does nothing while the fire clip is still playing; the
                // empty-magazine check in Update then retries it each frame.
                if (currentammo <= 0)
                    reload();
            }
        }
        
        ///<summary>
        ///Reload the weapon and play the relevant animations
        ///</summary>
        public void reload()
        {
            // The reload coroutine is given the reload clip's length, so the ammo transfer and the
            // unlocking of flags follow that clip's timing.
            if (!myanimation.isPlaying && canreload && !isreloading)
            {
                inventory.ReloadWeapon();
                Timing.RunCoroutine(setreload(myanimation[reloadAnim.name].length));
                AudioManager.Instance.PlaySFX(reloadSound, myTransform, 100);
                myanimation.Play(reloadAnim.name);
            }
        }

        public void doNormal()
        {
            onstart();
        }

        IEnumerator<float> setreload(float waitTime)
        {
            // For the whole reload, climbing and weapon switching are blocked and aiming is
            // disabled; isreloading stops Update from firing.
            playercontrol.canclimb = false;
            inventory.CanSwitch = false;
            int oldammo = currentammo;
            isreloading = true;
            canaim = false;
            //First halt to reload from chamber
            yield return Timing.WaitForSeconds(waitTime * 0.5f);
            // Example: with clipSize 20 and 5 rounds left, 15 missing rounds go into the Clamp
            // call; whatever addition comes back is added to currentammo and taken from ammo, so
            // their sum is unchanged.
            int addition = FastImplementations.Clamp(clipSize - oldammo, (clipSize - oldammo), ammo);
            currentammo += addition;
            inventory.CurrentAmmo = currentammo;
            ammo -= addition;
            inventory.UpdateCurrentWeaponAmmo(ammo);
            //Second halt to reload next chamber
            yield return Timing.WaitForSeconds(waitTime * 0.5f);
            isreloading = false;
            canaim = true;
            inventory.CanSwitch = true;
            playercontrol.canclimb = true;
        }

        /// <summary>
        /// pops the empty shell out of the weapon
        /// </summary>
        /// <param name="waitTime"></param>
        /// <returns></returns>
        IEnumerator<float> ejectshell(float waitTime)
        {
            yield return Timing.WaitForSeconds(waitTime);
            GameObject shellInstance = (PathologicalGames.PoolManager.Pools["Bullet"].Spawn(this.shell, shellPos.transform.position, shellPos.transform.rotation)).gameObject;
            shellInstance.GetComponent<Rigidbody>().AddRelativeForce(20, 80, 0);
            shellInstance.GetComponent<Rigidbody>().AddRelativeTorque(35, 45, 0);
        }

        IEnumerator<float> deactivateShell(float waitTime)
        {
            yield return Timing.WaitForSeconds(waitTime);
        }

        /// <summary>
        /// Flashes the muzzle visual 
        /// </summary>
        /// <returns></returns>
        IEnumerator<float> flashthemuzzle()
        {
            muzzle.transform.localEulerAngles = new Vector3(0, 0, Random.Range(0f, 360f));
            muzzle.gameObject.SetActive(true);
            yield return Timing.WaitForSeconds(0.05f);
            muzzle.gameObject.SetActive(false);
        }

        void ejectshellMethod()
        {
            // Shells are spawned only for the player with authority, from the pool named "Bullet".
            if (HasAuthorityToUse)
            {
                PathologicalGames.PoolManager.Pools["Bullet"].Spawn(this.shell, shellPos.transform.position, shellPos.transform.rotation);
            }
        }

        void flashthemuzzleMethod()
        {
            // A random roll about the z axis makes successive muzzle flashes look different; the
            // flash object is then switched on.
            _tempMuzzleRotation.z = Random.Range(0f, 360f);
            muzzle.transform.localEulerAngles = _tempMuzzleRotation;
            muzzle.gameObject.SetActive(true);
        }


        IEnumerator<float> setThrowGrenade()
        {
            // Setting retract makes Update block fire and aim and pull the weapon to retractPos
            // for the half second the thrower is active.
            retract = true;
            grenadethrower.gameObject.SetActive(true);
            grenadethrower.gameObject.SendMessage("throwstuff");
            yield return Timing.WaitForSeconds(0.5f);
            retract = false;
            canaim = true;
            grenadethrower.gameObject.SetActive(false);
        }

        void pickAmmo(int inventoryAmmo)
        {
            // Overwrites the reserve with the inventory's count instead of adding to it, then
            // reports the result back to the inventory.
            ammo = inventoryAmmo;
            inventory.UpdateCurrentWeaponAmmo(ammo);
        }

        public void ThrowGrenade()
        {
            // The inventory handles its own grenade bookkeeping; the coroutine only covers the
            // weapon's retract and the thrower's visibility.
            inventory.ThrowGrenade();
            Timing.RunCoroutine(setThrowGrenade());
        }

        public bool HasAuthorityToUse { get; set; }

        public void SetPlayerAuthorityStatus(bool isLocal)
        {
            // Only the local player's copy should pass true, since Update and shell spawning do
            // nothing without authority.
            HasAuthorityToUse = isLocal;
        }

        public void InitializePlayerAuthority()
        {
            HasAuthorityToUse = true;
        }

        public void UpdateDamage(float damageReceived)
        {
            // Only the local field changes; Awake is where this field is copied into
            // weaponProperties.Damage.
            damage = damageReceived;
        }

        public void UpdateClipSize(int clipSizeReceived)
        {
            // A new clip size affects the next reload's missing-round count and the check that
            // allows a manual reload.
            clipSize = clipSizeReceived;
        }

        public void SetReferences(List<Component> references)
        {
            // The list must be ordered by Constants.ReferencesUsed, and each entry must be the
            // cast type, or the cast throws InvalidCastException.
            myanimation = (Animation) references[(int)Constants.ReferencesUsed.Animation];

            shellPos = (Transform) references[(int) Constants.ReferencesUsed.ShellPosition];
            muzzle = (Transform) references[(int) Constants.ReferencesUsed.MuzzlePosition];
            projectilePos = (Transform) references[(int) Constants.ReferencesUsed.ProjectilePosition];
        }
    }
}
