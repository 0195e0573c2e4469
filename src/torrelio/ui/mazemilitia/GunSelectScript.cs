/*
 * Runs the weapon selection screen: a category tab picks a gun list, and each gun pick shows that
 * gun's 3D model, stats, prices and action buttons. The category handlers run inside a screen
 * fade, read the equipped gun for the category, and call EnableInUi, which activates the object
 * and then calls GunSelectButton. GunSelectButton sets selectedBtnNo, _gunName and weaponUpgrader,
 * and the buy, rent, equip and upgrade handlers all act on those values, so a gun must be selected
 * before any of them runs. The current category is held only as the text of gunText[2], and
 * several methods compare it to "Explosive". Purchases and upgrades change
 * DataManager.Instance.Gamedata and save it, and completed upgrades go through EndGunUpgradeTimer,
 * which raises upgradeWeapon.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace torrelio.ui.mazemilitia
{
    /// <summary>
    /// Unity component for the selection screen; it works through the MainMenuManager, DataManager,
    /// TimerUpgrader and popup singletons and keeps no persistent state of its own besides what it
    /// writes into Gamedata.
    /// </summary>
    public class GunSelectScript : MonoBehaviour
    {
        [Header("Arrays")]
        public GunUpgradePopup gunUpgradePopup;
        /// <summary>
        /// Category panels by index: 0 primary, 1 secondary, 2 explosive, switched together by
        /// enableCatagoryPanel.
        /// </summary>
        public GameObject[] gunSelectPanel;
        /// <summary>
        /// Each button's name is the gun key used in Gamedata lookups and in the "Guns/" resource
        /// path, and its index lines up with gunClassInfo and gunInfo. Child 0 holds the thumbnail,
        /// child 1 the display name, child 2 the shield image (or the ammo text for explosives),
        /// child 3 the lock overlay; indices 24 and 25 never get the equipped marker or a lock
        /// overlay.
        /// </summary>
        public Button[] gunsButtons;
        public Button[] buyGuns;
        /// <summary>
        /// Buttons whose parent object is shown only while the gun's name is in Unlockgun; see
        /// SpecialGunButtons.
        /// </summary>
        public Button[] specialGuns;
        /// <summary>
        /// Text slots by index: 0 class info, 1 gun info, 2 category name (also read back as
        /// state), 3 next upgrade price, 4 unlock price, 5 rent price, 6 upgrade progress, 7 free
        /// upgrades remaining.
        /// </summary>
        public Text[] gunText;
        /// <summary>
        /// Action buttons by index: 0 buy, 1 equip, 2 upgrade, 3 rent, 4 trial; 5 and 6 are shown
        /// only while an upgrade timer runs, and the label of 6 carries the instant-upgrade price.
        /// </summary>
        public Button[] gunSelectBtn;
        /// <summary>
        /// Explosive buttons whose child 2 text shows the owned ammo count as "x" plus the number.
        /// </summary>
        public Button[] ExplosiveButtons;
        /// <summary>
        /// Index 0 shows the current upgrade level and index 1 the next; both share the maximum set
        /// in Awake.
        /// </summary>
        public Slider[] damageSlider;
        public Slider[] fireRateSlider;
        /// <summary>
        /// Index 0 scrolls the primary list, index 1 the secondary list.
        /// </summary>
        public HorizontalScrollSnap[] horizontalScrollSnap;
        /// <summary>
        /// Category tabs: index 0 primary, index 1 secondary.
        /// </summary>
        public Button[] selectCalagoryButton;
		/// <summary>
		/// Upgrader of the gun last set by DamageSlider or EndGunUpgradeTimer; EndGunUpgradeTimer
		/// can point it at a gun other than the one on screen.
		/// </summary>
		private GunWeaponUpgrader weaponUpgrader;
        [Header("Int")]
        private int scrollSnap;
        [HideInInspector]
        public int selectedBtnNo;

        [Header("Booleans")]
        public bool takeTrailScreenOn;
        /// <summary>
        /// One-shot flag: DamageSlider clears it the first time it plays the free-upgrade flash.
        /// </summary>
        public bool freeUpgradeFlshaAnimation;
        private bool indexMaliNai;

        [Header("Texts")]
        public Text RentTimeeText;
        public Text levelText;

        [Header("Images")]
        public Image glowImage;
        public Image equipedImage;
        public Image lockedGunImage;
        public Image levelShield;
        public Image chetagoryGlowImage;
        public Image inviteCash;
        public Image inviteGold;

        [Header("Button")]
        public Button freeCashGoldButton;

        [Header("GameObject")]
        public GameObject UpgraderSlider;
        public GameObject gunPurchasePanel;
        /// <summary>
        /// Spawned 3D model of the displayed gun; replaced on each new selection and destroyed in
        /// DisableInUi.
        /// </summary>
        GameObject _gun;

        [HideInInspector]
        public string takeTrailGunName;
        /// <summary>
        /// Name of the gun on screen; GunSelectButton skips rebuilding when it is asked for this
        /// same name, and DisableInUi clears it so reopening always rebuilds.
        /// </summary>
        [HideInInspector]
        public string _gunName;
        /// <summary>
        /// Equipped gun of the active category, used to decide whether the equip button is offered.
        /// </summary>
        string _equipedGunName;
        /// <summary>
        /// Rotation of the previous model, reapplied to the next one so the view keeps its
        /// orientation; it is zero until a model has been replaced once.
        /// </summary>
        Vector3 _oldGunRotation;
        /// <summary>
        /// Loaded in OnEnable and released in OnDisable; GunSelectButton needs it loaded before it
        /// assigns button backgrounds.
        /// </summary>
        Atlas gunSelectAtlas;
        Atlas medalSpritesAtlas;
        GameObject gunPrefab;

        // Raised when a weapon upgrade has been completed
        public event UpgradeWeapon upgradeWeapon;
        public delegate void UpgradeWeapon(string gunname);
        static Action aws;
        static Action awt;
        /// <summary>
        /// Indexed in step with gunsButtons, so it needs an entry for every button index that can
        /// be selected.
        /// </summary>
        public List<string> gunClassInfo = new List<string>();
        public List<string> gunInfo = new List<string>();

        /// <summary>
        /// Both slider pairs get the same absolute maximum, so current and next values are drawn to
        /// one scale; with a maximum of 100, a damage of 50 fills half the bar.
        /// </summary>
        private void Awake()
        {
            damageSlider[0].maxValue = DataManager.Instance.damageAbsolute;
            damageSlider[1].maxValue = DataManager.Instance.damageAbsolute;
            fireRateSlider[0].maxValue = DataManager.Instance.fireRateAbsolute;
            fireRateSlider[1].maxValue = DataManager.Instance.fireRateAbsolute;
        }

        /// <summary>
        /// Unity runs this during SetActive(true), so EnableInUi has the atlas loaded before it
        /// calls GunSelectButton; it also sets the background and refreshes the special-gun buttons
        /// on every opening.
        /// </summary>
        private void OnEnable()
        {
            Ixnenor.MazeMilitia.Gameplaycode.Analytics.LogScreenView("EquipmentDetail");

            MainMenuManager.Instance.BackgroundManager(2);
            gunSelectAtlas = AtlasManager.Instance.LoadAtlasAtPath("GUI/GunSelectCommonUi");
            SpecialGunButtons();
        }

        /// <summary>
        /// Pairs with OnEnable so the atlas is held only while the screen is active.
        /// </summary>
        private void OnDisable()
        {
            AtlasManager.Instance.RemoveAtlas("GUI/GunSelectCommonUi");
        }

        #region UI Button Manager

        /// <summary>
        /// Activation comes first so OnEnable loads the atlas before the gun's buttons are painted;
        /// fireRate is false for explosives, which hides the upgrade slider.
        /// </summary>
        public void EnableInUi(string gunSelectButton, bool fireRate)
        {
            gameObject.SetActive(true);
            UpgraderSlider.SetActive(fireRate);
            MainMenuManager.Instance.equipmentPanel.DisableInUi();
            GunSelectButton(gunSelectButton);
        }

        /// <summary>
        /// The model's related assets are unloaded before it is destroyed, and both names are
        /// cleared so the next opening does a full rebuild even for the same gun.
        /// </summary>
        public void DisableInUi()
        {
            if (_gun != null)
            {
                AssetUnloader assetUnloader = _gun.GetComponent<AssetUnloader>();
                if (assetUnloader != null)
                {
                    assetUnloader.UnloadAllRelatedAssets();
                }
                Destroy(_gun);
                _gunName = null;
            }
            _equipedGunName = null;
            enableCatagoryPanel(false, false, false);
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Each flag drives one panel; passing all false hides every category.
        /// </summary>
        public void enableCatagoryPanel(bool _primary, bool _secondary, bool _explosive)
        {
            gunSelectPanel[0].SetActive(_primary);
            gunSelectPanel[1].SetActive(_secondary);
            gunSelectPanel[2].SetActive(_explosive);
        }

        /// <summary>
        /// Scans the buttons under the scroll snap's first child and sets StartingScreen to the
        /// index whose name matches; with no match it is left as it was, and with duplicates the
        /// last match wins.
        /// </summary>
        public void GetGunButtonNo(string weaponName, int scrollNo)
        {
            Button[] index = horizontalScrollSnap[scrollNo].transform.GetChild(0).GetComponentsInChildren<Button>();
            for (int i = 0; i < index.Length; i++)
            {
                if (index[i].name == weaponName)
                {
                    horizontalScrollSnap[scrollNo].StartingScreen = i;
                }
            }
        }

        #endregion

        #region Catagory Btn Clicked

        /// <summary>
        /// All work runs in the callback given to the fader. The order matters: gunText[2] must say
        /// "Primary" before EnableInUi, since GunSelectButton and DamageSlider read it;
        /// GetEquipedGun must set _equipedGunName before the buttons are chosen; and sorting must
        /// precede GetGunButtonNo so the starting index matches the sorted order.
        /// </summary>
        public void OnClickPrimaryButton()
        {
            ScreenFader.Instance.StartFadeInOut(0.1f, 0.5f, null, () =>
            {
                disableSelectCatagoryButton(true);
                freeCashGoldButton.gameObject.SetActive(true);

                gunText[2].text = "Primary";
                GetEquipedGun("Primary");

                horizontalScrollSnap[0].GetComponentInChildren<SortingGunsButton>(true).SortingsButtons();
                GetGunButtonNo(DataManager.Instance.Gamedata.equipedPrimaryGunName, 0);
                EnableInUi(DataManager.Instance.Gamedata.equipedPrimaryGunName, true);
                enableCatagoryPanel(true, false, false);
                ChetagoryGlowImageSet(selectCalagoryButton[0]);
                // The active tab becomes non-interactable and the other one clickable.
                selectCatagoryButtonManager(false, true);
            }, null);

        }

        /// <summary>
        /// Same sequence as OnClickPrimaryButton, using scroll snap 1, the secondary equipped gun
        /// and tab 1.
        /// </summary>
        public void OnClickSecondaryButton()
        {
            ScreenFader.Instance.StartFadeInOut(0.1f, 0.5f, null, () =>
            {
                disableSelectCatagoryButton(true);
                freeCashGoldButton.gameObject.SetActive(true);

                gunText[2].text = "Secondary";
                GetEquipedGun("Secondary");

                horizontalScrollSnap[1].GetComponentInChildren<SortingGunsButton>(true).SortingsButtons();
                GetGunButtonNo(DataManager.Instance.Gamedata.equipedSecondaryGunName, 1);
                EnableInUi(DataManager.Instance.Gamedata.equipedSecondaryGunName, true);
                enableCatagoryPanel(false, true, false);
                ChetagoryGlowImageSet(selectCalagoryButton[1]);
                selectCatagoryButtonManager(true, false);
            }, null);
        }

        /// <summary>
        /// Explosives hide both tabs and the free cash/gold button and always open on
        /// "FragGrenade". GetEquipedGun is not called, so _equipedGunName keeps its previous value.
        /// </summary>
        public void OnClickExplosiveButton()
        {
            ScreenFader.Instance.StartFadeInOut(0.1f, 0.5f, null, () =>
            {
                disableSelectCatagoryButton(false);
                freeCashGoldButton.gameObject.SetActive(false);

                gunText[2].text = "Explosive";
                EnableInUi("FragGrenade", false);
                enableCatagoryPanel(false, false, true);
            }, null);
        }

        #endregion

        /// <summary>
        /// Sets whether each of the two category tabs can be clicked.
        /// </summary>
        public void selectCatagoryButtonManager(bool _primary, bool _secondary)
        {
            selectCalagoryButton[0].interactable = _primary;
            selectCalagoryButton[1].interactable = _secondary;
        }

        /// <summary>
        /// Shows or hides both category tabs together.
        /// </summary>
        public void disableSelectCatagoryButton(bool onOff)
        {
            selectCalagoryButton[0].gameObject.SetActive(onOff);
            selectCalagoryButton[1].gameObject.SetActive(onOff);
        }

        #region Glow, Equiped and Class Glow Image Setting

        /// <summary>
        /// A single glow image is reparented onto the chosen button, so only one button glows and
        /// it moves with its button in the scroll view.
        /// </summary>
        public void GlowImageSet(Button btnName)
        {
            glowImage.transform.SetParent(btnName.transform);
            glowImage.transform.localPosition = Vector3.zero;
            glowImage.rectTransform.pivot = Vector2.one * 0.5f;
            glowImage.gameObject.SetActive(true);
        }

        /// <summary>
        /// The one equipped marker is moved to the given button and placed at (62, 37) in that
        /// button's local space, so only one button shows it at a time.
        /// </summary>
        public void EquipedImageSet(Button btnName)
        {
            equipedImage.transform.SetParent(btnName.transform);
            equipedImage.transform.localPosition = new Vector3(62, 37, 0);
            equipedImage.gameObject.SetActive(true);
        }

        /// <summary>
        /// Anchors are set to the top-left corner before the position, so (60, -20) is measured
        /// from that corner; the glow is then sized 119 by 39.
        /// </summary>
        public void ChetagoryGlowImageSet(Button btnName)
        {
            chetagoryGlowImage.transform.SetParent(btnName.transform);
            chetagoryGlowImage.rectTransform.pivot = Vector2.one * 0.5f;
            chetagoryGlowImage.rectTransform.anchorMax = new Vector2(0, 1);
            chetagoryGlowImage.rectTransform.anchorMin = new Vector2(0, 1);
            chetagoryGlowImage.transform.localPosition = new Vector3(60, -20, 0);
            chetagoryGlowImage.rectTransform.sizeDelta = new Vector3(119, 39, 0);
        }

        #endregion
        /// <summary>
        /// Runs on every enable, so a special gun bought elsewhere appears the next time the screen
        /// opens.
        /// </summary>
        void SpecialGunButtons()
        {
            for (int i = 0; i < specialGuns.Length; i++)
            {
                if (DataManager.Instance.Gamedata.Unlockgun.Contains(specialGuns[i].name))
                {
                    specialGuns[i].gameObject.transform.parent.gameObject.SetActive(true);
                }
                else
                {
                    specialGuns[i].gameObject.transform.parent.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// The delegate is copied to a local first so a subscriber removed between the null check
        /// and the call cannot cause a null invocation.
        /// </summary>
        protected virtual void OnUpgradeWeapon(string gunname)
        {
            UpgradeWeapon handler = upgradeWeapon;
            if (handler != null)
            {
                handler(gunname);
            }
        }

        //use to create obj
        public void InstantiateGun(string gunName)
        {
            gunPrefab = Resources.Load<GameObject>("Guns/" + gunName);
            _gun = Instantiate<GameObject>(gunPrefab);

            _gun.transform.position = new Vector3(-0.65f, 6.6f, -11f);
            _gun.transform.rotation = Quaternion.Euler(_oldGunRotation);
        }

        #region Buttons Manager

        /// <summary>
        /// Only rented guns show the rent countdown; a rented gun with no stored "unlocktime" key
        /// leaves the text as it was.
        /// </summary>
        void ShowRentTimerText()
        {
            if (DataManager.Instance.Gamedata.RentgunsList.Contains(_gunName))
            {
                if (ES2.Exists("unlocktime" + _gunName))
                {
                    RentTimeeText.gameObject.SetActive(true);
                    gunsButtons[selectedBtnNo].GetComponent<CheckRentTimer>().StartRentTime(DataManager.Instance.LoadData<System.DateTime>("unlocktime" + _gunName));
                }
            }
            else
            {
                RentTimeeText.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// An owned gun with a stored upgrade end time starts the countdown on its button, shows
        /// buttons 5 and 6, and puts the next upgrade price on 6. In every other case the upgrade
        /// label goes back to "UPGRADE" and both timer buttons hide, which also clears the
        /// "UPGRADING..." state set by PayGold.
        /// </summary>
        void ShowUpgradeTimerText()
        {
            if (DataManager.Instance.Gamedata.Unlockgun.Contains(_gunName))
            {
                if (ES2.Exists("unlockupgradetime" + _gunName))
                {
                    gunsButtons[selectedBtnNo].GetComponent<CheckUpgradeTimer>().StartRentTime(DataManager.Instance.LoadData<System.DateTime>("unlockupgradetime" + _gunName));
                    gunSelectBtn[5].gameObject.SetActive(true);
                    gunSelectBtn[6].gameObject.SetActive(true);

                    GunWeaponUpgrader upgrader = gunsButtons[selectedBtnNo].GetComponent<GunWeaponUpgrader>();
                    upgrader.LoadData();
                    gunSelectBtn[6].transform.GetChild(0).GetComponent<Text>().text = "" + upgrader.GetNextUpgradeParameters().price;
                }
                else
                {
                    gunSelectBtn[2].transform.GetChild(0).GetComponent<Text>().text = "UPGRADE";
                    gunSelectBtn[5].gameObject.SetActive(false);
                    gunSelectBtn[6].gameObject.SetActive(false);
                }
            }
            else
            {
                gunSelectBtn[2].transform.GetChild(0).GetComponent<Text>().text = "UPGRADE";
                gunSelectBtn[5].gameObject.SetActive(false);
                gunSelectBtn[6].gameObject.SetActive(false);
            }

        }

        #endregion

        /// <summary>
        /// Rebuilding runs only for a new name, but ButtonHideShowManager and checkGoldCashImage
        /// run on every call, so selecting the same gun again refreshes its buttons after a
        /// purchase or rent.
        /// </summary>
        public void GunSelectButton(string gunName)
        {
            //Put down check to diplay prefab to selected
            if (_gunName != gunName)
            {
                _gunName = gunName;
                if (_gun != null)
                {
                    // The rotation is saved before the model is destroyed so InstantiateGun can
                    // apply it to the new one.
                    _oldGunRotation = _gun.transform.rotation.eulerAngles;
                    AssetUnloader assetUnloader = _gun.GetComponent<AssetUnloader>();
                    if (assetUnloader != null)
                    {
                        assetUnloader.UnloadAllRelatedAssets();
                    }
                    Destroy(_gun);
                    glowImage.gameObject.SetActive(false);
                }

                // The trial flow reads this name to know which gun to use.
                TakeTrial.Instance.weaponName = gunName;

                // The matching button gets the hover background, the glow and the info texts and
                // becomes the selection; all others get the normal background. If no name matches,
                // selectedBtnNo and weaponUpgrader keep the values from the previous gun.
                for (int i = 0; i < gunsButtons.Length; i++)
                {
                    if (gunsButtons[i].name == gunName)
                    {
                        GlowImageSet(gunsButtons[i]);

                        gunSelectAtlas.AssignSprite(gunsButtons[i].image, "ThumbnailHover_BG");
                        gunText[0].text = " " + gunClassInfo[i];
                        gunText[1].text = " " + gunInfo[i];
						selectedBtnNo = i;
                        // Runs before the rent, upgrade and button checks below, which all rely on
                        // weaponUpgrader and selectedBtnNo being set here.
                        DamageSlider(i);
                    }
                    else
                    {
                        gunSelectAtlas.AssignSprite(gunsButtons[i].image, "GunThumbnails_BG");
                    }
                }

                ShowRentTimerText();
                ShowUpgradeTimerText();

                // For explosives each button's ammo label is refreshed from its own upgrader's
                // ammo count.
                if (gunText[2].text == "Explosive")
                {
                    for (int i = 0; i < ExplosiveButtons.Length; i++)
                    {
                        ExplosiveButtons[i].transform.GetChild(2).GetComponent<Text>().text = "x" + ExplosiveButtons[i].GetComponent<GunWeaponUpgrader>().ammo;
                    }
                }

                GunLockImageManager();
                InstantiateGun(gunName);
            }

            ButtonHideShowManager();

            checkGoldCashImage();
        }

        /// <summary>
        /// Loads the upgrader's saved state and fills the sliders from the current and next level
        /// parameters. For explosives only the unlock price is written, which is also what
        /// ExplosiveBuyMethod charges per unit.
        /// </summary>
        void DamageSlider(int gunNo)
        {
            weaponUpgrader = gunsButtons[gunNo].GetComponent<GunWeaponUpgrader>();
			weaponUpgrader.LoadData();

            if (gunText[2].text != "Explosive")
            {
                damageSlider[0].value = weaponUpgrader.GetCurrentLevelUpgradeParameters().damage;
                fireRateSlider[0].value = weaponUpgrader.GetCurrentLevelUpgradeParameters().fireRate;
                damageSlider[1].value = weaponUpgrader.GetNextUpgradeParameters().damage;
                fireRateSlider[1].value = weaponUpgrader.GetNextUpgradeParameters().fireRate;

                // With no free upgrades left, the gold price is shown; otherwise the price is
                // hidden and the remaining count is shown in its place.
                if (DataManager.Instance.Gamedata.FreeGunUpgrade <= 0)
                {
                    gunText[3].transform.parent.gameObject.SetActive(true);
                    gunText[7].gameObject.SetActive(false);
                    gunText[3].text = " " + weaponUpgrader.GetNextUpgradeParameters().price;
                }
                else
                {
                    gunText[7].gameObject.SetActive(true);
                    gunText[3].transform.parent.gameObject.SetActive(false);
                    gunText[7].text = "Free upgrade remaining : " + DataManager.Instance.Gamedata.FreeGunUpgrade;

                    if (freeUpgradeFlshaAnimation)
                    {
                        freeUpgradeFlshaAnimation = false;
                        gunText[7].GetComponent<FlashAnimation>().StartAnimation();
                    }
                }

                gunText[5].text = " " + weaponUpgrader.weaponUnlockParameters.rentPrice;
                // upgradeLevel starts at 0, so level 0 shows "Upgrade 1/4" and level 3 shows
                // "Upgrade 4/4"; above level 2 the upgrade button is no longer offered.
                gunText[6].text = "Upgrade " + (weaponUpgrader.upgradeLevel + 1) + "/4";
            }

            gunText[4].text = " " + weaponUpgrader.weaponUnlockParameters.price;
        }

        #region Locked Image and Button Indicator

        /// <summary>
        /// Manages and set Lock image active and if gun is already unlocked, the Lock image is Inactive
        /// </summary>
        public void GunLockImageManager()
        {
            // Owned guns have the lock overlay hidden; indices 24 and 25 are left as they are when
            // not owned, and every other unowned gun shows it.
            for (int i = 0; i < gunsButtons.Length; i++)
            {
                if (DataManager.Instance.Gamedata.Unlockgun.Contains(gunsButtons[i].name) || DataManager.Instance.Gamedata.Unlockgun.Contains(gunsButtons[i].name))
                {
                    gunsButtons[i].gameObject.transform.GetChild(3).gameObject.SetActive(false);
                    continue;
                }
                if (i >= 24 && i <= 25)
                {
                    continue;
                }
                gunsButtons[i].gameObject.transform.GetChild(3).gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Every flag defaults to false, so a call turns off every button it does not name.
        /// </summary>
        public void GunSelectPanelButtons(bool buy = false, bool equip = false, bool upgrd = false, bool rentit = false, bool taktrl = false, bool lckgun = false)
        {
            gunSelectBtn[0].gameObject.SetActive(buy);
            gunSelectBtn[1].gameObject.SetActive(equip);
            gunSelectBtn[2].gameObject.SetActive(upgrd);
            gunSelectBtn[3].gameObject.SetActive(rentit);
            gunSelectBtn[4].gameObject.SetActive(taktrl);
            lockedGunImage.gameObject.SetActive(lckgun);
        }

        /// <summary>
        /// Explosives offer only buy. An owned gun offers trial, equip unless it is already
        /// equipped, and upgrade unless upgradeLevel is above 2 or the gun is rented. An unowned
        /// gun offers buy once the player reaches fixedLevel; below that it shows the lock image
        /// and the required level, and rent is offered from three levels below. For example, with
        /// fixedLevel 10, Level 7 gets rent, trial and lock (7 + 3 = 10), while Level 6 gets only
        /// trial and lock.
        /// </summary>
        public void ButtonHideShowManager()
        {
            if (gunText[2].text == "Explosive")
            {
                GunSelectPanelButtons(true, false, false, false, false, false);
            }

            else if (DataManager.Instance.Gamedata.Unlockgun.Contains(_gunName))
            {
                if (_gunName == _equipedGunName)
                {
                    if (weaponUpgrader.upgradeLevel > 2 || DataManager.Instance.Gamedata.RentgunsList.Contains(_gunName))
                    {
                        GunSelectPanelButtons(false, false, false, false, true, false);
                    }
                    else
                    {
                        GunSelectPanelButtons(false, false, true, false, true, false);
                        gunSelectBtn[2].interactable = true;
                    }
                }
                else
                {
                    if (weaponUpgrader.upgradeLevel > 2 || DataManager.Instance.Gamedata.RentgunsList.Contains(_gunName))
                    {
                        GunSelectPanelButtons(false, true, false, false, true, false);
                    }
                    else
                    {
                        GunSelectPanelButtons(false, true, true, false, true, false);
                        gunSelectBtn[2].interactable = true;
                    }
                }
            }

            else
            {
                if (DataManager.Instance.Gamedata.Level >= weaponUpgrader.weaponUnlockParameters.fixedLevel)
                {
                    if (DataManager.Instance.Gamedata.Level + 3 >= weaponUpgrader.weaponUnlockParameters.fixedLevel)
                    {
                        GunSelectPanelButtons(true, false, false, true, true, false);
                    }
                    else
                    {
                        GunSelectPanelButtons(true, false, false, false, true, false);
                    }

                }
                else
                {
                    if (DataManager.Instance.Gamedata.Level + 3 >= weaponUpgrader.weaponUnlockParameters.fixedLevel)
                    {
                        GunSelectPanelButtons(false, false, false, true, true, true);
                    }
                    else
                    {
                        GunSelectPanelButtons(false, false, false, false, true, true);
                    }

                    GunLockedIndicator();
                }
            }
        }


        /// <summary>
        /// Shows the gun's fixedLevel and copies the shield sprite from the selected button's child
        /// 2 into the shared shield image.
        /// </summary>
        void GunLockedIndicator()
        {
            int index = weaponUpgrader.weaponUnlockParameters.fixedLevel;
            levelText.text = "LEVEL " + index;
            Image shieldImage = gunsButtons[selectedBtnNo].transform.GetChild(2).GetComponent<Image>();
            levelShield.sprite = shieldImage.sprite;
        }

        #endregion

        #region Buy, Equiped, Upgrade Buttons

        /// <summary>
        /// Acts only while the selected button still matches the displayed gun; 24 and 25 hide the
        /// marker instead of receiving it. The category for saving comes from gunText[2]. The equip
        /// button is hidden in either case.
        /// </summary>
        public void EquipedButtonPressed()
        {
            if (gunsButtons[selectedBtnNo].name == _gunName)
            {
                if (selectedBtnNo < 24 || selectedBtnNo > 25)
                {
                    EquipedImageSet(gunsButtons[selectedBtnNo]);
                }
                else
                {
                    equipedImage.gameObject.SetActive(false);
                }
                _equipedGunName = _gunName;
                SetEquipedGun(gunText[2].text);
            }
            gunSelectBtn[1].gameObject.SetActive(false);
        }


        /// <summary>
        /// Chooses between the two purchase paths by the category text.
        /// </summary>
        public void OnBuyButtonPressed()
        {
            if (gunText[2].text == "Explosive")
            {
                ExplosiveBuyMethod();
            }
            else
            {
                GunBuyMethod();
            }
        }

        /// <summary>
        /// Buys one unit with no confirmation at the unlock price; cash equal to the price is
        /// enough. The count is updated if the name is already present and added otherwise, so Add
        /// never meets an existing key.
        /// </summary>
        void ExplosiveBuyMethod()
        {
            if (DataManager.Instance.Gamedata.Cash >= weaponUpgrader.weaponUnlockParameters.price)
            {
                DataManager.Instance.Gamedata.Cash -= weaponUpgrader.weaponUnlockParameters.price;
                weaponUpgrader.ammo++;
                if (DataManager.Instance.Gamedata.ammoCount.Contains(_gunName))
                {
                    DataManager.Instance.Gamedata.ammoCount[_gunName] = weaponUpgrader.ammo;
                }
                else
                {
                    DataManager.Instance.Gamedata.ammoCount.Add(_gunName, weaponUpgrader.ammo);
                }
                gunsButtons[selectedBtnNo].gameObject.transform.GetChild(2).GetComponent<Text>().text = "x" + weaponUpgrader.ammo;
                DataManager.Instance.SaveGameData(false);

                Ixnenor.MazeMilitia.Gameplaycode.Analytics.LogGunPurchase(_gunName, DataManager.Instance.Gamedata.Level);

            }
            else
            {
                // Not enough cash only opens a notice popup; nothing is deducted.
                MainMenuManager.Instance.popupPanel1.SetAtlasPopupValue("Sorry, You Don't Have Enough Mission Cash.",
                       "Popup/MinCash", true, true, false, false, "OK");
                MainMenuManager.Instance.popupPanel1.OpenPopup(false, true);
            }
        }

        /// <summary>
        /// Returns the label text from child 1, which can differ from the button's name used as the
        /// data key.
        /// </summary>
        string SelectedGunName()
        {
            return gunsButtons[selectedBtnNo].transform.GetChild(1).GetComponent<Text>().text;
        }

        Sprite SelectedGunSprite()
        {
            return gunsButtons[selectedBtnNo].transform.GetChild(0).GetComponent<Image>().sprite;
        }

        /// <summary>
        /// Cash is checked when the popup opens, but the charge, the unlock and the save happen
        /// only in the Yes callback.
        /// </summary>
        void GunBuyMethod()
        {
            if (DataManager.Instance.Gamedata.Cash >= weaponUpgrader.weaponUnlockParameters.price)
            {
                MainMenuManager.Instance.popupPanel1.SetSpritePopupValue("Do you really want to buy " + SelectedGunName() + "?", SelectedGunSprite(), false, true, false);
                MainMenuManager.Instance.popupPanel1.OpenPopup(false, true);
                MainMenuManager.Instance.popupPanel1.methodAfterYes = () =>
                {
                    DataManager.Instance.Gamedata.Cash -= weaponUpgrader.weaponUnlockParameters.price;
                    DataManager.Instance.Gamedata.Unlockgun.Add(_gunName, true);

                    // After buying, the buttons match an owned gun that is not equipped: equip,
                    // upgrade and trial.
                    GunSelectPanelButtons(false, true, true, false, true, false);
                    gunSelectBtn[2].interactable = true;
                    gunsButtons[selectedBtnNo].gameObject.transform.GetChild(3).gameObject.SetActive(false);
                    DataManager.Instance.SaveGameData(false);
                    gunPurchaseAnimation();

                    Ixnenor.MazeMilitia.Gameplaycode.Analytics.LogGunPurchase(_gunName, DataManager.Instance.Gamedata.Level);
                };
            }
            else
            {
                MainMenuManager.Instance.popupPanel1.SetAtlasPopupValue("Sorry, You Don't Have Enough Cash.",
                    "Popup/MinCash", true, true, false, false, "OK");
                MainMenuManager.Instance.popupPanel1.OpenPopup(false, true);
            }
        }

        /// <summary>
        /// Fills the purchase panel from the selected button and loads a green sprite into child 2;
        /// children 1 and 2 are switched on only after the flash finishes.
        /// </summary>
        void gunPurchaseAnimation()
        {
            //		on gunPurchase activated

            gunPurchasePanel.SetActive(true);
            gunPurchasePanel.transform.GetChild(0).GetComponent<Image>().sprite = SelectedGunSprite();
            gunPurchasePanel.transform.GetChild(1).GetComponent<Text>().text = SelectedGunName();
            MainMenuManager.Instance.LoadSprite(gunPurchasePanel.transform.GetChild(2).GetComponent<Image>(), "Popup/PopupGreen");


            gunPurchasePanel.GetComponent<FlashAnimation>().afterAnimation = () =>
            {
                gunPurchasePanel.transform.GetChild(2).gameObject.SetActive(true);
                gunPurchasePanel.transform.GetChild(1).gameObject.SetActive(true);
            };

            gunPurchasePanel.GetComponent<FlashAnimation>().StartAnimation();
        }

        /// <summary>
        /// Unloads the sprite that gunPurchaseAnimation loaded, then closes the panel.
        /// </summary>
        public void OnOkButtonClick()
        {
            MainMenuManager.Instance.UnloadResourceImage(gunPurchasePanel.transform.GetChild(2).GetComponent<Image>());

            gunPurchasePanel.SetActive(false);
        }

        #endregion

        #region Gun Upgrader

        /// <summary>
        /// An upgrade starts only for an owned gun with no pending upgrade timer, so a second
        /// upgrade cannot begin during a countdown.
        /// </summary>
        public void OnClickGunUpgradeButton()
        {
            if (DataManager.Instance.Gamedata.Unlockgun.Contains(_gunName))
            {
                if (!ES2.Exists("unlockupgradetime" + _gunName))
                {
                    GunUpgradeProcess();
                }
            }
        }

        /// <summary>
        /// Free upgrades are used first and finish at once. A paid upgrade needs gold of at least
        /// the next price: with a positive minutes value it starts a timer ending at UtcNow plus
        /// those minutes, otherwise it finishes at once. For example, gold 80, price 50 and 30
        /// minutes leaves 30 gold and a timer ending 30 minutes from now. The data is saved in
        /// every branch, and ShowUpgradeTimerText then shows or hides the timer buttons.
        /// </summary>
        public void GunUpgradeProcess()
        {
            if (DataManager.Instance.Gamedata.FreeGunUpgrade <= 0)
            {
                if (DataManager.Instance.Gamedata.Gold >= weaponUpgrader.GetNextUpgradeParameters().price)
                {
                    DataManager.Instance.Gamedata.Gold -= weaponUpgrader.GetNextUpgradeParameters().price;

                    if (weaponUpgrader.GetNextUpgradeParameters().minutes > 0)
                    {
                        int minutes = weaponUpgrader.GetNextUpgradeParameters().minutes;
                        TimerUpgrader.Instance.UnlockItem(_gunName, System.DateTime.UtcNow.AddMinutes(minutes));
                        // Passes the same number of minutes as a TimeSpan to
                        // LNBase.ScheduleWeaponUpdgradeNotification.
                        LNBase.ScheduleWeaponUpdgradeNotification(new TimeSpan(0, minutes, 0));
                    }
                    else
                    {
                        EndGunUpgradeTimer(_gunName);
                        LNBase.CancelNotification(TypedNotification.WeaponUpgrade);
                    }
                }
                else
                {
                    MainMenuManager.Instance.popupPanel1.SetAtlasPopupValue("Sorry, You Don't Have Enough Gold.",
                    "Popup/MinCash", true, true, false, false, "OK");
                    MainMenuManager.Instance.popupPanel1.OpenPopup(false, true);
                }
            }
            else
            {
                // The labels are updated from the decremented count; for the selected gun
                // EndGunUpgradeTimer then rewrites the price label with the new next-level price.
                DataManager.Instance.Gamedata.FreeGunUpgrade--;
                if (DataManager.Instance.Gamedata.FreeGunUpgrade <= 0)
                {
                    gunText[3].transform.parent.gameObject.SetActive(true);
                    gunText[7].gameObject.SetActive(false);
                    gunText[3].text = " " + weaponUpgrader.GetNextUpgradeParameters().price;
                }
                else
                {
                    gunText[7].gameObject.SetActive(true);
                    gunText[3].transform.parent.gameObject.SetActive(false);
                    gunText[7].text = "Free upgrade remaining : " + DataManager.Instance.Gamedata.FreeGunUpgrade;
                }
                EndGunUpgradeTimer(_gunName);
                LNBase.CancelNotification(TypedNotification.WeaponUpgrade);
            }

            DataManager.Instance.SaveGameData(false);
            ShowUpgradeTimerText();
        }

        /// <summary>
        /// The price comes from the selected button's upgrader and is held in a local, so the Yes
        /// callback charges the amount shown in the popup.
        /// </summary>
        public void PayGold()
        {
            int price = gunsButtons[selectedBtnNo].GetComponent<GunWeaponUpgrader>().GetNextUpgradeParameters().price;
            if (DataManager.Instance.Gamedata.Gold >= price)
            {
                MainMenuManager.Instance.popupPanel1.SetSpritePopupValue("Do you really want to Instantly Upgrade " + SelectedGunName() + "?", SelectedGunSprite(), false, true, false);
                MainMenuManager.Instance.popupPanel1.OpenPopup(false, true);
                MainMenuManager.Instance.popupPanel1.methodAfterYes = () =>
                {
                    DataManager.Instance.Gamedata.Gold -= price;
                    DataManager.Instance.SaveGameData(false);
                    // After the timer is cleared the upgrade button is locked as "UPGRADING...";
                    // EndGunUpgradeTimer and ShowUpgradeTimerText are what set it back to
                    // "UPGRADE".
                    TimerUpgrader.Instance.ClearTimerForPaidUpgrade(gunsButtons[selectedBtnNo].name);

                    gunSelectBtn[2].transform.GetChild(0).GetComponent<Text>().text = "UPGRADING...";
                    gunSelectBtn[5].gameObject.SetActive(false);
                    gunSelectBtn[6].gameObject.SetActive(false);
                    gunSelectBtn[2].interactable = false;
                };
            }
            else
            {
                MainMenuManager.Instance.popupPanel1.SetAtlasPopupValue("Sorry, You Don't Have Enough Gold.",
                    "Popup/Gold", true, true, false, false, "OK");
                MainMenuManager.Instance.popupPanel1.OpenPopup(false, true);
            }
        }

        /// <summary>
        /// The timer is shortened only in the success callback of the rewarded video; failure
        /// passes null, so nothing happens on this side.
        /// </summary>
        public void WatchVideoToMinusMinute()
        {
            Ixnenor.MazeMilitia.Gameplaycode.HeyzapAdManager.Instance.ViewRewardBasedVideo(() =>
            {
                TimerUpgrader.Instance.MinusTimeFromUpgradeTimer(gunsButtons[selectedBtnNo].name);
            }, null);
        }

        /// <summary>
        /// Can run for a gun that is not on screen. The upgrade popup appears only while this
        /// screen is active, and an in-game notification only while the gameplay UI is active.
        /// </summary>
        public void EndGunUpgradeTimer(string gunName)
        {
            if (gameObject.activeInHierarchy)
            {
                gunUpgradePopup.SetUpgradeValueValues(gunName);
                gunUpgradePopup.GunUpgardedSuceesfully("Your weapon is finally upgraded and has been delivered to you.", gunName);
            }

            if (MainMenuManager.Instance.inGamePlayui.gameObject.activeInHierarchy)
            {
                MainMenuManager.Instance.inGamePlayui.AchivementOpenNotification(gunName, "GunImage/", "SUCCESSFULLY UPGRADED");
            }

            // Looks up the finished gun's upgrader by name and reloads its data before advancing;
            // if no button matches, weaponUpgrader keeps its previous value.
            for (int i = 0; i < gunsButtons.Length; i++)
            {
                if (gunsButtons[i].name == gunName)
                {
					weaponUpgrader = gunsButtons[i].GetComponent<GunWeaponUpgrader>();
					weaponUpgrader.LoadData();
                }
            }

            weaponUpgrader.GotoNextUpgrade();

            Ixnenor.MazeMilitia.Gameplaycode.Analytics.LogGunUpgrade(_gunName, DataManager.Instance.Gamedata.Level + weaponUpgrader.upgradeLevel);

            // Only the finished gun's own view is refreshed; after advancing, an upgradeLevel
            // above 2 hides the upgrade button, since the top level is reached.
            if (gunsButtons[selectedBtnNo].name == gunName)
            {
                fireRateSlider[0].value = weaponUpgrader.GetCurrentLevelUpgradeParameters().fireRate;
                damageSlider[0].value = weaponUpgrader.GetCurrentLevelUpgradeParameters().damage;
                damageSlider[1].value = weaponUpgrader.GetNextUpgradeParameters().damage;
                fireRateSlider[1].value = weaponUpgrader.GetNextUpgradeParameters().fireRate;
                gunText[3].text = " " + weaponUpgrader.GetNextUpgradeParameters().price;
                gunText[6].text = "Upgrade " + (weaponUpgrader.upgradeLevel + 1) + "/4";
                gunSelectBtn[2].transform.GetChild(0).GetComponent<Text>().text = "UPGRADE";

                if (weaponUpgrader.upgradeLevel > 2)
                {
                    gunSelectBtn[2].gameObject.SetActive(false);
                }
                else
                {
                    gunSelectBtn[2].interactable = true;
                }

                gunSelectBtn[5].gameObject.SetActive(false);
                gunSelectBtn[6].gameObject.SetActive(false);
            }

            // Saves before raising the event, so subscribers see the stored new level.
            DataManager.Instance.SaveGameData(false);

            OnUpgradeWeapon(gunName);

        }
        #endregion

        #region Renting and Taking Gun Trial

        /// <summary>
        /// Renting is refused when Level + 4 &lt;= fixedLevel: with fixedLevel 10, Level 6 is
        /// refused and Level 7 may rent, matching the rent button rule in ButtonHideShowManager.
        /// </summary>
        public void OnClickRentitButton()
        {
            if (DataManager.Instance.Gamedata.Level + 4 <= weaponUpgrader.weaponUnlockParameters.fixedLevel)
            {
                MainMenuManager.Instance.popupPanel1.SetSpritePopupValue("You Can't Rent " + SelectedGunName() + " Currently. You have to Upgrade Your Level.", SelectedGunSprite(), true, true, false);
                MainMenuManager.Instance.popupPanel1.OpenPopup(false, true);
            }
            else
            {
                if (DataManager.Instance.Gamedata.Cash >= weaponUpgrader.weaponUnlockParameters.rentPrice)
                {
                    MainMenuManager.Instance.popupPanel1.SetSpritePopupValue("Do you really want to Rent " + SelectedGunName() + " for 1 hour?", SelectedGunSprite(), false, true, false);
                    MainMenuManager.Instance.popupPanel1.OpenPopup(false, true);
                    // The gun goes into both Unlockgun and RentgunsList, so it counts as owned
                    // while rented. Its end time is UtcNow plus rentGunTimeInHours, and it is then
                    // equipped right away through EquipedButtonPressed.
                    MainMenuManager.Instance.popupPanel1.methodAfterYes = () =>
                    {
                        DataManager.Instance.Gamedata.Cash -= weaponUpgrader.weaponUnlockParameters.rentPrice;
                        GunSelectPanelButtons(false, true, false, false, true, false);
                        gunsButtons[selectedBtnNo].gameObject.transform.GetChild(3).gameObject.SetActive(false);
                        DataManager.Instance.Gamedata.Unlockgun.Add(_gunName, true);
                        DataManager.Instance.Gamedata.RentgunsList.Add(_gunName, true);

                        TimerConnection.Instance.UnlockItem(_gunName, DateTime.UtcNow.AddHours(DataManager.Instance.rentGunTimeInHours));
                        RentTimeeText.gameObject.SetActive(true);
                        DataManager.Instance.SaveGameData(false);

                        Ixnenor.MazeMilitia.Gameplaycode.Analytics.LogEventWithParam("RentGun", "gunName", _gunName);

                        RentitAnimation();
                        EquipedButtonPressed();
                    };
                }
                else
                {
                    MainMenuManager.Instance.popupPanel1.SetAtlasPopupValue("Sorry, You Don't Have Enough Cash.",
                    "Popup/MinCash", true, true, false, false, "OK");
                    MainMenuManager.Instance.popupPanel1.OpenPopup(false, true);
                }
            }
        }

        /// <summary>
        /// Pulses the rent text to 1.3 times its scale over 0.2 seconds and back over another 0.2,
        /// and turns on child 0 of the equip button.
        /// </summary>
        void RentitAnimation()
        {
            // animation on rent time text
            LeanTween.scale(RentTimeeText.GetComponent<RectTransform>(), Ixnenor.MazeMilitia.Gameplaycode.Constants.vector3One * 1.3f, 0.2f).setEase(LeanTweenType.easeOutQuad).setOnComplete(
                () =>
                {
                    LeanTween.scale(RentTimeeText.GetComponent<RectTransform>(), Ixnenor.MazeMilitia.Gameplaycode.Constants.vector3One, 0.2f).setEase(LeanTweenType.easeInQuad);
                });

            gunSelectBtn[1].transform.GetChild(0).gameObject.SetActive(true);
        }

        /// <summary>
        /// A completed video loads the trial scene directly; on failure a popup offers to pay
        /// goldRequiredToTakeTrial gold, and paying loads the same scene.
        /// </summary>
        public void OnTakeTrialButtonClicked()
        {
            Ixnenor.MazeMilitia.Gameplaycode.HeyzapAdManager.Instance.ViewRewardBasedVideo(LoadTakeTrialScene, () =>
            {
                MainMenuManager.Instance.popupPanel1.SetPopupForPayBuyEquipButton("Try again later or pay 10 Gold.", "Popup/Gold", true, false, false, true, false, null);
                MainMenuManager.Instance.popupPanel1.OpenPopup(false, true);
                MainMenuManager.Instance.popupPanel1.RegisterPayButton(() =>
                {
                    DataManager.Instance.Gamedata.Gold -= TakeTrial.Instance.goldRequiredToTakeTrial;
                    LoadTakeTrialScene();
                });
            });

        }
        #endregion

        #region Equip , Get and Set Gun

        /// <summary>
        /// Writes the equipped name for the category and saves it. The pre-equipped name is updated
        /// only for guns not in RentgunsList, so it keeps the last non-rented gun equipped in that
        /// category. Any other category text writes nothing but still saves and logs.
        /// </summary>
        public void SetEquipedGun(string catagory)
        {
            if (catagory == "Primary")
            {
                DataManager.Instance.Gamedata.equipedPrimaryGunName = _equipedGunName;
                if (!DataManager.Instance.Gamedata.RentgunsList.Contains(_equipedGunName))
                {
                    DataManager.Instance.Gamedata.preEquipedPrimaryGunName = _equipedGunName;
                }
            }
            else if (catagory == "Secondary")
            {
                DataManager.Instance.Gamedata.equipedSecondaryGunName = _equipedGunName;
                if (!DataManager.Instance.Gamedata.RentgunsList.Contains(_equipedGunName))
                {
                    DataManager.Instance.Gamedata.preEquipedSecondaryGunName = _equipedGunName;
                }
            }

            DataManager.Instance.SaveGameData(false);

            Ixnenor.MazeMilitia.Gameplaycode.Analytics.LogEquippedGun(_equipedGunName, DataManager.Instance.Gamedata.Level);

        }

        /// <summary>
        /// Reads the stored equipped name for the category and moves the marker to its button; if
        /// no button matches, the marker stays where it was, and other category texts leave
        /// _equipedGunName unchanged.
        /// </summary>
        public void GetEquipedGun(string catagory)
        {
            if (catagory == "Primary")
            {
                _equipedGunName = DataManager.Instance.Gamedata.equipedPrimaryGunName;

            }
            else if (catagory == "Secondary")
            {
                _equipedGunName = DataManager.Instance.Gamedata.equipedSecondaryGunName;
            }

            for (int i = 0; i < gunsButtons.Length; i++)
            {
                if (gunsButtons[i].name == _equipedGunName)
                {
                    if (i < 24 || i > 25)
                    {
                        EquipedImageSet(gunsButtons[i]);
                    }
                    else
                    {
                        equipedImage.gameObject.SetActive(false);
                    }

                }
            }
        }

        /// <summary>
        /// The flag is set before the "corridors" scene starts loading.
        /// </summary>
        void LoadTakeTrialScene()
        {
            takeTrailScreenOn = true;
            MainMenuManager.Instance.LoadSceneForGamePlay("corridors", null);
        }
        #endregion

        #region Free Cash Gold
        /// <summary>
        /// Owned guns offer a gold reward and unowned guns a cash reward; isCashGold tells the
        /// invite panel which of the two it is giving.
        /// </summary>
        public void checkGoldCashImage()
        {
            if (DataManager.Instance.Gamedata.Unlockgun.Contains(_gunName))
            {
                inviteCash.gameObject.SetActive(false);
                inviteGold.gameObject.SetActive(true);
                MainMenuManager.Instance.invitFriendGunSelect.isCashGold = false;
                MainMenuManager.Instance.invitFriendGunSelect.cashGoldText.text = "Free Gold";
            }
            else
            {
                inviteCash.gameObject.SetActive(true);
                inviteGold.gameObject.SetActive(false);
                MainMenuManager.Instance.invitFriendGunSelect.isCashGold = true;
                MainMenuManager.Instance.invitFriendGunSelect.cashGoldText.text = "Free Cash";
            }
        }
        /// <summary>
        /// When logged in to Facebook the invite panel opens. Otherwise a rewarded video runs, and
        /// on success the reward type is chosen by ownership at that moment; the currency is
        /// credited and saved only when the player presses OK, since methodAfterOk is set before
        /// the popup opens.
        /// </summary>
        public void FreeCashGoldInviteButton()
        {
            if (Facebook.Unity.FB.IsLoggedIn)
            {
                MainMenuManager.Instance.invitFriendGunSelect.gameObject.SetActive(true);
            }
            else
            {
                Ixnenor.MazeMilitia.Gameplaycode.HeyzapAdManager.Instance.ViewRewardBasedVideo(() =>
                {
                    if (DataManager.Instance.Gamedata.Unlockgun.Contains(_gunName))
                    {
                        MainMenuManager.Instance.popupPanel1.methodAfterOk = () =>
                        {
                            DataManager.Instance.Gamedata.Gold = DataManager.Instance.Gamedata.Gold + DataManager.Instance.watchVideoGold;
                            DataManager.Instance.SaveGameData(false);

                            MainMenuManager.Instance.goldAnim.StartAnimation();
                        };
                        MainMenuManager.Instance.popupPanel1.SetAtlasPopupValue("You got " + DataManager.Instance.watchVideoGold + " gold.",
                           "Popup/Gold", true, true, false, true, "OK");
                        MainMenuManager.Instance.popupPanel1.OpenPopup(false, true);
                    }
                    else
                    {
                        MainMenuManager.Instance.popupPanel1.methodAfterOk = () =>
                       {
                           DataManager.Instance.Gamedata.Cash = DataManager.Instance.Gamedata.Cash + DataManager.Instance.watchVideoCash;
                           DataManager.Instance.SaveGameData(false);

                           MainMenuManager.Instance.cashAnim.StartAnimation();
                       };
                        MainMenuManager.Instance.popupPanel1.SetAtlasPopupValue("You got " + DataManager.Instance.watchVideoCash + " cash.",
                        "Popup/MinCash", true, true, false, true, "OK");
                        MainMenuManager.Instance.popupPanel1.OpenPopup(false, true);

                    }

                }, null);
            }
        }
        #endregion

    }
}
