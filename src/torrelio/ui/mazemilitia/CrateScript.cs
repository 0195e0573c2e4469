/*
 * Drives the crate screen, where claim numbers 0, 1 and 2 stand for the rent, free and ad crates.
 * Claiming rolls a reward, applies it to DataManager's game data, configures and shows CratePopup,
 * and saves. CrateButtons and ClaimButtons are read by the same index, so ClaimButtons needs at
 * least as many entries as CrateButtons.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Ixnenor.MazeMilitia.Gameplaycode;

namespace torrelio.ui.mazemilitia
{
    public class CrateScript : MonoBehaviour
    {
        
        [Header("Arrays")]
        public UnityEngine.UI.Button[] CrateButtons;
        public UnityEngine.UI.Button[] ClaimButtons;
        [Header("References")]
        public CratePopup cratePopUp;

        /// <summary>
        /// Preselects the second crate button when a free crate is available, otherwise the third.
        /// </summary>
        void OnEnable()
        {
            CheckRentAllGunUnlock();
            if (DataManager.Instance.Gamedata.playerProfile.haveFreeCrate)
            {
                CrateButtonSelect(CrateButtons[1]);
            }
            else
            {
                CrateButtonSelect(CrateButtons[2]);
            }
        }

        /// <summary>
        /// Counts the rent guns already unlocked; when all are, for example three of three, the
        /// rent claim button is hidden.
        /// </summary>
        public void CheckRentAllGunUnlock()
        {
            int i = 0;
            for (int z = 0; z < DataManager.Instance.rentGunName.Count; z++)
            {
                if (DataManager.Instance.Gamedata.Unlockgun.Contains(DataManager.Instance.rentGunName[z]))
                {
                    i++;
                }
            }
            if (DataManager.Instance.rentGunName.Count == i)
            {
                ClaimButtons[0].gameObject.SetActive(false);
            }
            else
            {
                ClaimButtons[0].gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// The chosen crate shows its claim button, turns child 1 off and child 2 on, and grows to
        /// 1.2; every other crate reverts.
        /// </summary>
        public void CrateButtonSelect(UnityEngine.UI.Button crateButton)
        {
            for (int i = 0; i < CrateButtons.Length; i++)
            {
                if (CrateButtons[i] == crateButton)
                {
                    ClaimButtons[i].gameObject.SetActive(true);
                    CrateButtons[i].gameObject.transform.GetChild(1).gameObject.SetActive(false);
                    CrateButtons[i].gameObject.transform.GetChild(2).gameObject.SetActive(true);
                    LeanTween.scale(CrateButtons[i].gameObject, Constants.vector3One * 1.2f, 0.1f);
                    // Selecting the first crate re-runs the check, so its claim button is hidden
                    // again when every rent gun is unlocked, overriding the activation above.
                    if (i == 0)
                    {
                        CheckRentAllGunUnlock();
                    }
                }
                else
                {
                    ClaimButtons[i].gameObject.SetActive(false);
                    CrateButtons[i].gameObject.transform.GetChild(1).gameObject.SetActive(true);
                    CrateButtons[i].gameObject.transform.GetChild(2).gameObject.SetActive(false);
                    LeanTween.scale(CrateButtons[i].gameObject,Constants.vector3One, 0.1f);
                }
            }
        }

        public void OnPressedClaimButton(int ButtonNo)
        {
            if (ButtonNo == 1)
            {
                cratePopUp.openCrateColor = "Green";
                Analytics.LogEvent("FreeCrate");
                // Random.Range with ints excludes the maximum, so the free crate rolls 1 to 7 and
                // can yield a special gun, while the ad crate's roll of 1 to 6 cannot.
                FreeCrateGift(UnityEngine.Random.Range(1, 8));
            }
            else if (ButtonNo == 0)
            {
                Analytics.LogEvent("RentCrate");
                // The price is deducted before the gun is granted; without enough cash a popup is
                // shown instead and the cash stays as it was.
                if (DataManager.Instance.Gamedata.Cash >= DataManager.Instance.rentCratePrice)
                {
                    cratePopUp.openCrateColor = "Yellow";
                    DataManager.Instance.Gamedata.Cash -= DataManager.Instance.rentCratePrice;
                    cratePopUp.PopupButtonsManager(false, true);
                    // The random index also uses an exclusive maximum, so any entry of rentGunName
                    // can be chosen.
                    RentCrateGift(DataManager.Instance.rentGunName[UnityEngine.Random.Range(0, (DataManager.Instance.rentGunName.Count))]);
                }
                else
                {
					MainMenuManager.Instance.popupPanel1.SetAtlasPopupValue("Sorry, You Don't Have Enough Cash.", "Popup/MinCash", true,true,false, false, "OK");
					MainMenuManager.Instance.popupPanel1.OpenPopup(false, true);
                }
                CheckRentAllGunUnlock();
            }
            else if (ButtonNo == 2)
            {
                Analytics.LogEvent("AdCrate");
                // The reward is granted inside the callback passed to the ad manager.
                HeyzapAdManager.Instance.ViewRewardBasedVideo(new Action(() =>
                {
                    cratePopUp.openCrateColor = "Blue";
                    FreeCrateGift(UnityEngine.Random.Range(1, 7));
                }),null);
            }

        }
		public void FreeCrateGift(int freeCrate)
        {
			// Defaults to showing only the first popup button, and case 7 switches to the second.
			// Rerolls call this method again, which resets the buttons.
			cratePopUp.PopupButtonsManager(true);

            switch (freeCrate)
           {
                case 1:
					cratePopUp.SetTextMessage("5 Med-kits", "Popup/MedKit");
                    DataManager.Instance.Gamedata.MedKit += 5;
                    break;
                case 2:
					cratePopUp.SetTextMessage("100 Cash", "Popup/MaxCash");
                    DataManager.Instance.Gamedata.Cash += 100;
                    break;
                case 3:
					cratePopUp.SetTextMessage("5 Gold", "Popup/Gold");
                    DataManager.Instance.Gamedata.Gold += 5;
                    break;
                case 4:
					cratePopUp.SetTextMessage("5 Remoter", "Popup/Remoter");
                    MainMenuManager.Instance.weaponUpgrader[1].ammo += 5;
                    // The upgrader's ammo total is mirrored into the saved ammoCount table under
                    // "RemoteC4", added when missing.
                    if (DataManager.Instance.Gamedata.ammoCount.Contains("RemoteC4"))
                    {
                        DataManager.Instance.Gamedata.ammoCount["RemoteC4"] = MainMenuManager.Instance.weaponUpgrader[1].ammo;
                    }
                    else
                    {
                        DataManager.Instance.Gamedata.ammoCount.Add("RemoteC4",MainMenuManager.Instance.weaponUpgrader[1].ammo);
                    }
                    break;
                case 5:
                   
                // An already unlocked character rerolls among 1 to 6; rolling 5 again recurses
                // once more, and each nested call saves as well.
                if (DataManager.Instance.Gamedata.Unlockplayer.Contains("MilitiaCommando"))
                {
					FreeCrateGift(UnityEngine.Random.Range(1, 7));
                }
                else
                {
					cratePopUp.SetTextMessage("MilitiaCommando on Rent for 1 day", "Popup/Player5");
                    // Stores an expiry 24 * 60 = 1440 minutes from now, in UTC, under the key
                    // "unlocktimeMilitiaCommando".
                    DataManager.Instance.SaveData(DateTime.UtcNow.AddMinutes(24 * 60), "unlocktimeMilitiaCommando");
                    DataManager.Instance.Gamedata.Unlockplayer.Add("MilitiaCommando", true);
                }
                break;
                case 6:
					cratePopUp.SetTextMessage ("5 Grenade", "Popup/Grenade");
                    MainMenuManager.Instance.weaponUpgrader[0].ammo += 5;
                    if (DataManager.Instance.Gamedata.ammoCount.Contains("FragGrenade"))
                    {
                        DataManager.Instance.Gamedata.ammoCount["FragGrenade"] = MainMenuManager.Instance.weaponUpgrader[0].ammo;
                    }
                    else
                    {
                        DataManager.Instance.Gamedata.ammoCount.Add("FragGrenade", MainMenuManager.Instance.weaponUpgrader[0].ammo);
                    }
                    break;
                case 7:
                    cratePopUp.PopupButtonsManager(false, true);
                    string gunName = DataManager.Instance.specialGunName[UnityEngine.Random.Range(0, (DataManager.Instance.specialGunName.Count))];
                        // A special gun that is already rented triggers a reroll among rewards 1
                        // to 6, none of which is a gun.
                        if (DataManager.Instance.Gamedata.RentgunsList.Contains(gunName))
                        {
                        FreeCrateGift(UnityEngine.Random.Range(1, 7));
                        }
                        else
                        {
                        CrateGiftGuns(gunName);
                    }
                    break;

            }
            // Saves once per call, including nested reroll calls.
            DataManager.Instance.SaveGameData(false);
        }
        public void CrateGiftGuns(string gunName)
        {
            // Grants the gun for 24 * 60 = 1440 minutes, the same span as the character rental.
            MainMenuManager.Instance.GiftGuns(gunName, 24 * 60, true);
        }
        public void RentCrateGift(string gunName)
        {
            MainMenuManager.Instance.GiftGuns(gunName, DataManager.Instance.rentCrateTimeInMinute, true);
            // Re-checks so the rent claim button reflects the unlock list after the grant.
            CheckRentAllGunUnlock();
        }
    }
}
