/*
 * Reports whether a weapon is unlocked for the local player in the current mission. It returns
 * false when there is no GameManager or no local player.
 */
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class InGameWeaponUnlockStatus : IInGameWeaponStatus
    {
    

        public bool GetInGameUnlockStatusOfWeapon(string weaponName)
        {
            bool isLocked = false;

            if (GameManager.Instance && GameManager.Instance.LocalPlayer && GameManager.Instance.LocalPlayer.weaponManager.IsGunUnlockedInMission(weaponName))
            {
                isLocked = true;
            }
            return isLocked;
        }
    }
}
