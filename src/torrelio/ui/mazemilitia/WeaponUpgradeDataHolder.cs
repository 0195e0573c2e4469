/*
 * Stores every weapon's upgrade table as a ScriptableObject loaded from the Resources asset
 * "WeaponDataHolder", or a fresh empty instance when that asset is missing. Lookups build a probe
 * WeaponUpgradeData holding only a name or an id. List.IndexOf then matches it through Equals,
 * which accepts an equal non-empty name or an equal weaponId. The level queries collect unique
 * weapon names by their unlock level. The small serializable classes hold the per-level, unlock
 * and ammo numbers each entry carries.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityToolbag;

namespace torrelio.ui.mazemilitia
{
    [System.Serializable]
    public class WeaponUpgradeDataHolder : ScriptableObject
    {
        public List<WeaponUpgradeData> weaponUpgradeDataList = new List<WeaponUpgradeData>();

        private static WeaponUpgradeDataHolder instance;
        public static WeaponUpgradeDataHolder Instance
        {
            get
            {
                // Loaded once and cached, so every later call returns the same instance.
                if (instance == null)
                {
                    instance = Resources.Load("WeaponDataHolder") as WeaponUpgradeDataHolder;
                    if (instance == null)
                    {
                        // The fallback has an empty list, so every lookup returns null or
                        // WeaponCategory.None.
                        instance = ScriptableObject.CreateInstance<WeaponUpgradeDataHolder>();
                    }
                }
                return instance;
            }
        }

        public WeaponUpgradeData GetWeaponUpgradeDataOf(string weapoName)
        {
            WeaponUpgradeData newContainer = new WeaponUpgradeData();
            newContainer.name = weapoName;
            // The name probe keeps weaponId 0xFF, so any entry whose weaponId is also 0xFF matches
            // as well. IndexOf returns the first match in list order.
            var index = weaponUpgradeDataList.IndexOf(newContainer);
            if (index != -1)
                return weaponUpgradeDataList[weaponUpgradeDataList.IndexOf(newContainer)];
            return null;
        }

        public WeaponUpgradeData GetWeaponUpgradeDataOf(byte weaponId)
        {
            WeaponUpgradeData newContainer = new WeaponUpgradeData();
            // The probe's name stays null, so only an equal weaponId can match.
            newContainer.weaponId = weaponId;
            var index = weaponUpgradeDataList.IndexOf(newContainer);
            if (index != -1)
                return weaponUpgradeDataList[weaponUpgradeDataList.IndexOf(newContainer)];
            return null;
        }

        public List<string> GetWeaponsAtLevel(int level)
        {
            List<string> weaponList = new List<string>();

            for (int i = 0; i < weaponUpgradeDataList.Count; i++)
            {
                // Exact level only; a name repeated in the list is added once.
                if (weaponUpgradeDataList[i].weaponUnlockParameters.fixedLevel == level && !weaponList.Contains(weaponUpgradeDataList[i].name))
                    weaponList.Add(weaponUpgradeDataList[i].name);
            }
            return weaponList;
        }

        public List<string> GetWeaponsDownAtLevel(int level)
        {
            List<string> weaponList = new List<string>();

            for (int i = 0; i < weaponUpgradeDataList.Count; i++)
            {
                // Entries unlocked at levels 1, 3 and 5 give the first two names for level 3.
                if (weaponUpgradeDataList[i].weaponUnlockParameters.fixedLevel <= level && !weaponList.Contains(weaponUpgradeDataList[i].name))
                    weaponList.Add(weaponUpgradeDataList[i].name);
            }
            return weaponList;
        }

        public WeaponCategory GetCategoryOfWeapon(string weaponName)
        {
            WeaponUpgradeData newContainer = new WeaponUpgradeData();
            newContainer.name = weaponName;
            // Uses the same name probe as GetWeaponUpgradeDataOf, so the 0xFF id match applies
            // here too.
            var index = weaponUpgradeDataList.IndexOf(newContainer);
            if (index != -1)
                return weaponUpgradeDataList[index].weaponCategory;

            return WeaponCategory.None;
        }

        public WeaponCategory GetCategoryOfWeapon(byte weaponId)
        {
            WeaponUpgradeData newContainer = new WeaponUpgradeData();
            newContainer.weaponId = weaponId;
            var index = weaponUpgradeDataList.IndexOf(newContainer);
            if (index != -1)
                return weaponUpgradeDataList[index].weaponCategory;

            return WeaponCategory.None;
        }
    }

    [System.Serializable]
    public class WeaponUpgradeData : System.IEquatable<WeaponUpgradeData>
    {
        public string name;
        public WeaponCategory weaponCategory;
        public WeaponUpgradeParameters defaultParameters = new WeaponUpgradeParameters();
        [Reorderable]
        public List<WeaponUpgradeParameters> weaponUpgradeParameters = new List<WeaponUpgradeParameters>();
        public WeaponUnlockParameters weaponUnlockParameters = new WeaponUnlockParameters();
        public AmmoParameters ammoParameters = new AmmoParameters();
        public byte weaponId = 0xFF;
        public short deathImpactForce = 40;

        public bool Equals(WeaponUpgradeData other)
        {
            // Because && binds tighter than ||, a non-empty equal name or an equal weaponId alone
            // is enough for a match.
            return other != null && (!string.IsNullOrEmpty(other.name) && (other.name == name) || (other.weaponId == weaponId));
        }
  
    }

    [System.Serializable]
    public class WeaponUpgradeParameters
    {
        public int price;
        public float damage;
        public float range;
        public float fireRate;
        public int clipsize;
        public int minutes;
    }

    [System.Serializable]
    public class WeaponUnlockParameters
    {
        public int price;
        public int rentPrice;
        public int fixedLevel;
    }

    [System.Serializable]
    public class AmmoParameters
    {
        public int defaultAmmo;
        public int ammoPrice;
        /// <summary>
        /// Starts at 1 unless set on the asset.
        /// </summary>
        public int ammoToPurchase = 1;
    }

}
