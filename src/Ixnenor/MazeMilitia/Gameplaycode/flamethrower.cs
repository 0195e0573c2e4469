/*
 * First-person flamethrower. While the copy with authority holds the fire or aim input (the
 * flamethrower button keeps the aimer running) the flame burns: triggerString is "Fire", the
 * flame particles play and the flamedamage zone, owned by this player and carrying the weapon id,
 * is switched on; its fuel (the clip) burns at fuelPerSecond and is refilled from the reserve
 * after reloadTime. Starting and stopping are sent to the other copies as the "Fire"/"StopFire"
 * states. FlameThrowerHelper reads triggerString when the view changes, and death puts the flame
 * out. flamethrowerThirdPerson is the same weapon on the third-person character.
 */
using System.Collections.Generic;
using MovementEffects;
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    /// <summary>
    /// Only the copy with HasAuthorityToUse reads input, burns on its own and broadcasts state
    /// changes. Other copies light and put out the flame only through TriggerMethod, but burn their
    /// own fuel in Update while lit.
    /// </summary>
    public class flamethrower : MonobehaviorBase, IWeaponFunctions
    {
        /// <summary>
        /// The same string is the triggerString value while burning, the weaponAnimator bool and
        /// the state sent through StateChangeTrigger, so changing it changes all three.
        /// </summary>
        public const string FireTrigger = "Fire";
        public const string StopFireTrigger = "StopFire";

        public flamedamage damageZone;
        public List<ParticleSystem> flameParticles = new List<ParticleSystem>();
        public Transform player;
        public Transform grenadethrower;
        public string flameSound;
        public string readySound;
        public float damage = 5f;
        public float fuelPerSecond = 10f;
        public float reloadTime = 2f;
        public int ammo = 200;
        public int currentammo = 100;
        public int clipSize = 100;
        /// <summary>
        /// Empty whenever the flame is out; Update treats any other value than FireTrigger as not
        /// burning.
        /// </summary>
        public string triggerString = string.Empty;

        protected weaponselector inventory;
        protected playercontroller playercontrol;
        protected WeaponCommonProperties weaponProperties;
        /// <summary>
        /// Fractional fuel carried between frames; only whole units leave the clip.
        /// </summary>
        private float _fuelBurnt;
        private bool _isReloading;

        /// <summary>
        /// The input flags are one-frame latches that Update clears at its end, so the caller must
        /// set them again on every frame the button is held.
        /// </summary>
        public bool FireInput { get; set; }
        public bool ReloadInput { get; set; }
        public bool ThrowGrenadeInput { get; set; }
        public bool AimInput { get; set; }
        public bool HasAuthorityToUse { get; set; }

        protected virtual bool IsFirstPerson
        {
            get
            {
                return true;
            }
        }

        protected virtual void Awake()
        {
            // The weapon must have a WeaponCommonProperties; it gets the starting ammo and damage
            // before this weapon registers with it.
            weaponProperties = GetComponent<WeaponCommonProperties>();
            weaponProperties.SetAmmoCount(currentammo, ammo);
            weaponProperties.Damage = damage;
            weaponProperties.RegisterWeaponFunctions(this, IsFirstPerson);
            weaponProperties.stateChangeTrigger += TriggerMethod;
            if (player == null)
            {
                player = myTransform.root;
            }
            playercontrol = player.GetComponent<playercontroller>();
            // Starts with the damage collider off and the particles stopped, so a new weapon never
            // burns before it is fired.
            EnableFlame(false);
        }

        protected virtual void OnEnable()
        {
            // onstart also fetches inventory, which Update and fire need on the copy with
            // authority.
            onstart();
        }

        void OnDisable()
        {
            // Switching away or deactivating puts the flame out and, if it was burning, tells the
            // other copies.
            StopFlame();
        }

        void OnDestroy()
        {
            if (weaponProperties != null)
            {
                weaponProperties.stateChangeTrigger -= TriggerMethod;
            }
        }

        void Update()
        {
            // Fuel burns before the authority check, so the other copies drain their own clip and
            // go out by themselves when it is empty.
            if (triggerString == FireTrigger)
            {
                BurnFuel();
            }

            if (!HasAuthorityToUse)
            {
                return;
            }

            // A grenade needs one in stock and more than one second since the last throw: with
            // lastGrenade at 10.0, the next throw is allowed only after 11.0.
            if (ThrowGrenadeInput && inventory.grenade > 0 && Time.timeSinceLevelLoad > inventory.lastGrenade + 1)
            {
                inventory.lastGrenade = Time.timeSinceLevelLoad;
                ThrowGrenade();
            }

            // Aiming alone also lights the flame; a reload or an empty clip keeps it out.
            bool wantsFlame = (FireInput || AimInput) && !_isReloading && currentammo > 0;
            // Acts only on a change of state, so fire and the "Fire" broadcast happen once per
            // burst and not every frame.
            if (wantsFlame && triggerString != FireTrigger)
            {
                fire();
            }
            else if (!wantsFlame && triggerString == FireTrigger)
            {
                StopFlame();
            }

            // Reloads on request or when the clip runs dry, but only if the clip is not full and
            // the reserve has fuel: with clipSize 100, currentammo 0 and ammo 50 it reloads; with
            // ammo 0 it does not.
            if ((ReloadInput || currentammo <= 0) && currentammo < clipSize && ammo > 0)
            {
                reload();
            }

            FireInput = false;
            ReloadInput = false;
            ThrowGrenadeInput = false;
            AimInput = false;
        }

        private void onstart()
        {
            if (inventory == null)
            {
                inventory = player.GetComponent<weaponselector>();
            }
            // The HUD gets the reserve count each time the weapon comes out.
            inventory.InitCurrentWeaponAmmo(ammo);
            inventory.ShowAim(false);
            AudioManager.Instance.PlaySFX(readySound, myTransform, 100);
        }

        /// <summary>
        /// Lights the flame; the local player's copy tells the others.
        /// </summary>
        public void fire()
        {
            // Set first so the next Update sees the flame as lit and does not call fire again.
            triggerString = FireTrigger;
            EnableFlame(true);
            PlayFlameAnimation(true);
            if (!string.IsNullOrEmpty(flameSound))
            {
                AudioManager.Instance.PlaySFXIfNotPlaying(flameSound, myTransform, 100);
            }
            // Only the copy with authority counts the shot and broadcasts; copies reached through
            // TriggerMethod must not send the state back.
            if (HasAuthorityToUse)
            {
                inventory.FireWeapon();
                inventory.StateChangeTrigger(FireTrigger);
            }
        }

        private void StopFlame()
        {
            // The flame is always switched off, but the animation and the "StopFire" state follow
            // only if it was burning, so calls from OnDisable, reload or death while already out
            // send nothing.
            bool wasBurning = triggerString == FireTrigger;
            triggerString = string.Empty;
            EnableFlame(false);
            if (wasBurning)
            {
                PlayFlameAnimation(false);
                if (HasAuthorityToUse && inventory != null)
                {
                    inventory.StateChangeTrigger(StopFireTrigger);
                }
            }
        }

        private void BurnFuel()
        {
            // With fuelPerSecond 10 at 60 frames per second, each frame adds about 0.17, so one
            // unit leaves the clip about every sixth frame.
            _fuelBurnt += fuelPerSecond * Time.deltaTime;
            if (_fuelBurnt < 1f)
            {
                return;
            }
            // Takes the whole part of the burnt fuel but no more than is left: 2.5 burnt with 1 in
            // the clip uses 1 and keeps 0.5.
            int used = Mathf.Min((int)_fuelBurnt, Mathf.Max(currentammo, 0));
            _fuelBurnt -= (int)_fuelBurnt;
            currentammo -= used;
            if (HasAuthorityToUse)
            {
                // Only the copy with authority updates the inventory, which drives the HUD.
                inventory.CurrentAmmo = currentammo;
            }
            if (currentammo <= 0)
            {
                StopFlame();
            }
        }

        private void EnableFlame(bool enable)
        {
            if (damageZone != null)
            {
                // Owner, weapon id and damage are rewritten on every call, so a damage from
                // UpdateDamage reaches the zone the next time the flame is switched on or off.
                damageZone.owner = myTransform.root.gameObject;
                if (weaponProperties != null)
                {
                    damageZone.sourceWeaponId = weaponProperties.weaponId;
                }
                damageZone.damage = damage;
                if (damageZone.damageCollider != null)
                {
                    damageZone.damageCollider.enabled = enable;
                }
            }
            for (int i = 0; i < flameParticles.Count; i++)
            {
                if (enable)
                {
                    flameParticles[i].Play();
                }
                else
                {
                    flameParticles[i].Stop();
                }
            }
        }

        protected virtual void PlayFlameAnimation(bool burning)
        {
            if (playercontrol != null && playercontrol.weaponAnimator != null)
            {
                playercontrol.weaponAnimator.SetBool(FireTrigger, burning);
            }
        }

        /// <summary>
        /// The copy with authority has already changed its own state, so it ignores echoed states;
        /// any other strings are ignored.
        /// </summary>
        public void TriggerMethod(string trigger)
        {
            if (HasAuthorityToUse)
            {
                return;
            }
            if (trigger == FireTrigger)
            {
                fire();
            }
            else if (trigger == StopFireTrigger)
            {
                StopFlame();
            }
        }

        public void reload()
        {
            if (_isReloading)
            {
                return;
            }
            // The flame goes out first; Update also keeps it out while _isReloading is set.
            StopFlame();
            inventory.ReloadWeapon();
            Timing.RunCoroutine(setreload(reloadTime).CancelWith(gameObject));
        }

        private IEnumerator<float> setreload(float waitTime)
        {
            _isReloading = true;
            // Weapon switching and climbing stay blocked until the reload ends.
            inventory.CanSwitch = false;
            if (playercontrol != null)
            {
                playercontrol.canclimb = false;
            }
            yield return Timing.WaitForSeconds(waitTime);

            // Fills the clip from the reserve: clipSize 100, currentammo 30, ammo 50 gives
            // addition 50, so currentammo 80 and ammo 0.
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

        public void ThrowGrenade()
        {
            // Throwing a grenade puts out the flame; the thrower object is active only for the
            // half second of the throw.
            StopFlame();
            inventory.ThrowGrenade();
            Timing.RunCoroutine(setThrowGrenade().CancelWith(gameObject));
        }

        private IEnumerator<float> setThrowGrenade()
        {
            grenadethrower.gameObject.SetActive(true);
            grenadethrower.gameObject.SendMessage("throwstuff");
            yield return Timing.WaitForSeconds(0.5f);
            grenadethrower.gameObject.SetActive(false);
        }

        public void OnPlayerDied()
        {
            StopFlame();
        }

        public void doNormal()
        {
            onstart();
        }

        public void doRetract()
        {
            StopFlame();
        }

        public void SetPlayerAuthorityStatus(bool isLocal)
        {
            // Decides which copy reads input, pushes HUD values and broadcasts states.
            HasAuthorityToUse = isLocal;
        }

        public void InitializePlayerAuthority()
        {
            HasAuthorityToUse = true;
        }

        public void UpdateDamage(float damageReceived)
        {
            // Stores the value only; EnableFlame hands it to the damage zone.
            damage = damageReceived;
        }

        public void UpdateClipSize(int clipSizeReceived)
        {
            clipSize = clipSizeReceived;
        }

        public void UpdateAmmoCount(int currentAmmo, int totalAmmo)
        {
            currentammo = currentAmmo;
            ammo = totalAmmo;
        }

        /// <summary>
        /// The flame particle systems of the gun model join the flame.
        /// </summary>
        public void SetReferences(List<Component> references)
        {
            // Components that are not particle systems are skipped, and a system already in the
            // list is not added again, so repeated calls do not play it twice.
            for (int i = 0; i < references.Count; i++)
            {
                ParticleSystem particles = references[i] as ParticleSystem;
                if (particles != null && !flameParticles.Contains(particles))
                {
                    flameParticles.Add(particles);
                }
            }
        }
    }
}
