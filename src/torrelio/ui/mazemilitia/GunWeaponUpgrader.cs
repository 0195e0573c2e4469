/*
 * Holds one gun's upgrade table and tracks its upgrade level and ammo, all keyed by the game
 * object's name in the saved game data. LoadData copies the gun's entry from
 * WeaponUpgradeDataHolder and stores the default ammo in the save data when no count exists yet.
 * It then calls OnEnable to reapply the saved level and ammo. Level -1 means no upgrade has been
 * bought and maps to defaultParameters; levels from 0 upward index weaponUpgardes. GotoNextUpgrade
 * advances the level and persists it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace torrelio.ui.mazemilitia
{
    public class GunWeaponUpgrader : MonoBehaviour, IEquatable<GunWeaponUpgrader>
    {
        private WeaponUpgradeData weaponUpgradeData;
        public int ammo;
        /// <summary>
        /// Stays -1 until a saved level or GotoNextUpgrade changes it.
        /// </summary>
        public int upgradeLevel = -1;

        [HideInInspector]
        public List<WeaponUpgradeParameters> weaponUpgardes = new List<WeaponUpgradeParameters>();
        [HideInInspector]
        public WeaponUpgradeParameters defaultParameters = new WeaponUpgradeParameters();
        [HideInInspector]
        public WeaponUnlockParameters weaponUnlockParameters = new WeaponUnlockParameters();
        [HideInInspector]
        public AmmoParameters ammoParameters = new AmmoParameters();
        
        // Use this for initialization
        void Awake()
        {
            LoadData();
        }

        private void OnEnable()
        {
            // Each field is overwritten only when the saved data holds an entry for this gun;
            // otherwise the current value stays.
            if (DataManager.Instance.Gamedata.upgradeLevel.Contains(gameObject.name))
                upgradeLevel = DataManager.Instance.Gamedata.upgradeLevel[gameObject.name];

            if (DataManager.Instance.Gamedata.ammoCount.Contains(gameObject.name))
                ammo = DataManager.Instance.Gamedata.ammoCount[gameObject.name];
        }

        public void LoadData()
        {
            // The holder returns null when no entry matches this name.
            weaponUpgradeData = WeaponUpgradeDataHolder.Instance.GetWeaponUpgradeDataOf(gameObject.name);
            weaponUpgardes = weaponUpgradeData.weaponUpgradeParameters;
            defaultParameters = weaponUpgradeData.defaultParameters;
            weaponUnlockParameters = weaponUpgradeData.weaponUnlockParameters;
            ammoParameters = weaponUpgradeData.ammoParameters;
            if (!DataManager.Instance.Gamedata.ammoCount.Contains(gameObject.name))
            {
                DataManager.Instance.Gamedata.ammoCount.Add(gameObject.name, ammoParameters.defaultAmmo);
                ammo = ammoParameters.defaultAmmo;
            }
            else
            {
                var ammoGun = DataManager.Instance.Gamedata.ammoCount[gameObject.name];
                ammo = ammoGun;
            }
            // Calls OnEnable directly so the saved level is applied even when LoadData runs
            // outside an enable.
            OnEnable();
        }

        public WeaponUpgradeParameters GotoNextUpgrade()
        {
            // With 3 upgrades at level 2, the increment to 3 fails the check. The level goes back
            // to 2 and the last entry is returned again. The game data is saved either way, but
            // the level map is only written on a real advance.
            upgradeLevel++;
            if (weaponUpgardes.Count > upgradeLevel)
            {
                if (DataManager.Instance.Gamedata.upgradeLevel.Contains(gameObject.name))
                    DataManager.Instance.Gamedata.upgradeLevel[gameObject.name] = upgradeLevel;
                else
                    DataManager.Instance.Gamedata.upgradeLevel.Add(gameObject.name, upgradeLevel);

                DataManager.Instance.SaveGameData(false);
                return weaponUpgardes[upgradeLevel];
            }
            upgradeLevel--;
            DataManager.Instance.SaveGameData(false);
            return weaponUpgardes[upgradeLevel];
        }

        public WeaponUpgradeParameters GetNextUpgradeParameters()
        {
            // Past the last entry, the current entry is returned instead of the next one.
            if (weaponUpgardes.Count > (upgradeLevel + 1))
                return weaponUpgardes[upgradeLevel + 1];

            return weaponUpgardes[upgradeLevel];
        }

        public WeaponUpgradeParameters GetUpgradeParametersofLevel(int upgradeLevel)
        {
            // The parameter hides the field. Negative levels clamp to the first entry and levels
            // past the end to the last one, so level 7 with 3 entries returns index 2.
            if(upgradeLevel < 0 && weaponUpgardes.Count > 0)
                return weaponUpgardes[0];

            if (weaponUpgardes.Count > upgradeLevel)
                return weaponUpgardes[upgradeLevel];

            return weaponUpgardes[weaponUpgardes.Count - 1];
        }

        public WeaponUpgradeParameters GetCurrentLevelUpgradeParameters()
        {
            // A level that is -1 or beyond the table falls back to defaultParameters rather than
            // clamping.
            if (upgradeLevel == -1)
                return defaultParameters;

            if (weaponUpgardes.Count > upgradeLevel)
                return weaponUpgardes[upgradeLevel];

            return defaultParameters;
        }

        public WeaponUpgradeParameters GetlastLevelUpgradeParameters()
        {
            if (weaponUpgardes.Count > 0)
                return weaponUpgardes[weaponUpgardes.Count - 1];

            return defaultParameters;
        }

        /// <summary>
        /// Guns are equal when their game objects share a name. List lookups such as Contains and
        /// IndexOf use this through IEquatable.
        /// </summary>
        public bool Equals(GunWeaponUpgrader other)
        {
            return gameObject.name == other.gameObject.name;
        }
    }
}
