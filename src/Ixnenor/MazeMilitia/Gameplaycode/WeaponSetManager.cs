/*
 * The local player's weapon set for the mission: the primary and secondary guns equipped in the
 * menu, plus the guns bought or picked up during the mission, which replace the set's gun of
 * their category. Only guns of the set and guns bought in the mission are unlocked. Death loses
 * the mission's purchases and goes back to the equipped set; so does the end of the match
 * (round limit). weaponChangeRequest asks the local player's WeaponManager for a weapon.
 */
using System;
using System.Collections.Generic;
using torrelio.ui.mazemilitia;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class WeaponSetManager
    {
        private static WeaponSetManager _instance;

        public Action<string> weaponChangeRequest;

        private WeaponSet _weaponSet;
        private string _currentWeaponName = string.Empty;
        private readonly List<string> _purchasedInMission = new List<string>();

        public static WeaponSetManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new WeaponSetManager();
                    _instance.Initialize();
                }
                return _instance;
            }
        }

        public string PrimaryGun
        {
            get
            {
                return _weaponSet.primaryGunName;
            }
        }

        /// <summary>
        /// Starts from the guns equipped in the menu, with no mission purchases.
        /// </summary>
        public void Initialize()
        {
            GameData gameData = torrelio.ui.mazemilitia.DataManager.Instance.Gamedata;
            _weaponSet.primaryGunName = gameData.equipedPrimaryGunName;
            _weaponSet.secondGunName = gameData.equipedSecondaryGunName;
            _purchasedInMission.Clear();
        }

        public bool IsGunUnlocked(string weaponName)
        {
            return _weaponSet.IsOfWeaponSet(weaponName) || _purchasedInMission.Contains(weaponName);
        }

        public void WeaponChanged(string weaponName)
        {
            _currentWeaponName = weaponName;
        }

        public void WeaponChangeRequest(string weaponName)
        {
            if (weaponChangeRequest != null)
            {
                weaponChangeRequest(weaponName);
            }
        }

        /// <summary>
        /// Swaps between the two guns of the set; from any other weapon it goes to the primary.
        /// </summary>
        public void SwitchWeaponFromWeaponSet()
        {
            WeaponChangeRequest(_weaponSet.GetAlternativeWeapon(_currentWeaponName));
        }

        public void WeaponPurchasedInGame(string weaponName)
        {
            if (!_purchasedInMission.Contains(weaponName))
            {
                _purchasedInMission.Add(weaponName);
            }
            _weaponSet.SetNewlyPurchasedWeapon(weaponName);
            WeaponChangeRequest(weaponName);
        }

        public void OnLocalPlayerDied()
        {
            Initialize();
        }

        public void OnGameRestart(bool roundLimitReached)
        {
            if (roundLimitReached)
            {
                Initialize();
            }
        }
    }
}
