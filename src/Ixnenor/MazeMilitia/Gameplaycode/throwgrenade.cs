/*
 * The grenade thrower a weapon holds out for half a second when it throws a grenade; the weapon
 * sends it the "throwstuff" message. It spawns a pooled grenade at its own pose, gives it the
 * thrower, the frag grenade's weapon id and damage, and throws it forward and up. usageLimit (set
 * from the menu's frag grenade limit; 0 for none) caps the throws until the next respawn or round,
 * and grenadeThrown tells GrenadeEventRegister of each throw. On the frag grenade weapon itself it is
 * the weapon's script: the copy with authority throws on the fire input, at most once per fireRate.
 */
using System;
using System.Collections.Generic;
using PathologicalGames;
using torrelio.ui.mazemilitia;
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class throwgrenade : MonobehaviorBase, IWeaponFunctions
    {
        public Transform grenadePrefab;
        public string grenadeWeaponName = "FragGrenade";
        public float throwForce = 600f;
        public float upwardForce = 150f;
        public int usageLimit;
        public int usageCount;
        public Action grenadeThrown;
        public float fireRate = 1f;
        private float _nextFireTime;

        public bool FireInput { get; set; }
        public bool ReloadInput { get; set; }
        public bool ThrowGrenadeInput { get; set; }
        public bool AimInput { get; set; }
        public bool HasAuthorityToUse { get; set; }

        void Awake()
        {
            WeaponCommonProperties weaponProperties = GetComponent<WeaponCommonProperties>();
            if (weaponProperties != null)
            {
                weaponProperties.RegisterWeaponFunctions(this, true);
            }
        }

        void Update()
        {
            if (HasAuthorityToUse && FireInput && Time.time >= _nextFireTime)
            {
                _nextFireTime = Time.time + fireRate;
                fire();
            }
            FireInput = false;
            ReloadInput = false;
            ThrowGrenadeInput = false;
            AimInput = false;
        }

        public void fire()
        {
            throwstuff();
        }

        void throwstuff()
        {
            if (grenadePrefab == null || (usageLimit > 0 && usageCount >= usageLimit))
            {
                return;
            }

            Transform spawned = PoolManager.Pools["Bullet"].Spawn(grenadePrefab, myTransform.position, myTransform.rotation);
            grenade thrown = spawned.GetComponent<grenade>();
            if (thrown != null)
            {
                thrown.owner = myTransform.root.gameObject;
                WeaponUpgradeData data = WeaponUpgradeDataHolder.Instance != null ? WeaponUpgradeDataHolder.Instance.GetWeaponUpgradeDataOf(grenadeWeaponName) : null;
                if (data != null)
                {
                    thrown.sourceWeaponId = data.weaponId;
                    thrown.UpdateDamage(data.defaultParameters.damage);
                }
            }

            Rigidbody body = spawned.GetComponent<Rigidbody>();
            if (body != null)
            {
                body.velocity = Constants.vector3Zero;
                body.AddForce(myTransform.forward * throwForce + Constants.vector3Up * upwardForce);
            }

            usageCount++;
            OnGrenadeThrown();
        }

        public void reload()
        {
        }

        public void ThrowGrenade()
        {
        }

        public void doNormal()
        {
        }

        public void doRetract()
        {
        }

        public void InitializePlayerAuthority()
        {
        }

        public void SetPlayerAuthorityStatus(bool isLocal)
        {
            HasAuthorityToUse = isLocal;
        }

        public void UpdateDamage(float damageReceived)
        {
        }

        public void UpdateClipSize(int clipSizeReceived)
        {
        }

        public void SetReferences(List<Component> references)
        {
        }

        public void UpdateAmmoCount(int currentAmmo, int totalAmmo)
        {
        }

        public void OnPlayerRespawned()
        {
            usageCount = 0;
        }

        private void OnGrenadeThrown()
        {
            if (grenadeThrown != null)
            {
                grenadeThrown();
            }
        }
    }
}
