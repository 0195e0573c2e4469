/*
 * Value type holding one primary and one secondary weapon name, with lookups between the two slots
 * and a setter that files a purchase by its category.
 */
using torrelio.ui.mazemilitia;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public struct WeaponSet
    {
        #region PublicFields

        public string primaryGunName;
        public string secondGunName;

        #endregion PublicFields

        #region PublicMethods

        public bool IsOfWeaponSet(string weaponName)
        {
            return weaponName == primaryGunName || weaponName == secondGunName;
        }

        /// <summary>
        /// Any name other than primaryGunName, even one in neither slot, yields primaryGunName. For
        /// example, with "A" and "B", both "B" and "C" give "A".
        /// </summary>
        public string GetAlternativeWeapon(string currentWeaponName)
        {
            if (currentWeaponName == primaryGunName)
            {
                return secondGunName;
            }

            return primaryGunName;
        }

        /// <summary>
        /// Mutates this struct, so calling it on a copy changes only that copy. Any category other
        /// than Secondary goes to the primary slot.
        /// </summary>
        public void SetNewlyPurchasedWeapon(string weaponName)
        {
            if (WeaponUpgradeDataHolder.Instance.GetWeaponUpgradeDataOf(weaponName).weaponCategory == WeaponCategory.Secondary)
            {
                secondGunName = weaponName;
            }
            else
            {
                primaryGunName = weaponName;
            }
        }

        #endregion PublicMethods
    }
}
