/*
 * The player's weapon inventory and switcher, on the player root beside WeaponManager. Weapons
 * holds the first-person weapon objects (emptied for remote players) and thirdPersonWeapons the
 * third-person ones, whose order is WeaponManager's weapon index. A requested index is switched
 * to by putting the old weapon away (doRetract) and activating the new one in both views, then
 * WeaponManager.ChangeWeapon, which the camera mode is fitted to (ResolveNextWeaponConflicts) and
 * the ammo text shows; the local player also tells the others. The weapon scripts report
 * their shots, reloads, grenade throws, state triggers and ammo here; the local player's copy
 * forwards them to WeaponManager (network and HUD) and keeps the current weapon's ammo counts
 * and the ammo text up to date. CanSwitch is cleared by weapons while they reload; death ends a reload,
 * so a dead player may buy a gun on the respawn screen and change the camera.
 */
using System;
using System.Collections.Generic;
using torrelio.ui.mazemilitia;
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class weaponselector : MonobehaviorBase
    {
        public Transform[] thirdPersonWeapons = new Transform[0];
        public int grenade;
        public float lastGrenade = -10f;
        public string switchSound = "switchweapon";
        public Action<bool> switchWeaponAbilityChanged;

        [SerializeField]
        private Transform[] _weapons = new Transform[0];
        [SerializeField]
        private GameObject _aim;
        [SerializeField]
        private WeaponManager _weaponManager;
        [SerializeField]
        private PlayerManager _playerManager;

        private int _currentIndex = -1;
        private int _currentAmmo;
        private bool _canSwitch = true;
        private bool _isDead;
        private readonly HashSet<Transform> _startedWeapons = new HashSet<Transform>();

        public Transform[] Weapons
        {
            get
            {
                return _weapons;
            }
            set
            {
                _weapons = value ?? new Transform[0];
            }
        }

        public int CurrentAmmo
        {
            get
            {
                return _currentAmmo;
            }
            set
            {
                _currentAmmo = value;
                if (HasCurrentWeapon())
                {
                    _weaponManager.UpdateCurrentAmmoCount(value, _weaponManager.currentWeaponName);
                }
                SetAmmoTextInGamePlayUi();
            }
        }

        public bool CanSwitch
        {
            get
            {
                return _canSwitch;
            }
            set
            {
                if (_canSwitch == value)
                {
                    return;
                }
                _canSwitch = value;
                OnSwitchWeaponAbilityChanged(value);
            }
        }

        void Awake()
        {
            if (_weaponManager == null)
            {
                _weaponManager = GetComponent<WeaponManager>();
            }
            if (_playerManager == null)
            {
                _playerManager = GetComponent<PlayerManager>();
            }
        }

        #region Switching

        /// <summary>
        /// The local player asks for the weapon at index (WeaponManager's order); the others are
        /// told of the change.
        /// </summary>
        public void WeaponRequested(int index)
        {
            if (!IsValidIndex(index))
            {
                return;
            }

            if (index == _currentIndex && _weaponManager.currentWeapon != null)
            {
                _weaponManager.TryingToChangeSameWeapon();
                return;
            }

            // Weapons forbid switching while they reload; a request while dead comes from the
            // respawn or restart itself and is served.
            if (!_canSwitch && !_isDead && _currentIndex >= 0)
            {
                return;
            }

            WeaponCommonProperties weapon = thirdPersonWeapons[index].GetComponent<WeaponCommonProperties>();
            SwitchTo(index);
            if (_weaponManager.IsLocalPlayer())
            {
                _weaponManager.SendWeaponChangedEvent(weapon.weaponId, (byte)weapon.UpgradeLevel);
            }
            else if (_playerManager != null && _playerManager.IsAI)
            {
                // an AI copy armed here shows itself, as a remote copy does on its owner's change
                _playerManager.ShowPlayer();
            }
        }

        /// <summary>
        /// Another player's copy switches to the weapon its owner has changed to.
        /// </summary>
        public void SwitchWeaponReceived(int index)
        {
            if (!IsValidIndex(index) || index == _currentIndex)
            {
                return;
            }
            SwitchTo(index);
        }

        /// <summary>
        /// The cycle button: the next weapon after the current one that is unlocked in this mission.
        /// </summary>
        public void OnCycleWeaponPressed()
        {
            if (!_canSwitch || _isDead || thirdPersonWeapons.Length == 0)
            {
                return;
            }

            for (int step = 1; step <= thirdPersonWeapons.Length; step++)
            {
                int index = (Mathf.Max(_currentIndex, 0) + step) % thirdPersonWeapons.Length;
                WeaponCommonProperties weapon = thirdPersonWeapons[index].GetComponent<WeaponCommonProperties>();
                if (index != _currentIndex && WeaponSetManager.Instance.IsGunUnlocked(weapon.weaponName))
                {
                    _weaponManager.OnWeaponRequested(weapon.weaponName);
                    return;
                }
            }
        }

        private void SwitchTo(int index)
        {
            string weaponName = thirdPersonWeapons[index].GetComponent<WeaponCommonProperties>().weaponName;

            if (_currentIndex >= 0)
            {
                Transform oldWeapon = thirdPersonWeapons[_currentIndex];
                PutAway(oldWeapon);
                PutAway(GetFirstPersonWeapon(oldWeapon.GetComponent<WeaponCommonProperties>().weaponName));
            }

            _currentIndex = index;
            _weaponManager.SetCurrentWeaponName(weaponName);

            for (int i = 0; i < thirdPersonWeapons.Length; i++)
            {
                if (i != index && thirdPersonWeapons[i].gameObject.activeSelf)
                {
                    thirdPersonWeapons[i].gameObject.SetActive(false);
                }
            }
            for (int i = 0; i < _weapons.Length; i++)
            {
                if (_weapons[i] != null && _weapons[i].GetComponent<WeaponCommonProperties>().weaponName != weaponName)
                {
                    _weapons[i].gameObject.SetActive(false);
                }
            }

            TakeOut(thirdPersonWeapons[index]);
            TakeOut(GetFirstPersonWeapon(weaponName));

            _weaponManager.ChangeWeapon(weaponName);
            _weaponManager.ResolveNextWeaponConflicts(weaponName);
            SetAmmoTextInGamePlayUi();
        }

        private void PutAway(Transform weapon)
        {
            if (weapon != null && weapon.gameObject.activeSelf)
            {
                weapon.GetComponent<WeaponCommonProperties>().CallDoRetract();
                weapon.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Activates a weapon; one brought back after its first use is made ready again, since its
        /// Start has already run.
        /// </summary>
        private void TakeOut(Transform weapon)
        {
            if (weapon == null)
            {
                return;
            }
            weapon.gameObject.SetActive(true);
            if (_startedWeapons.Contains(weapon))
            {
                weapon.GetComponent<WeaponCommonProperties>().CallDoNormal();
            }
            else
            {
                _startedWeapons.Add(weapon);
            }
        }

        private Transform GetFirstPersonWeapon(string weaponName)
        {
            for (int i = 0; i < _weapons.Length; i++)
            {
                if (_weapons[i] != null && _weapons[i].GetComponent<WeaponCommonProperties>().weaponName == weaponName)
                {
                    return _weapons[i];
                }
            }
            return null;
        }

        private bool IsValidIndex(int index)
        {
            return index >= 0 && index < thirdPersonWeapons.Length && thirdPersonWeapons[index] != null;
        }

        private void OnSwitchWeaponAbilityChanged(bool canSwitch)
        {
            if (switchWeaponAbilityChanged != null)
            {
                switchWeaponAbilityChanged(canSwitch);
            }
        }

        public void playSwithSound()
        {
            if (AudioManager.Instance != null)
            {
                AudioManager.Instance.PlaySFX(switchSound, myTransform);
            }
        }

        #endregion

        #region Weapon events

        public void FireWeapon()
        {
            if (IsLocalPlayer())
            {
                _weaponManager.FireWeapon();
            }
        }

        /// <summary>
        /// A launched projectile: the local player's shot pose goes to the others through the
        /// launcher shooter, which replays it on their copies.
        /// </summary>
        public void FireWeapon(Vector3 position, Quaternion rotation)
        {
            if (!IsLocalPlayer())
            {
                return;
            }
            _weaponManager.FireWeapon();
            BasicLauncherShooter shooter = GetComponent<BasicLauncherShooter>();
            if (shooter != null)
            {
                shooter.SendBulletDirectionAndPosition(position, rotation);
            }
        }

        public void ReloadWeapon()
        {
            if (IsLocalPlayer())
            {
                _weaponManager.ReloadWeapon();
            }
        }

        public void ThrowGrenade()
        {
            if (grenade > 0)
            {
                grenade--;
            }
            if (IsLocalPlayer())
            {
                _weaponManager.ThrowGrenade();
            }
        }

        /// <summary>
        /// A weapon state (stance, shield, bomb placing) that the other copies replay.
        /// </summary>
        public void StateChangeTrigger(string trigger)
        {
            if (IsLocalPlayer() && _playerManager != null && _playerManager.animationController != null)
            {
                _playerManager.animationController.ChangeAnimationClientMethod(trigger);
            }
        }

        #endregion

        #region Ammo

        public void SetGrenadeCount(int count)
        {
            grenade = count;
        }

        public void GrendePurchased(int count)
        {
            grenade += count;
        }

        /// <summary>
        /// A weapon taken out reports its reserve; melee weapons pass -1 (no ammo).
        /// </summary>
        public void InitCurrentWeaponAmmo(int totalAmmo)
        {
            if (totalAmmo >= 0 && HasCurrentWeapon())
            {
                _weaponManager.UpdateTotalAmmoCount(totalAmmo, _weaponManager.currentWeaponName);
            }
            SetAmmoTextInGamePlayUi();
        }

        public void SetCurrentWeaponAmmo(int totalAmmo)
        {
            if (HasCurrentWeapon())
            {
                _weaponManager.UpdateTotalAmmoCount(totalAmmo, _weaponManager.currentWeaponName);
            }
            SetAmmoTextInGamePlayUi();
        }

        public void UpdateCurrentWeaponAmmo(int totalAmmo)
        {
            SetCurrentWeaponAmmo(totalAmmo);
        }

        public void SetAmmoTextInGamePlayUi()
        {
            if (IsLocalPlayer() && MainMenuManager.Instance != null && MainMenuManager.Instance.inGamePlayui != null)
            {
                MainMenuManager.Instance.inGamePlayui.gunStatus.SetGunAmmoText();
            }
        }

        public void ShowAim(bool show)
        {
            if (_aim != null && IsLocalPlayer())
            {
                _aim.SetActive(show);
            }
        }

        #endregion

        #region Player events

        public void OnPlayerDied()
        {
            _isDead = true;
            ShowAim(false);
            CanSwitch = true;
        }

        public void OnPlayerRespawn()
        {
            _isDead = false;
            CanSwitch = true;
        }

        #endregion

        private bool HasCurrentWeapon()
        {
            return _weaponManager != null && !string.IsNullOrEmpty(_weaponManager.currentWeaponName);
        }

        private bool IsLocalPlayer()
        {
            return _weaponManager != null && _weaponManager.Mediator != null && _weaponManager.IsLocalPlayer();
        }
    }
}
