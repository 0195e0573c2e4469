/*
 * ICommand implementations that format the local player's current-weapon ammo and push it to the
 * HUD through MainMenuManager's gunStatus. UpdateCurrentGunAmmoTextInUI2 is the guarded version
 * that GunStatusShower uses.
 */
using com.ixnenor.mazemilitia;
using torrelio.ui.mazemilitia;
using System.Text;
using Ixnenor.MazeMilitia.Gameplaycode;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class UpdateAmmoTextInUI : ICommand
    {
        public void Execute()
        {
            // Only the GameManager instance is checked here, and LocalPlayer and currentWeapon are
            // then read without checks.
            if (GameManager.Instance)
            {
                WeaponCommonProperties weapon = GameManager.Instance.LocalPlayer.weaponManager.currentWeapon;
                MainMenuManager.Instance.inGamePlayui.gunStatus.SetCurrentGunAmmoText(weapon.CurrentAmmo + "/" + weapon.TotalAmmo);
            }
        }
    }

    public class UpdateCurrentGunAmmoTextInUI : ICommand
    {
        public void Execute()
        {

        }
    }

    public class UpdateCurrentGunAmmoTextInUI2 : ICommand
    {
        /// <summary>
        /// One builder is reused and cleared on each Execute instead of building a new string by
        /// concatenation.
        /// </summary>
        StringBuilder _stringBuilder = new StringBuilder();

        public void Execute()
        {
            if (GameManager.Instance != null && GameManager.Instance.LocalPlayer != null)
            {
                WeaponCommonProperties weapon = GameManager.Instance.LocalPlayer.weaponManager.currentWeapon;
                // Unity's bool conversion makes this false for a missing or destroyed weapon, so
                // the label is then left as it was.
                if (weapon)
                {
                    _stringBuilder.Remove(0, _stringBuilder.Length);
                    if (weapon.weaponType != WeaponType.MELEE)
                    {
                        // CurrentAmmo 12 and TotalAmmo 60 give "12/60".
                        _stringBuilder.Append(weapon.CurrentAmmo);
                        _stringBuilder.Append("/");
                        _stringBuilder.Append(weapon.TotalAmmo);
                    }
                    else
                    {
                        // Melee weapons end up with an empty string, which clears the ammo label.
                        _stringBuilder.Append(string.Empty);
                    }

                    MainMenuManager.Instance.inGamePlayui.gunStatus.SetCurrentGunAmmoText(_stringBuilder.ToString());
                }
            }
        }
    }
}
