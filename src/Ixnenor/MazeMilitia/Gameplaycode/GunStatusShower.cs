using UnityEngine;
using UnityEngine.UI;
using Ixnenor.MazeMilitia.Gameplaycode;
using torrelio.ui.mazemilitia;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    /// <summary>
    /// In-game weapon HUD: it forwards purchase, change and switch requests to WeaponSetManager and
    /// shows the current gun's sprite and ammo text. Ammo is refreshed through an ICommand that
    /// reads the local player's current weapon and writes back through MainMenuManager's gunStatus.
    /// Weapon switching can be turned off with SwitchWeaponAbilityChanged.
    /// </summary>
    public class GunStatusShower : MonoBehaviour
    {
        public Transform myTransform;
        public Image currentGunImage;
        public Text currentGunAmmoText;

        bool _isWeaponInGamePurchased;
        /// <summary>
        /// Its Execute writes to MainMenuManager.Instance.inGamePlayui.gunStatus, not directly to
        /// this instance.
        /// </summary>
        ICommand _ammoCountUpdaterCommand = new UpdateCurrentGunAmmoTextInUI2();
        bool _canSwitchWeapon = true;

        public void EnableCurrentGunText(bool enable)
        {
            currentGunAmmoText.gameObject.SetActive(enable);
        }

        public void InGameWeaponPurchased(string weaponName, WeaponCategory category)
        {
            _isWeaponInGamePurchased = true;
            WeaponSetManager.Instance.WeaponPurchasedInGame(weaponName);
        }

        public void ChangeGunOption(string weaponName, WeaponCategory category)
        {
            WeaponSetManager.Instance.WeaponChangeRequest(weaponName);
        }

        public void GunStatusClicked()
        {
            // Taps do nothing while switching is disabled by SwitchWeaponAbilityChanged(false).
            if (_canSwitchWeapon)
                WeaponSetManager.Instance.SwitchWeaponFromWeaponSet();
        }

        public void SetGunAmmoText(string currentGunAmmoCount, string backupGunAmmoCount)
        {
            // Only the current count is written to the label; the backup count does not appear.
            SetCurrentGunAmmoText(currentGunAmmoCount);
        }

        public void SetCurrentGunAmmoText(string currentGunAmmoCount)
        {

            currentGunAmmoText.text = currentGunAmmoCount;
        }

        /// <summary>
        /// Method to get ammo values from the currentWeapon of Local player.Use this method on updating ui.
        /// </summary>
        public void SetGunAmmoText()
        {
            _ammoCountUpdaterCommand.Execute();
        }

        public Sprite GetGunWhiteImage(string gunName)
        {
            DebugHelper.Log("Loading image for  : " + gunName);
            // Sprites come from the "MaskGun/" folder keyed by weapon name, so "Rifle" loads
            // "MaskGun/Rifle".
            return SpriteManager.Instance.LoadSpriteAtPath("MaskGun/" +gunName);
        }

        public void SwitchWeaponAbilityChanged(bool canChange)
        {
            _canSwitchWeapon = canChange;
        }

        public void SetGunImages(string weaponName, string removesprite)
        {
            // The sprite is set before the ammo text is refreshed from the local player's current
            // weapon.
            currentGunImage.sprite = GetGunWhiteImage(weaponName);
            SetGunAmmoText();
        }


        void Awake()
        {
            myTransform = transform;
        }

        void OnDisable()
        {
        }
    }
}
