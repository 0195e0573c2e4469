/*
 * Runs the player profile screen: identity, level medal, unlocked guns, and a switch between
 * statistics and achievements panels. On enable it fills name, id and picture according to
 * Facebook login. It shows only the guns listed as unlocked by moving the others into a hidden
 * holder, and loads the medal atlas for the player's level; on disable it undoes both. Name
 * editing writes to the saved profile and refreshes the screen. Login and logout first check the
 * network, and logout is confirmed through the shared popup panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.ixnenor.mazemilitia;
using Facebook.Unity;
using Ixnenor.MazeMilitia.Gameplaycode;
using UnityEngine;
using UnityEngine.UI;


namespace torrelio.ui.mazemilitia
{
    public class ProfileScript : MonoBehaviour
    {
        public int idLength = 5;

        [Header("Arrays")]
        public GameObject[] ProfilePanel;
        public Button[] Buttons;

        [Header("References")]
        public ScrollRect UnlockGunSlider;
        public List<Transform> templockedguns = new List<Transform>();
        public GameObject lockedGunStor;
        public Button logOutButton, editButton;
        public RawImage picture;
        public Image medalImage;
        public Text PlayerName, levelNo;
        public InputField editBox;
        public Text playerIdText;
        Atlas medalSpritesAtlas;
        bool statistics = false, achivement = false;

        public bool allowRankedRequest;

        void OnEnable()
        {
            allowRankedRequest = true;
            StartSetData();
            templockedguns.Clear();
            // Children whose names appear in the unlocked list are shown at full scale; the rest
            // are collected to be moved out of the slider.
            for (int i = 0; i < UnlockGunSlider.content.childCount; i++)
            {
                if (DataManager.Instance.Gamedata.Unlockgun.Contains(UnlockGunSlider.content.GetChild(i).name))
                {
                    UnlockGunSlider.content.GetChild(i).gameObject.transform.localScale = Constants.vector3One;
                    UnlockGunSlider.content.GetChild(i).gameObject.SetActive(true);
                }
                else
                    templockedguns.Add(UnlockGunSlider.content.GetChild(i));
            }

            for (int i = 0; i < templockedguns.Count; i++)
            {
                templockedguns[i].gameObject.SetActive(false);
                // Moving locked guns to the holder takes them out of the slider's content.
                // OnDisable moves them back so the next enable sees the full set again.
                templockedguns[i].SetParent(lockedGunStor.transform, false);
            }


            // The atlas path is built from the level's medal atlas name, and the sprite inside it
            // is named by the level number itself.
            medalSpritesAtlas = AtlasManager.Instance.LoadAtlasAtPath("GUI/Medal/" + MainMenuManager.Instance.GetMedalAtlasName(DataManager.Instance.Gamedata.Level));
            medalSpritesAtlas.AssignSprite(medalImage, DataManager.Instance.Gamedata.Level.ToString());
            levelNo.text = "LEVEL " + DataManager.Instance.Gamedata.Level;


            ActionOnUserLoggedIn();

            UnlockGunSlider.gameObject.SetActive(true);
        }

        void OnDisable()
        {
            AtlasManager.Instance.RemoveAtlas("GUI/Medal/" + MainMenuManager.Instance.GetMedalAtlasName(DataManager.Instance.Gamedata.Level));
            templockedguns.Clear();
            if (lockedGunStor.transform.childCount != 0)
            {
                for (int i = 0; i < lockedGunStor.transform.childCount; i++)
                {
                    templockedguns.Add(lockedGunStor.transform.GetChild(i));
                }
                for (int i = 0; i < templockedguns.Count; i++)
                {
                    templockedguns[i].gameObject.SetActive(false);
                    // Returned guns stay inactive; OnEnable decides again which of them are shown.
                    templockedguns[i].SetParent(UnlockGunSlider.content.transform, false);
                }
            }
            UnlockGunSlider.gameObject.SetActive(false);
        }

        public void UserLoggedIn()
        {
            gameObject.SetActive(false);
            ActionOnUserLoggedIn();
        }
        public void ActionOnUserLoggedIn()
        {
            if (FB.IsLoggedIn)
                logOutButton.gameObject.SetActive(true);
            else
                logOutButton.gameObject.SetActive(false);
        }

        public void StartSetData()
        {
            string uid;
            if (FB.IsLoggedIn)
            {
                uid = UserProfileInfo.UID;
                // Falls back to the guest picture when no profile picture is set.
                picture.texture = UserProfileInfo.ProfilePicture ?? UserProfileInfo.GuestPicture;

            }
            else
            {
                uid = "Soldier";
                picture.texture = UserProfileInfo.GuestPicture;
            }

            if (!string.IsNullOrEmpty(uid))
                playerIdText.text = uid;

            // Split(null) splits on white space, so a saved name "Alpha Bravo" shows only "Alpha".
            var names = DataManager.Instance.Gamedata.playerProfile.playerName.Split(null);
            PlayerName.text = "" + names[0];
            // Selects the statistics view, doing nothing if it is already selected.
            OnStatisticsButtonPressed();
        }

        public void OnEditButtonClicked()
        {
            editBox.gameObject.SetActive(true);
            editBox.text = PlayerName.text;
            editBox.Select();
            PlayerName.gameObject.SetActive(false);
            editButton.interactable = false;
        }
        public void OnUpdateUserDisaplyName()
        {
            editBox.gameObject.SetActive(false);
            editButton.interactable = true;
            PlayerName.gameObject.SetActive(true);
            // An empty entry keeps the old name. A non-empty one is saved, pushed to the menu
            // heading and shown again through StartSetData, which keeps only its first word.
            if (!string.IsNullOrEmpty(editBox.text))
            {
                DataManager.Instance.Gamedata.playerProfile.playerName = editBox.text;
                PlayerName.text = editBox.text;
                MainMenuManager.Instance.mainMenuHeading.SetTextInUI(DataManager.Instance.Gamedata.playerProfile.playerName);
                DataManager.Instance.SaveGameData(false);
                StartSetData();
            }
        }

        public void OnStatisticsButtonPressed()
        {
            // The two flags make a repeated press do nothing; ProfilePanel index 0 is statistics
            // and 1 is achievements.
            if (!statistics)
            {
                statistics = true;
                achivement = false;
                PanelHideandShowMethod(true, false);
                ButtonInteractableMethod(false, true, true, false);
            }
        }

        public void OnAchievementsButtonPressed()
        {
            if (!achivement)
            {
                achivement = true;
                statistics = false;
                PanelHideandShowMethod(false, true);
                ButtonInteractableMethod(true, false, false, true);
            }
        }

        public void PanelHideandShowMethod(bool statistics, bool achievements)
        {
            ProfilePanel[0].SetActive(statistics);
            ProfilePanel[1].SetActive(achievements);
        }

        /// <summary>
        /// Buttons 0 and 1 are the plain tabs and 2 and 3 their hover forms. Selecting statistics
        /// shows plain achievements with hover statistics, and selecting achievements does the
        /// reverse.
        /// </summary>
        public void ButtonInteractableMethod(bool statistics, bool achievements, bool statistics_hover, bool achievements_hover)
        {
            Buttons[0].gameObject.SetActive(statistics);
            Buttons[1].gameObject.SetActive(achievements);
            Buttons[2].gameObject.SetActive(statistics_hover);
            Buttons[3].gameObject.SetActive(achievements_hover);
        }

        public void FBConnectButtonPressed()
        {
            if (InternetConnectionChecker.IsDeviceConnectedToNetwork())
            {
                // Once the loading screen finishes, the menu and its heading are hidden and
                // Facebook initialisation starts.
                StartScreenUIManager.Instance.EnableLoadingScreen(true, null, endAction: () =>
                {
                    MainMenuManager.Instance.DisableInUi();
                    MainMenuManager.Instance.mainMenuHeading.gameObject.SetActive(false);
                    MyFB.Instance.FbInit(true);
                });
            }
            else
                StartGameUI.Instance.ShowInternetPopup();
        }
        public void OnLogOutButtonPressed()
        {
            if (InternetConnectionChecker.IsDeviceConnectedToNetwork())
            {
                // A Yes/No popup with no image and Yes on the left.
                MainMenuManager.Instance.popupPanel1.SetAtlasPopupValue("Do you really want to LogOut ?", null, false, false, true);
                MainMenuManager.Instance.popupPanel1.OpenPopup();
                // Runs only on Yes, and the popup clears it when it closes.
                MainMenuManager.Instance.popupPanel1.methodAfterYes = () =>
                {
                    DebugHelper.Log("Profile mathi Logout click thayu");
                    MyFB.Instance.OnFBLogout(() =>
                    {
                        DebugHelper.Log("FB Logout thai gayu have panel badal");
                        gameObject.SetActive(false);
                        // After logout, an open Photon connection is disconnected; otherwise
                        // MainMenuManager.Trahimam is called.
                        if (PhotonNetwork.connected)
                            NetworkManager.Instance.DisconnectPhoton();
                        else
                            MainMenuManager.Instance.Trahimam();
                    });
                };
            }
            else
                StartGameUI.Instance.ShowInternetPopup();
        }
    }
}
