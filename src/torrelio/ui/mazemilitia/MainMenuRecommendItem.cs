/*
 * Finds a gun to recommend on the main menu, shows its image and opens the gun-select screen on
 * that gun when it is clicked. OnEnable starts the search one level above the player's level.
 * SetRecommendedItem walks upward through levels until it finds a primary or secondary gun the
 * player lacks, or hides the widget. It leaves the gun in currentLevelGun[0] and its category in
 * weaponCategory. The three entry points (recommendation click, news-feed click, trial) set these
 * fields or tempGunname with isFromCrate, and RecommendItems reads them to configure the
 * gun-select panel.
 */
using System.Linq;
using UnityEngine;
using com.ixnenor.mazemilitia;
using torrelio.ui.mazemilitia;
using UnityEngine.SceneManagement;
using com.ixnenor.mazemilitia.ui;
using Ixnenor.MazeMilitia.Gameplaycode;
using UnityEngine.UI;
using System.Collections.Generic;
using torrelio_common;

namespace torrelio.ui.mazemilitia
{
    public class MainMenuRecommendItem : MonoBehaviour
    {
        /// <summary>
        /// Set by the first instance to wake; later instances do not replace it.
        /// </summary>
        public static MainMenuRecommendItem Instance;
        public Image recoomendedItemImage;
        /// <summary>
        /// Category of the last gun looked up; RecommendItems switches on it.
        /// </summary>
        private WeaponCategory weaponCategory;
        /// <summary>
        /// When true, RecommendItems takes the gun from tempGunname instead of currentLevelGun[0].
        /// </summary>
        private bool isFromCrate;
        /// <summary>
        /// Candidate guns for the level last searched; only element 0 is ever used downstream.
        /// </summary>
        List<string> currentLevelGun = new List<string>();
        private string tempGunname;

        /// <summary>
        /// Peak scale factor of the attention pulse on the image.
        /// </summary>
        public float imageSize = 1.2f;
        /// <summary>
        /// Duration passed to each LeanTween scale step.
        /// </summary>
        public float sizeSpeed = 0.5f;
      
      
      


        void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
        }

        void OnEnable()
        {
            SetRecommendedItem(DataManager.Instance.Gamedata.Level + 1, gameObject, true);
            // Passes the image pulse to InvokeAction with 2f, after the image has been chosen and
            // loaded.
            this.InvokeAction(() => ImageSize(), 2f);
        }

        void OnDisable()
        {
            MainMenuManager.Instance.UnloadResourceImage(recoomendedItemImage);
            // Returns the image to normal scale in case the pulse was interrupted.
            ResateAllImage();
        }


        void ResateAllImage()
        {
            LeanTween.scale(recoomendedItemImage.gameObject, Vector3.one, sizeSpeed).setEase(LeanTweenType.easeOutCubic);
        }

        void ImageSize()
        {
            // Scales up to imageSize, then back to 1 in the completion callback. Each half takes
            // sizeSpeed, so one pulse lasts twice sizeSpeed.
            LeanTween.scale(recoomendedItemImage.gameObject, Vector3.one * imageSize, sizeSpeed).setEase(LeanTweenType.easeOutCubic).setOnComplete(() =>
            {
                LeanTween.scale(recoomendedItemImage.gameObject, Vector3.one, sizeSpeed).setEase(LeanTweenType.easeInCubic);
            });
        }

        /// <summary>
        /// Returns the chosen gun name for this level, or an empty string. When the search moves to
        /// a higher level, the nested call loads the image, and this call still returns an empty
        /// string.
        /// </summary>
        public string SetRecommendedItem(int gunLevel,GameObject disableObject = null, bool repeat = false)
        {
            string Name = string.Empty;

            currentLevelGun = WeaponUpgradeDataHolder.Instance.GetWeaponsAtLevel(gunLevel);

            //filter unlock gun
            if (currentLevelGun.Count > 0)
            {
                // Except also drops duplicate names, so after these filters each name appears
                // once.
                currentLevelGun = currentLevelGun.Except(DataManager.Instance.Gamedata.Unlockgun.customList).ToList();
                currentLevelGun = currentLevelGun.Except(DataManager.Instance.specialGunName).ToList();
                // Drops the currently equipped primary and secondary guns. The i-- keeps the index
                // on the element that shifted into the removed slot.
                for (int i = 0; i < currentLevelGun.Count; i++)
                {
                    if (DataManager.Instance.Gamedata.equipedPrimaryGunName == currentLevelGun[i] || DataManager.Instance.Gamedata.equipedSecondaryGunName == currentLevelGun[i])
                    {
                        currentLevelGun.Remove(currentLevelGun[i]);
                        i--;
                    }
                }

            }

            if (currentLevelGun.Count > 0)
            {
                WeaponUpgradeData data = WeaponUpgradeDataHolder.Instance.GetWeaponUpgradeDataOf(currentLevelGun[0]);
                weaponCategory = data.weaponCategory;

                // Only the first remaining gun is checked. If it is melee or explosive, the level
                // is skipped, and without repeat nothing is shown and the method returns empty.
                if (weaponCategory == WeaponCategory.Melee || weaponCategory == WeaponCategory.Explosive)
                {
                    if (repeat)
                    {
                        gunLevel++;
                        // Example: with maxLevelNoForBuyAllGun at 5, a melee gun first at level 5
                        // moves to level 6. Since 6 > 5, the widget is hidden.
                        if (gunLevel > DataManager.Instance.maxLevelNoForBuyAllGun && (disableObject != null))
                        {
                            disableObject.SetActive(false);
                            return string.Empty;
                        }

                        // Nested calls pass this GameObject as disableObject, whatever the caller
                        // supplied.
                        SetRecommendedItem(gunLevel, gameObject, repeat);
                    }
                }
                else
                {
                    MainMenuManager.Instance.LoadSprite(recoomendedItemImage, "GunImage/" + currentLevelGun[0]);
                    Name = currentLevelGun[0];
                }

            }
            else
            {
                // An empty level below the cap moves the search up one level. Example: with a cap
                // of 5, level 4 moves to 5, and an empty level 5 falls to the else branch and
                // hides the widget.
                if (gunLevel < DataManager.Instance.maxLevelNoForBuyAllGun)
                {
                    if (repeat)
                    {
                        gunLevel++;
                        if (gunLevel > DataManager.Instance.maxLevelNoForBuyAllGun && (disableObject != null))
                        {
                            disableObject.SetActive(false);
                            return string.Empty;
                        }

                        SetRecommendedItem(gunLevel, gameObject, repeat);
                    }
                }
                else
                {
                    repeat = false;

                    // At or past the cap with nothing left, the widget is hidden when an object to
                    // hide was given.
                    if (disableObject != null)
                    {
                        disableObject.SetActive(false);
                        return string.Empty;
                    }
                }
            }

            return Name;
        }

      
        public void RentSceneToGunSelect()
        {
            // Takes the gun from the trial offer and routes RecommendItems through the tempGunname
            // path.
            tempGunname = TakeTrial.Instance.weaponName;
            WeaponUpgradeData data = WeaponUpgradeDataHolder.Instance.GetWeaponUpgradeDataOf(tempGunname);
            weaponCategory = data.weaponCategory;
            // Clears the gun-select panel's stored gun name before it is reopened.
            MainMenuManager.Instance.gunSelectPanel._gunName = null;
            isFromCrate = true;
            RecommendItems();
        }
        
        public void onNewsFeedItemClicked(string gunNames)
        {
            if (SceneManager.GetActiveScene().name != "Mainmenu")
                Utility.LoadScene("Mainmenu", false);
            
            MainMenuManager.Instance.newsFeedUiPanel.OnDisableUI();
            WeaponUpgradeData data = WeaponUpgradeDataHolder.Instance.GetWeaponUpgradeDataOf(gunNames);
            weaponCategory = data.weaponCategory;
            // Puts the clicked gun in slot 0, where RecommendItems reads it, keeping any other
            // entries.
            if (currentLevelGun.Count == 0)
            {
                currentLevelGun.Add(gunNames);
            }
            else
            {
                currentLevelGun[0] = gunNames;
            }

            isFromCrate = false;
            // Switches from main menu panel 0 to panel 1 and shows the background.
            MainMenuManager.Instance.mainmenuPanels[0].SetActive(false);
            MainMenuManager.Instance.mainmenuPanels[1].SetActive(true);
            MainMenuManager.Instance.background.gameObject.SetActive(true);



            // Hides the main menu, gun-select and equipment panels, every online and LAN lobby
            // panel, and then disconnects from the network session.
            MainMenuManager.Instance.DisableInUi();
            MainMenuManager.Instance.gunSelectPanel.DisableInUi();
            MainMenuManager.Instance.equipmentPanel.DisableInUi();
            UIManager.Instance.online_CreateJoinPanel.DisableInUi();
            UIManager.Instance.online_JoinGamePanel.gameObject.SetActive(false);
            UIManager.Instance.online_ModeSelectPanel.gameObject.SetActive(false);
            UIManager.Instance.online_GameDataSetPanel.gameObject.SetActive(false);
            UIManager.Instance.online_InviteFriendListPanel.gameObject.SetActive(false);
            UIManager.Instance.online_playerListPanel.gameObject.SetActive(false);
            UIManager.Instance.online_JoinPopupPanel.gameObject.SetActive(false);
            UIManager.Instance.online_TeamSelectionPanel.gameObject.SetActive(false);
            //lan
            UIManager.Instance.lan_CreateJoinPanel.DisableInUi();
            UIManager.Instance.lan_JoinGamePanel.gameObject.SetActive(false);
            UIManager.Instance.lan_ModeSelectPanel.gameObject.SetActive(false);
            UIManager.Instance.lan_GameDataSetPanel.gameObject.SetActive(false);
            UIManager.Instance.lan_PlayerListPanel.DisableThisPanel();
            NetworkManager.Instance.DisconnectPhoton();

            // Back returns to the main menu and hides the gun-select panel.
            MainMenuManager.Instance.SetBackButtonPressEvent(() =>
            {
                MainMenuManager.Instance.EnableInUi();

                //disable for current screen
                MainMenuManager.Instance.gunSelectPanel.DisableInUi();

            }, true);
            // Passes the gun-select setup to InvokeAction with 2f, the same delay given to closing
            // the loading screen.
            this.InvokeAction(() =>
            {
                RecommendItems();
            }, 2f);
            
            StartScreenUIManager.Instance.DisableLodingScreen(2f);
        }

        public void RecommendedItemButtonPressed()
        {
            // Records the dashboard click under the label "RecommendedItem".
            Ixnenor.MazeMilitia.Gameplaycode.Analytics.LogDashboardScreenItemClick("RecommendedItem");
        }

        public void OnRecommendedItemClicked()
        {
           
            // Behind the loading screen, this hides the main menu, sets the back button to restore
            // it, and then runs RecommendItems. That call uses the gun and category left by
            // SetRecommendedItem.
            StartScreenUIManager.Instance.EnableLoadingScreen(true, () =>
                    {
                        MainMenuManager.Instance.DisableInUi();

                        MainMenuManager.Instance.SetBackButtonPressEvent(() =>
                        {
                            MainMenuManager.Instance.EnableInUi();

                            //disable for current screen
                            MainMenuManager.Instance.gunSelectPanel.DisableInUi();

                        }, true);
                    }, 0.1f, 0.5f, () =>
            {
                RecommendItems();
            });
            StartScreenUIManager.Instance.DisableLodingScreen(2f);

        }

        /// <summary>
        /// Opens the gun-select panel on the chosen gun for its category. When isFromCrate is
        /// false, currentLevelGun must hold at least one name.
        /// </summary>
        void RecommendItems()
        {
            
            switch (weaponCategory)
            {
                // Primary uses index 0 of the scroll snaps and category buttons, and Secondary
                // uses index 1.
                case WeaponCategory.Primary:
                    MainMenuManager.Instance.gunSelectPanel.enableCatagoryPanel(true, false, false);
                    MainMenuManager.Instance.gunSelectPanel.disableSelectCatagoryButton(true);
                    MainMenuManager.Instance.gunSelectPanel.freeCashGoldButton.gameObject.SetActive(true);
                    MainMenuManager.Instance.gunSelectPanel.gunText[2].text = "Primary";
                    MainMenuManager.Instance.gunSelectPanel.GetEquipedGun("Primary");
                    MainMenuManager.Instance.gunSelectPanel.horizontalScrollSnap[0].GetComponentInChildren<SortingGunsButton>(true).SortingsButtons();
                    if (!isFromCrate)
                    {
                        MainMenuManager.Instance.gunSelectPanel.GetGunButtonNo(currentLevelGun[0], 0);
                    }
                    else
                    {
                        MainMenuManager.Instance.gunSelectPanel.GetGunButtonNo(tempGunname, 0);
                    }
                    if (!isFromCrate)
                    {
                        MainMenuManager.Instance.gunSelectPanel.EnableInUi(currentLevelGun[0], true);
                    }
                    else
                    {
                        MainMenuManager.Instance.gunSelectPanel.EnableInUi(tempGunname, true);
                        // Clears the trial state so that later calls use currentLevelGun again.
                        tempGunname = null;
                        isFromCrate = false;
                    }
                    
                    MainMenuManager.Instance.gunSelectPanel.ChetagoryGlowImageSet(MainMenuManager.Instance.gunSelectPanel.selectCalagoryButton[0]);
                    MainMenuManager.Instance.gunSelectPanel.selectCatagoryButtonManager(false, true);



                    break;
                case WeaponCategory.Secondary:
                    MainMenuManager.Instance.gunSelectPanel.enableCatagoryPanel(false, true, false);
                    MainMenuManager.Instance.gunSelectPanel.disableSelectCatagoryButton(true);
                    MainMenuManager.Instance.gunSelectPanel.freeCashGoldButton.gameObject.SetActive(true);
                    MainMenuManager.Instance.gunSelectPanel.gunText[2].text = "Secondary";
                    MainMenuManager.Instance.gunSelectPanel.GetEquipedGun("Secondary");
                    MainMenuManager.Instance.gunSelectPanel.horizontalScrollSnap[1].GetComponentInChildren<SortingGunsButton>(true).SortingsButtons();
                    if (!isFromCrate)
                    {
                        MainMenuManager.Instance.gunSelectPanel.GetGunButtonNo(currentLevelGun[0], 1);
                    }
                    else
                    {
                        MainMenuManager.Instance.gunSelectPanel.GetGunButtonNo(tempGunname, 1);
                    }
                    if (!isFromCrate)
                    {

                        MainMenuManager.Instance.gunSelectPanel.EnableInUi(currentLevelGun[0], true);
                    }
                    else
                    {

                        MainMenuManager.Instance.gunSelectPanel.EnableInUi(tempGunname, true);
                        tempGunname = null;
                        isFromCrate = false;
                    }

                    MainMenuManager.Instance.gunSelectPanel.ChetagoryGlowImageSet(MainMenuManager.Instance.gunSelectPanel.selectCalagoryButton[1]);
                    MainMenuManager.Instance.gunSelectPanel.selectCatagoryButtonManager(true, false);
                    break;
                // None, and any other category such as Melee or Explosive, leaves the panel as it
                // is.
                case WeaponCategory.None:
                    break;
                default:
                    break;
            }
        }
    }
}
