/*
 * Drives the equipment screen: the medkit count and purchase, the equipped gun pictures, and the
 * character selection with its 3D preview. On enable it loads the gun-select atlas, selects and
 * marks the equipped character, fades out the loading screen, and fills the gun and item counts.
 * Character selection keeps the previewed name, the preview instance and the index of its button
 * in fields. The buy and equip buttons read those fields, so PlayerSelectButton must have run
 * before either is pressed. Cash, unlocks and equipped items are read from and saved to
 * DataManager's game data.
 */
using UnityEngine;
using UnityEngine.UI;
using Ixnenor.MazeMilitia.Gameplaycode;
using System;


namespace torrelio.ui.mazemilitia
{
    public class Equipments : MonoBehaviour
    {
        [Header("Arrays")]
        public GameObject medkitPopup;
        /// <summary>
        /// Slot 0 shows the medkit count and slot i + 1 shows the ammo of weaponUpgrader entry i,
        /// so the array needs one more entry than the upgrader list.
        /// </summary>
        public Text[] equipmentTexts;

        [Header("References")]
        public Image primaryGunImage;
        public Image secondaryGunImage;
        public Image equipeIcon;
        public Image glowImage;
        public Text MedkitValueText;
        public Text primaryGunName;
        public Text secondaryGunName;

        [Header("Player Select Screen")]
        public Text[] playerNameNInformation;
        public Button[] PlayerButtons;
        public Button buyButton;
        public Button equipedButton;

        /// <summary>
        /// Index in PlayerButtons of the character last selected; the buy and equip handlers use it
        /// to find that button.
        /// </summary>
        int _plyrBtnNo;

        /// <summary>
        /// Name of the previewed character; a null value forces the next PlayerSelectButton call to
        /// rebuild the selection.
        /// </summary>
        string _playerName;
        GameObject _player;
        Atlas gunSelectAtlas;
        GameObject playerPrefab;

        static Action awe;


        void OnEnable()
        {
            Analytics.LogScreenView("Equipment");
            gunSelectAtlas = AtlasManager.Instance.LoadAtlasAtPath("GUI/GunSelectCommonUi");
            // The atlas must be loaded first, because PlayerSelectButton assigns button
            // backgrounds from it.
            PlayerSelectButton(DataManager.Instance.Gamedata.equipedPlayerName);
            GetEquipedPlayer();
            StartScreenUIManager.Instance.EnableLoadingScreen(false, null, 0.5f, 1f, () => { });
            GunInfoSet();

            MedkitValueText.text = "x " + DataManager.Instance.Gamedata.MedKit;

            equipmentTexts[0].text = "x " + DataManager.Instance.Gamedata.MedKit;
            for (int i = 0; i < MainMenuManager.Instance.weaponUpgrader.Count; i++)
                equipmentTexts[i + 1].text = "x " + MainMenuManager.Instance.weaponUpgrader[i].ammo;
        }

        void OnDisable()
        {
            AtlasManager.Instance.RemoveAtlas("GUI/GunSelectCommonUi");

            // Expects at least five player buttons; the parent of the fifth is switched back on
            // whenever the screen closes.
            PlayerButtons[4].transform.parent.gameObject.SetActive(true);
            medkitPopup.SetActive(false); 
        }
        public void DisableInUi()
        {
            // The preview is destroyed before the object is disabled; OnDisable then releases the
            // atlas, and the gun sprites are unloaded last.
            DestroyPlayerOnEqipmentScreen();
            gameObject.SetActive(false);
            MainMenuManager.Instance.UnloadResourceImages(primaryGunImage, secondaryGunImage);
        }

        public void EnableInUi()
        {
            if (!MainMenuManager.Instance.mainMenuHeading.gameObject.activeInHierarchy)
            {
                MainMenuManager.Instance.mainMenuHeading.gameObject.SetActive(true);
            }
            MainMenuManager.Instance.BackgroundManager(1);
            MainMenuManager.Instance.mainmenuPanels[1].SetActive(true);
            MainMenuManager.Instance.mainMenuHeading.Backbuttons.gameObject.SetActive(true);
            // The back button is pointed back at the main menu, so leaving this screen closes it
            // and brings the main menu back.
            MainMenuManager.Instance.SetBackButtonPressEvent(() =>
            {
                DisableInUi();
                MainMenuManager.Instance.EnableInUi();
            });

            this.gameObject.SetActive(true);
        }

        void GlowImageSet(Button btnName)
        {
            // The glow is moved under the selected button and centred on it, so only one button
            // shows it at a time.
            glowImage.transform.SetParent(btnName.transform);
            glowImage.transform.localPosition = Vector3.zero;
            glowImage.rectTransform.pivot = Vector2.one * 0.5f;
            glowImage.gameObject.SetActive(true);
        }

        void EquipedImageSet(Button btnName)
        {
            equipeIcon.transform.SetParent(btnName.transform);
            // The equipped icon is also moved rather than copied, so it marks only the last button
            // passed in.
            equipeIcon.transform.localPosition = new Vector3(39, 39, 0);
            equipeIcon.gameObject.SetActive(true);
        }
        void GunInfoSet()
        {
            string primaryGun = DataManager.Instance.Gamedata.equipedPrimaryGunName;

            string secondaryGun = DataManager.Instance.Gamedata.equipedSecondaryGunName;

            // Both names must be set; if either is null, the pictures and captions stay as they
            // were.
            if ((primaryGun != null) && (secondaryGun != null))
            {
                MainMenuManager.Instance.LoadSprite(primaryGunImage, "GunImage/" + primaryGun);
                MainMenuManager.Instance.LoadSprite(secondaryGunImage, "GunImage/" + secondaryGun);

                primaryGunName.text = ("" + primaryGun);
                secondaryGunName.text = ("" + secondaryGun);
            }
        }

        public void PrimaryWeaponShow()
        {
            Analytics.LogEquipmentScreenItemClick("PrimaryGunButton");
            MainMenuManager.Instance.gunSelectPanel.OnClickPrimaryButton();

            // Leaving the gun panel with back reopens this screen and closes the gun panel.
            MainMenuManager.Instance.SetBackButtonPressEvent(() =>
            {
                EnableInUi();
                MainMenuManager.Instance.gunSelectPanel.DisableInUi();
            }, true);
        }
        public void SecondaryWeaponShow()
        {
            Analytics.LogEquipmentScreenItemClick("SecondaryGunButton");
            MainMenuManager.Instance.gunSelectPanel.OnClickSecondaryButton();

            MainMenuManager.Instance.SetBackButtonPressEvent(() =>
            {
                EnableInUi();
                MainMenuManager.Instance.gunSelectPanel.DisableInUi();
            }, true);
        }

        public void ExplosiveShow()
        {
            Analytics.LogEquipmentScreenItemClick("ExplosiveButton");

            MainMenuManager.Instance.gunSelectPanel.OnClickExplosiveButton();

            MainMenuManager.Instance.SetBackButtonPressEvent(() =>
            {
                EnableInUi();
                MainMenuManager.Instance.gunSelectPanel.DisableInUi();
            }, true
          );
        }

        public void MedKitShow()
        {
            Analytics.LogEquipmentScreenItemClick("MedkitButton");
            MainMenuManager.Instance.PanelScaleOne(medkitPopup.transform.GetChild(0).gameObject);
        }

        public void OnClickBuyMedKitButton()
        {
            if (DataManager.Instance.Gamedata.Cash >= DataManager.Instance.medkitPrice)
            {
                // Cash and count change at once, but the labels and the save run only after the
                // 0.05 second grow tween finishes, followed by a shrink back to normal size.
                DataManager.Instance.Gamedata.Cash -= DataManager.Instance.medkitPrice;
                DataManager.Instance.Gamedata.MedKit++;

                LeanTween.scale(MedkitValueText.gameObject, Vector3.one * 1.4f, 0.05f).setOnComplete(() =>
                {
                    MedkitValueText.text = ("x " + DataManager.Instance.Gamedata.MedKit);
                    equipmentTexts[0].text = "x " + DataManager.Instance.Gamedata.MedKit;

                    DataManager.Instance.SaveGameData();

                    LeanTween.scale(MedkitValueText.gameObject, Vector3.one, 0.05f);
                });
            }
            else
            {
                MainMenuManager.Instance.popupPanel1.SetAtlasPopupValue(
                    "Sorry, You Don't Have Enough Cash.",
                    "Popup/MinCash",
                    true,
                    true,
                    false,
                    false,
                    "OK");
                MainMenuManager.Instance.popupPanel1.OpenPopup(false, true);
            }
        }


        // PLAYER SELECTION SCREEN;;;;;;;;; below
        public void DestroyPlayerOnEqipmentScreen()
        {
            // Clearing the name as well makes the next PlayerSelectButton call rebuild the preview
            // even for the same character.
            if (_player != null)
            {
                Destroy(_player);
                _player = null;
                _playerName = null;
            }
        }

        public void InstantiatePlayer(string playerName)
        {
           
            if (_player == null)
            {
                // The same prefab is loaded for every character name; PlayerSelectButton
                // configures it afterwards with Initialize. An existing preview is reused.
                playerPrefab = Resources.Load<GameObject>("Players/StandardOutfit");

                _player = Instantiate(playerPrefab);
            }
        }

        public void PlayerSelectButton(string playerName)
        { 
            // Selecting the character already shown skips the rebuild and only refreshes the buy
            // and equip buttons.
            if (_playerName != playerName)
            {
                InstantiatePlayer(playerName);
                if (_player != null)
                { 
                    _player.GetComponent<PlayerConfig>().Initialize(playerName); 
                }
                for (int i = 0; i < PlayerButtons.Length; i++)
                {
                    // Button names must match character names exactly. The matching button gets
                    // the hover background and the glow, and its index is kept for buy and equip.
                    if (PlayerButtons[i].name == playerName)
                    {
                        gunSelectAtlas.AssignSprite(PlayerButtons[i].image, "hoverBG");
                        _plyrBtnNo = i;
                        GlowImageSet(PlayerButtons[i]);
                    }
                    else
                    {
                        gunSelectAtlas.AssignSprite(PlayerButtons[i].image, "normalBG");
                    }

                    // Child 1 of each button is its lock overlay, shown while the character is not
                    // in the unlock list.
                    if (DataManager.Instance.Gamedata.Unlockplayer.Contains(PlayerButtons[i].name))
                    {
                        PlayerButtons[i].transform.GetChild(1).gameObject.SetActive(false);
                    }
                    else
                    {
                        PlayerButtons[i].transform.GetChild(1).gameObject.SetActive(true);
                    }
                }



                playerNameNInformation[0].text = playerName;
                _playerName = playerName;
            }

            ButtonHideShowManager();
        }

        public void ButtonHideShowManager()
        {
            // Not unlocked shows only Buy; unlocked and equipped shows neither; unlocked but not
            // equipped shows only Equip.
            if (DataManager.Instance.Gamedata.Unlockplayer.Contains(_playerName))
            {
                if (_playerName == DataManager.Instance.Gamedata.equipedPlayerName)
                {
                    PlayerSelectBtn(false, false); 
                }
                else
                { 
                    PlayerSelectBtn(false, true);
                }
            }
            else
            {
                PlayerSelectBtn(true, false);  
            }
        }

        public void PlayerSelectBtn(bool _buyButton, bool _equipButton)
        { 
            buyButton.gameObject.SetActive(_buyButton);
            equipedButton.gameObject.SetActive(_equipButton);
        }

        public void GunInformationButton(string playerInfoText)
        {
            playerNameNInformation[1].text = playerInfoText;
        }

        public void EquipedButtonPressed()
        { 
            EquipedImageSet(PlayerButtons[_plyrBtnNo]); 
            // Uses the selection fields, so the equipped character is whichever was last selected.
            DataManager.Instance.Gamedata.equipedPlayerName = _playerName;
            DataManager.Instance.SaveGameData(); 
            equipedButton.gameObject.SetActive(false);
        }

        public void GetEquipedPlayer()
        {
            for (int i = 0; i < PlayerButtons.Length; i++)
            {
                if (PlayerButtons[i].name == DataManager.Instance.Gamedata.equipedPlayerName)
                {
                    EquipedImageSet(PlayerButtons[i]);
                }
            }
        }

        public void OnPressedBuyPlayerButton()
        {
            Analytics.LogEquipmentScreenItemClick("PlayerBuyButton");
            // A character costs a fixed 50000 cash; the amount is checked here and deducted only
            // when the popup's yes action runs.
            if (DataManager.Instance.Gamedata.Cash >= 50000)
            {
                // Child 0 of the selected button holds the portrait shown in the confirmation
                // popup.
                Sprite buySprite = PlayerButtons[_plyrBtnNo].transform.GetChild(0).GetComponent<Image>().sprite;

                MainMenuManager.Instance.popupPanel1.SetSpritePopupValue(
                    "Do you really want to buy " + _playerName + " ?",
                    buySprite,
                    false,
                    true,
                    false);
                MainMenuManager.Instance.popupPanel1.OpenPopup(false, true);

                buySprite = null;

                MainMenuManager.Instance.popupPanel1.methodAfterYes = () =>
                    {
                        // The highlight time is set to 5 only while PlayerBuyTime runs and then
                        // restored, so the longer highlight applies just to this purchase.
                        float playerHighlightTime = DataManager.Instance.playerHighlightTime;
                        DataManager.Instance.playerHighlightTime = 5f;
                        _player.GetComponent<PlayerHighlighter>().PlayerBuyTime();
                        DataManager.Instance.Gamedata.Cash -= 50000;
                        DataManager.Instance.Gamedata.Unlockplayer.Add(_playerName, true);
                        PlayerSelectBtn(false, true);
                        PlayerButtons[_plyrBtnNo].transform.GetChild(1).gameObject.SetActive(false);
                        DataManager.Instance.playerHighlightTime = playerHighlightTime;
                        DataManager.Instance.SaveGameData();
                    };
            }
            else
            {
                MainMenuManager.Instance.popupPanel1.SetAtlasPopupValue(
                    "Sorry, You Don't Have Enough Cash.",
                    "Popup/MinCash",
                    true,
                    true,
                    false,
                       false,
                       "OK"
             );
                MainMenuManager.Instance.popupPanel1.OpenPopup(false, true);
            }
        }

    }
}
