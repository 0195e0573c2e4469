/*
 * First-person molotov. The copy with authority throws a pooled molotovcocktail on the fire
 * input, carrying the thrower, weapon id and damage, then readies the next bottle from the
 * reserve after reloadTime. Each throw counts towards the usage limit and raises molotovFired,
 * which MolotovEventRegister mirrors to the other view and reports to the menu. A grenade throw
 * works as on the guns (grenadethrower, "throwstuff"). molotovThirdPerson is the same weapon on
 * the third-person character, played through its Animator.
 */
using System;
using System.Collections.Generic;
using MovementEffects;
using PathologicalGames;
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    /// <summary>
    /// The copy with authority throws on input, updates the inventory, raises molotovFired and
    /// reloads by itself; other copies only react to calls such as fire.
    /// </summary>
    public class molotov : MonobehaviorBase, IWeaponFunctions
    {
        public Transform molotovPrefab;
        public Transform throwPosition;
        public Transform handMolotov;
        public Transform grenadethrower;
        public Transform player;
        public AnimationClip throwAnim;
        public string throwSound;
        public string readySound;
        public float throwForce = 700f;
        public float upwardForce = 150f;
        public float reloadTime = 1f;
        public float damage = 150f;
        public int ammo = 3;
        public int currentammo = 1;
        public int clipSize = 1;
        /// <summary>
        /// Throws since the last respawn; only OnPlayerRespawned sets it back to 0, reloads do not.
        /// </summary>
        public int usageCount;
        /// <summary>
        /// Raised once per throw, and only on the copy with authority.
        /// </summary>
        public Action molotovFired;

        protected weaponselector inventory;
        protected playercontroller playercontrol;
        protected WeaponCommonProperties weaponProperties;
        /// <summary>
        /// Comes from SetReferences; until then PlayThrowAnimation does nothing.
        /// </summary>
        protected Animation myanimation;
        private bool _isReloading;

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
            // Registers with WeaponCommonProperties, which then holds the damage used by fire.
            weaponProperties = GetComponent<WeaponCommonProperties>();
            weaponProperties.SetAmmoCount(currentammo, ammo);
            weaponProperties.Damage = damage;
            weaponProperties.RegisterWeaponFunctions(this, IsFirstPerson);
            if (player == null)
            {
                player = myTransform.root;
            }
            playercontrol = player.GetComponent<playercontroller>();
        }

        protected virtual void OnEnable()
        {
            onstart();
        }

        void Update()
        {
            if (!HasAuthorityToUse)
            {
                return;
            }

            // At most one action per frame: a grenade throw wins over a molotov throw, which wins
            // over a reload.
            if (ThrowGrenadeInput && inventory.grenade > 0 && Time.timeSinceLevelLoad > inventory.lastGrenade + 1)
            {
                inventory.lastGrenade = Time.timeSinceLevelLoad;
                ThrowGrenade();
            }
            else if (FireInput && !_isReloading)
            {
                // With an empty clip the fire input only plays "dryfire", and not again while it
                // is still playing.
                if (currentammo > 0)
                {
                    fire();
                }
                else
                {
                    AudioManager.Instance.PlaySFXIfNotPlaying("dryfire", myTransform, 100);
                }
            }
            else if (ReloadInput && currentammo < clipSize && ammo > 0)
            {
                // With the default clipSize 1 this means only when no bottle is in hand and the
                // reserve has one.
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
            inventory.InitCurrentWeaponAmmo(ammo);
            inventory.ShowAim(false);
            if (handMolotov != null)
            {
                // The bottle in hand is shown only while one is loaded.
                handMolotov.gameObject.SetActive(currentammo > 0);
            }
            // If _isReloading is still set when the weapon comes back, it is cleared first,
            // because reload returns at once while it is set; an empty clip with a reserve also
            // starts a reload instead of the ready sound.
            if (_isReloading || (currentammo <= 0 && ammo > 0))
            {
                _isReloading = false;
                reload();
            }
            else
            {
                AudioManager.Instance.PlaySFX(readySound, myTransform, 100);
            }
        }

        public void fire()
        {
            // Taken from the "Bullet" pool at throwPosition, not instantiated.
            Transform spawned = PoolManager.Pools["Bullet"].Spawn(molotovPrefab, throwPosition.position, throwPosition.rotation);
            molotovcocktail cocktail = spawned.GetComponent<molotovcocktail>();
            if (cocktail != null)
            {
                cocktail.owner = myTransform.root.gameObject;
                cocktail.sourceWeaponId = weaponProperties.weaponId;
                // The damage comes from weaponProperties.Damage, which Awake set from the damage
                // field.
                cocktail.damage = weaponProperties.Damage;
                if (cocktail.body != null)
                {
                    // A single push: 700 along the throw direction plus 150 upwards with the
                    // default forces.
                    cocktail.body.AddForce(throwPosition.forward * throwForce + Constants.vector3Up * upwardForce);
                }
            }

            if (handMolotov != null)
            {
                handMolotov.gameObject.SetActive(false);
            }
            AudioManager.Instance.PlaySFX(throwSound, myTransform, 100);
            PlayThrowAnimation();

            // Every copy that calls fire counts the throw, but only the copy with authority
            // updates the inventory, raises molotovFired and reloads.
            currentammo--;
            usageCount++;
            if (HasAuthorityToUse)
            {
                inventory.CurrentAmmo = currentammo;
                inventory.FireWeapon();
                OnMolotovFired();
                // With clipSize 1 and ammo 3, a throw leaves currentammo 0, and after reloadTime
                // the next bottle gives currentammo 1, ammo 2.
                if (currentammo <= 0 && ammo > 0)
                {
                    reload();
                }
            }
        }

        public void reload()
        {
            if (_isReloading)
            {
                return;
            }
            inventory.ReloadWeapon();
            // reload only queues the wait; the counts change when setreload ends.
            Timing.RunCoroutine(setreload(reloadTime).CancelWith(gameObject));
        }

        private IEnumerator<float> setreload(float waitTime)
        {
            _isReloading = true;
            inventory.CanSwitch = false;
            if (playercontrol != null)
            {
                playercontrol.canclimb = false;
            }
            yield return Timing.WaitForSeconds(waitTime);

            // addition is never more than the reserve: clipSize 1, currentammo 0, ammo 0 adds
            // nothing and the hand stays empty.
            int addition = Mathf.Min(clipSize - currentammo, ammo);
            currentammo += addition;
            ammo -= addition;
            inventory.CurrentAmmo = currentammo;
            inventory.UpdateCurrentWeaponAmmo(ammo);
            if (handMolotov != null)
            {
                // The next bottle appears in the hand only once the reload has finished.
                handMolotov.gameObject.SetActive(currentammo > 0);
            }

            _isReloading = false;
            inventory.CanSwitch = true;
            if (playercontrol != null)
            {
                playercontrol.canclimb = true;
            }
        }

        protected virtual void PlayThrowAnimation()
        {
            // Plays the clip on the legacy Animation by name; molotovThirdPerson uses its Animator
            // instead.
            if (myanimation != null && throwAnim != null)
            {
                myanimation.Play(throwAnim.name);
            }
        }

        protected virtual void PlayGrenadeAnimation()
        {
            // In first person the grenade throw only hides the bottle.
            if (handMolotov != null)
            {
                handMolotov.gameObject.SetActive(false);
            }
        }

        public void ThrowGrenade()
        {
            inventory.ThrowGrenade();
            Timing.RunCoroutine(setThrowGrenade().CancelWith(gameObject));
        }

        private IEnumerator<float> setThrowGrenade()
        {
            // The thrower is activated before it receives "throwstuff" and switched off again
            // after half a second.
            grenadethrower.gameObject.SetActive(true);
            PlayGrenadeAnimation();
            grenadethrower.gameObject.SendMessage("throwstuff");
            yield return Timing.WaitForSeconds(0.5f);
            grenadethrower.gameObject.SetActive(false);
        }

        public void OnPlayerRespawned()
        {
            // Only the usage count is reset on respawn; ammo is left as it is.
            usageCount = 0;
        }

        private void OnMolotovFired()
        {
            if (molotovFired != null)
            {
                molotovFired();
            }
        }

        public void doNormal()
        {
            // Taking the weapon out again shows the bottle and resumes or starts a reload as in
            // onstart.
            onstart();
        }

        public void doRetract()
        {
            // Only hides the bottle; a running reload goes on.
            if (handMolotov != null)
            {
                handMolotov.gameObject.SetActive(false);
            }
        }

        public void SetPlayerAuthorityStatus(bool isLocal)
        {
            // Decides which copy reads input, throws on its own and raises molotovFired.
            HasAuthorityToUse = isLocal;
        }

        public void InitializePlayerAuthority()
        {
            HasAuthorityToUse = true;
        }

        public void UpdateDamage(float damageReceived)
        {
            damage = damageReceived;
        }

        public void UpdateClipSize(int clipSizeReceived)
        {
            clipSize = clipSizeReceived;
        }

        public void UpdateAmmoCount(int currentAmmo, int totalAmmo)
        {
            // Overwrites both counts without updating the HUD or the bottle in hand.
            currentammo = currentAmmo;
            ammo = totalAmmo;
        }

        /// <summary>
        /// Index 0 is the legacy Animation of the arms or weapon model, the last entry the bottle
        /// model, which is held in the hand.
        /// </summary>
        public void SetReferences(List<Component> references)
        {
            // Index 0 is read without a count check, so the list must have at least one entry.
            myanimation = references[0] as Animation;
            // With a single entry the list gives only the Animation, and no model is moved to the
            // hand.
            if (handMolotov != null && references.Count > 1)
            {
                Transform model = references[references.Count - 1].transform;
                // The model is parented to the hand and placed at its origin with no rotation.
                model.SetParent(handMolotov, false);
                model.localPosition = Constants.vector3Zero;
                model.localRotation = Constants.quaternionIdentity;
            }
        }
    }
}
