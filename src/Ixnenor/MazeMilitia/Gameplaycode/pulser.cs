/*
 * First-person pulse pistol: a hit-scan gun with a small clip whose shots go through the view's
 * raycastfire. The copy with authority fires on the fire input at most once per fireRate, reloads
 * from the reserve when the clip is empty or on the reload input, and raises fireEvent on each
 * shot, which PulsePistolHelper mirrors to the other view and reports to the menu (the pistol's
 * per-round usage). pulserThirdPerson is the same gun on the third-person character.
 */
using System.Collections.Generic;
using MovementEffects;
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    /// <summary>
    /// Update turns the one-frame input flags into at most one action per frame, checked in the
    /// order grenade, fire, reload, so a fire press in the same frame as an allowed grenade throw
    /// is dropped.
    /// </summary>
    public class pulser : MonobehaviorBase, IWeaponFunctions
    {
        public delegate void FireEvent();

        public Transform rayfirer;
        public Transform player;
        public Transform grenadethrower;
        public Transform muzzle;
        public AnimationClip fireAnim;
        public string fireSound;
        public string readySound;
        public string reloadSound;
        public float damage = 80f;
        public float force = 300f;
        public float range = 100f;
        public float inaccuracy = 0.01f;
        /// <summary>
        /// Minimum seconds between shots, checked against Time.time; with 0.5 the gun fires at most
        /// twice a second.
        /// </summary>
        public float fireRate = 0.5f;
        public float reloadTime = 1.5f;
        /// <summary>
        /// ammo is the reserve and currentammo the loaded clip; with the defaults six shots empty
        /// the clip, and one reload moves min(6, 12) = 6 rounds, leaving a reserve of 6.
        /// </summary>
        public int ammo = 12;
        public int currentammo = 6;
        public int clipSize = 6;
        /// <summary>
        /// Counts every round that fire() spends, with or without authority; only OnPlayerRespawned
        /// sets it back to zero.
        /// </summary>
        public int usageCount;
        public FireEvent fireEvent;

        protected weaponselector inventory;
        protected playercontroller playercontrol;
        protected raycastfire weaponfirer;
        protected Animation myanimation;
        /// <summary>
        /// Time.time before which Update will not fire; only a shot that spends a round moves it,
        /// so a dry fire adds no delay.
        /// </summary>
        private float _nextFireTime;
        /// <summary>
        /// True while setreload waits; it blocks firing and a second reload, and onstart restarts a
        /// reload that was left unfinished.
        /// </summary>
        private bool _isReloading;

        public bool FireInput { get; set; }
        public bool ReloadInput { get; set; }
        public bool ThrowGrenadeInput { get; set; }
        public bool AimInput { get; set; }
        public bool HasAuthorityToUse { get; set; }

        /// <summary>
        /// Passed to RegisterWeaponFunctions; pulserThirdPerson returns false.
        /// </summary>
        protected virtual bool IsFirstPerson
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// The starting clip, reserve and damage go to WeaponCommonProperties before the weapon
        /// registers, and rayfirer must be set because its raycastfire is read without a null
        /// check.
        /// </summary>
        protected virtual void Awake()
        {
            WeaponCommonProperties weaponProperties = GetComponent<WeaponCommonProperties>();
            weaponProperties.SetAmmoCount(currentammo, ammo);
            weaponProperties.Damage = damage;
            weaponProperties.RegisterWeaponFunctions(this, IsFirstPerson);
            if (player == null)
            {
                player = myTransform.root;
            }
            // May be null; setreload checks it before it touches climbing.
            playercontrol = player.GetComponent<playercontroller>();
            weaponfirer = rayfirer.GetComponent<raycastfire>();
        }

        protected virtual void OnEnable()
        {
            // Runs on every activation, so the firer settings and the ready sound are applied each
            // time the weapon comes out.
            onstart();
        }

        void Update()
        {
            // Returning here also skips the flag reset below, so a copy without authority keeps
            // whatever flags were set on it.
            if (!HasAuthorityToUse)
            {
                return;
            }

            // The grenade cooldown is shared through the inventory: if lastGrenade is 10.0, the
            // next throw needs timeSinceLevelLoad above 11.0.
            if (ThrowGrenadeInput && inventory.grenade > 0 && Time.timeSinceLevelLoad > inventory.lastGrenade + 1)
            {
                inventory.lastGrenade = Time.timeSinceLevelLoad;
                ThrowGrenade();
            }
            else if (FireInput && !_isReloading && Time.time >= _nextFireTime)
            {
                // With an empty clip, fire() plays the dry-fire sound and starts the reload
                // itself.
                fire();
            }
            else if (ReloadInput && currentammo < clipSize && ammo > 0)
            {
                // This is a manual reload, and reload() repeats the same checks.
                reload();
            }

            // Clearing every flag makes each press last one frame, so holding fire needs the flag
            // set again each frame.
            FireInput = false;
            ReloadInput = false;
            ThrowGrenadeInput = false;
            AimInput = false;
        }

        /// <summary>
        /// The firer settings are written on each activation because the raycastfire is set by
        /// whichever weapon is active; projectilecount 1 gives one ray per shot.
        /// </summary>
        private void onstart()
        {
            if (inventory == null)
            {
                inventory = player.GetComponent<weaponselector>();
            }
            weaponfirer.Inaccuracy = inaccuracy;
            weaponfirer.damage = damage;
            weaponfirer.Range = range;
            weaponfirer.force = force;
            weaponfirer.projectilecount = 1;
            inventory.InitCurrentWeaponAmmo(ammo);
            inventory.ShowAim(true);
            // Restarting here needs _isReloading cleared first, because reload() does nothing
            // while it is true.
            if (_isReloading)
            {
                _isReloading = false;
                reload();
            }
            else
            {
                AudioManager.Instance.PlaySFX(readySound, myTransform, 100);
            }
        }

        /// <summary>
        /// It can be called without authority to replay a shot; then the ray, sound, animation and
        /// counters still run, but the inventory and fireEvent are left alone, and an empty clip
        /// does nothing.
        /// </summary>
        public void fire()
        {
            if (currentammo <= 0)
            {
                if (HasAuthorityToUse)
                {
                    AudioManager.Instance.PlaySFXIfNotPlaying("dryfire", myTransform, 100);
                    reload();
                }
                return;
            }

            _nextFireTime = Time.time + fireRate;
            weaponfirer.fire();
            AudioManager.Instance.PlaySFX(fireSound, myTransform, 100);
            PlayFireAnimation();
            currentammo--;
            usageCount++;

            // Only the copy with authority updates the ammo display and raises fireEvent, so a
            // shot is reported once.
            if (HasAuthorityToUse)
            {
                inventory.CurrentAmmo = currentammo;
                OnFireEvent();
            }
        }

        /// <summary>
        /// Nothing happens while a reload is running, when the reserve is empty, or when the clip
        /// is full.
        /// </summary>
        public void reload()
        {
            if (_isReloading || ammo <= 0 || currentammo >= clipSize)
            {
                return;
            }
            inventory.ReloadWeapon();
            AudioManager.Instance.PlaySFX(reloadSound, myTransform, 100);
            Timing.RunCoroutine(setreload(reloadTime).CancelWith(gameObject));
        }

        /// <summary>
        /// Switching weapons and climbing stay locked for the wait; for example, clip 2 of 6 with 3
        /// in reserve gives min(4, 3) = 3, so the clip ends at 5 and the reserve at 0.
        /// </summary>
        private IEnumerator<float> setreload(float waitTime)
        {
            _isReloading = true;
            inventory.CanSwitch = false;
            if (playercontrol != null)
            {
                playercontrol.canclimb = false;
            }
            yield return Timing.WaitForSeconds(waitTime);

            int addition = Mathf.Min(clipSize - currentammo, ammo);
            currentammo += addition;
            ammo -= addition;
            inventory.CurrentAmmo = currentammo;
            inventory.UpdateCurrentWeaponAmmo(ammo);

            _isReloading = false;
            inventory.CanSwitch = true;
            if (playercontrol != null)
            {
                playercontrol.canclimb = true;
            }
        }

        /// <summary>
        /// myanimation comes from SetReferences; until then no clip plays.
        /// </summary>
        protected virtual void PlayFireAnimation()
        {
            if (myanimation != null && fireAnim != null)
            {
                myanimation.Play(fireAnim.name);
            }
        }

        /// <summary>
        /// The third-person subclass triggers "GT" instead of hiding the muzzle.
        /// </summary>
        protected virtual void PlayGrenadeAnimation()
        {
            if (muzzle != null)
            {
                muzzle.gameObject.SetActive(false);
            }
        }

        public void ThrowGrenade()
        {
            inventory.ThrowGrenade();
            Timing.RunCoroutine(setThrowGrenade().CancelWith(gameObject));
        }

        /// <summary>
        /// The thrower object is active only for the 0.5 s after "throwstuff" is sent to it.
        /// </summary>
        private IEnumerator<float> setThrowGrenade()
        {
            grenadethrower.gameObject.SetActive(true);
            PlayGrenadeAnimation();
            grenadethrower.gameObject.SendMessage("throwstuff");
            yield return Timing.WaitForSeconds(0.5f);
            grenadethrower.gameObject.SetActive(false);
        }

        /// <summary>
        /// Only the usage count resets; clip and reserve keep their values.
        /// </summary>
        public void OnPlayerRespawned()
        {
            usageCount = 0;
        }

        private void OnFireEvent()
        {
            if (fireEvent != null)
            {
                fireEvent();
            }
        }

        public void doNormal()
        {
            onstart();
        }

        public void doRetract()
        {
            inventory.ShowAim(false);
        }

        public void SetPlayerAuthorityStatus(bool isLocal)
        {
            HasAuthorityToUse = isLocal;
        }

        public void InitializePlayerAuthority()
        {
            HasAuthorityToUse = true;
        }

        /// <summary>
        /// The new damage reaches the raycastfire at the next onstart, through OnEnable or
        /// doNormal.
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
        /// The inventory display is not updated here; it changes at the next shot or reload.
        /// </summary>
        public void UpdateAmmoCount(int currentAmmo, int totalAmmo)
        {
            currentammo = currentAmmo;
            ammo = totalAmmo;
        }

        /// <summary>
        /// Index 0 is the legacy Animation of the pistol model, the muzzle position the entry
        /// named by Constants.ReferencesUsed.MuzzlePosition when the list has it.
        /// </summary>
        public void SetReferences(List<Component> references)
        {
            // The as cast yields null for a component that is not an Animation, and the fire
            // animation is then skipped; the muzzle entry is optional.
            myanimation = references[0] as Animation;
            if (references.Count > (int)Constants.ReferencesUsed.MuzzlePosition)
            {
                muzzle = references[(int)Constants.ReferencesUsed.MuzzlePosition].transform;
            }
        }
    }
}
