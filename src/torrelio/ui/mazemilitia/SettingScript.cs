/*
 * Shows and edits the player's settings panel: OnEnable copies sensitivity, music volume, sound,
 * hand mode and auto-fire from DataManager's gameSettings into private fields and the UI, and the
 * Unity-wired handlers toggle or step those fields, updating checkbox images, sliders and labels.
 * Toggles and the music step write straight back into gameSettings, while sensitivity is copied
 * from its slider, the data saved and the region applied only when the panel is disabled. The
 * region dropdown maps cloud region codes to option indices and tags the automatically chosen
 * region with a " [Recommended]" suffix, which is stripped before option text is used as a region.
 */
using System;
using System.Linq;
using torrelio.ui.mazemilitia;
using MovementEffects;
using UnityEngine;
using UnityEngine.UI;
using Ixnenor.MazeMilitia.Gameplaycode;

namespace torrelio.ui.mazemilitia {
    public class SettingScript : MonoBehaviour
    {
        /// <summary>
        /// Images come in on/off pairs: 0 and 1 for sound on and off, 2 and 3 for left and right
        /// hand, 4 and 5 for auto-fire on and off; the handlers show exactly one of each pair.
        /// </summary>
        public Image[] checkBoxSprites;
        /// <summary>
        /// Index 0 is rotation sensitivity and index 1 is music volume, in both this array and
        /// sliderValueText.
        /// </summary>
        public Slider[] SettingSliders;
        public Text[] sliderValueText;
        public Image background;
        public Dropdown regionSelectDropdown;

        private bool _soundValue;
        private bool _leftHandValue;
        private float _rotationSensitivity;
        private float _musicValue;
        private bool _autoFire;
        
        /// <summary>
        /// Raised by AutoFirePressed with the new value, after gameSettings has been updated.
        /// </summary>
        public Action<bool> autoFirePropertyChanged;

        public void OnAutoFirePropertyChanged(bool on)
        {
            if (autoFirePropertyChanged != null)
                autoFirePropertyChanged(on);
        }
        void OnEnable()
        {
            _rotationSensitivity = DataManager.Instance.Gamedata.gameSettings.mouseSensitivity;
            _musicValue = (int)DataManager.Instance.Gamedata.gameSettings.musicVolume;
            _soundValue= DataManager.Instance.Gamedata.gameSettings.sfxOn;
            _leftHandValue = DataManager.Instance.Gamedata.gameSettings.leftHandControls;
            _autoFire = DataManager.Instance.Gamedata.gameSettings.autoFire;

            SettingSliders[0].value = _rotationSensitivity;
            // Labels read out of ten, e.g. a sensitivity of 7 shows " 7/10".
            sliderValueText[0].text = " " + _rotationSensitivity + "/10";

            SettingSliders[1].value = _musicValue;
            sliderValueText[1].text = " " + _musicValue + "/10";
            
            SelectRegionFromDataBase();

            // The region can be changed only while not connected through Photon and while no UNet
            // server or client is running; otherwise its whole row is hidden.
            regionSelectDropdown.transform.parent.gameObject.SetActive(!PhotonNetwork.connected &&
                !UnityEngine.Networking.NetworkServer.active && !UnityEngine.Networking.NetworkClient.active);

            if (_soundValue)
            {
                //sound on
                 checkBoxSprites[0].gameObject.SetActive(true);
                 checkBoxSprites[1].gameObject.SetActive(false);
                
            }
            else
            {
                //sound off
                checkBoxSprites[1].gameObject.SetActive(true);
                checkBoxSprites[0].gameObject.SetActive(false);
            }

            if (_leftHandValue)
            {
                //left hand mode is on
                checkBoxSprites[2].gameObject.SetActive(true);
                checkBoxSprites[3].gameObject.SetActive(false);
            }
            else
            {
                //right hand mode is on
                checkBoxSprites[3].gameObject.SetActive(true);
                checkBoxSprites[2].gameObject.SetActive(false);
            }

            if (_autoFire)
            {
                checkBoxSprites[4].gameObject.SetActive(true);
                checkBoxSprites[5].gameObject.SetActive(false);
            }
            else
            {
                checkBoxSprites[5].gameObject.SetActive(true);
                checkBoxSprites[4].gameObject.SetActive(false);
            }
        }

        void OnDisable()
        {
            // Sensitivity is read from the slider, since RotationSensitivitySlider updates only
            // the slider and label, not gameSettings.
            DataManager.Instance.Gamedata.gameSettings.mouseSensitivity = SettingSliders[0].value;
            DataManager.Instance.SaveGameData(false);
            
            background.gameObject.SetActive(false);
            // Applies whatever region the dropdown shows each time the panel closes, even if it
            // was not changed.
            OnRegionSelect();
        }
        
        //Called From Unity
        public void SoundOnOffPressed()
        {
            if (_soundValue == false)
            {
                //sound configure to on
                checkBoxSprites[0].gameObject.SetActive(true);
                checkBoxSprites[1].gameObject.SetActive(false);

                _soundValue = true;

            }
            else
            {
                //sound configure to off
                checkBoxSprites[1].gameObject.SetActive(true);
                checkBoxSprites[0].gameObject.SetActive(false);

                _soundValue = false;
            }
            bool soundValue = _soundValue;
                
            // Passes the new on/off value, as SetAudioSettings does with sfxOn at startup.
            AudioManager.Instance.MuteCategory("SFX", soundValue);
            DataManager.Instance.Gamedata.gameSettings.sfxOn = _soundValue;
        }

        //Called From Unity
        public void LeftHandModePressed()
        {
            if (_leftHandValue == false)
            {
                //left hand mode is on
                checkBoxSprites[2].gameObject.SetActive(true);
                checkBoxSprites[3].gameObject.SetActive(false);

                _leftHandValue = true;

            }
            else
            {
                //right hand mode is on
                checkBoxSprites[3].gameObject.SetActive(true);
                checkBoxSprites[2].gameObject.SetActive(false);

                _leftHandValue = false;
            }
            DataManager.Instance.Gamedata.gameSettings.leftHandControls = _leftHandValue;
        }

        //Called From Unity
        public void AutoFirePressed()
        {
            if (_autoFire == false)
            {
                checkBoxSprites[4].gameObject.SetActive(true);
                checkBoxSprites[5].gameObject.SetActive(false);

                _autoFire = true;

            }
            else
            {
                checkBoxSprites[5].gameObject.SetActive(true);
                checkBoxSprites[4].gameObject.SetActive(false);

                _autoFire = false;
            }
            DataManager.Instance.Gamedata.gameSettings.autoFire = _autoFire;
            OnAutoFirePropertyChanged(_autoFire);
        }

        public void OnRegionSelect()
        {
            // Strips the suffix so the plain option text is passed to SetCloudRegion.
            DataManager.Instance.SetCloudRegion(regionSelectDropdown.options[regionSelectDropdown.value].text.Replace(" [Recommended]", string.Empty));
        }

        public void SelectRegionFromDataBase()
        {
            regionSelectDropdown.value = GetIndexFromRegion(DataManager.Instance.Gamedata.gameSettings.regionCode);
            HighlightBestRegion();
            // Refreshes the caption after the highlight step has changed the option texts.
            regionSelectDropdown.RefreshShownValue();
        }

        /// <summary>
        /// asia maps to option 0, eu and us both map to option 1, and any other code falls back to
        /// 0, so the dropdown needs at least two options.
        /// </summary>
        int GetIndexFromRegion(CloudRegionCode regioncode)
        {
            switch (regioncode)
            {
                case CloudRegionCode.asia:
                    return 0;
                case CloudRegionCode.eu:
                case CloudRegionCode.us:
                    return 1;
                default:
                    return 0;
            }
        }

        public string GetRegionName(CloudRegionCode regionCode)
        {
            int index = GetIndexFromRegion(regionCode);
            string region = regionSelectDropdown.options[index].text;
            region = region.Replace(" [Recommended]", string.Empty);
            return region;
        }

        public void HighlightBestRegion()
        {
            for (int k = 0; k < regionSelectDropdown.options.Count; k++)
                regionSelectDropdown.options[k].text = regionSelectDropdown.options[k].text.Replace(" [Recommended]", string.Empty);

            // The tag is cleared from all options first, so it appears on one option only; with an
            // automatic region of eu, option 1 gets the suffix.
            regionSelectDropdown.options[GetIndexFromRegion(DataManager.Instance.GetAutomaticRegion())].text += " [Recommended]";
        }

        //Called From Unity
        public void SaveButtonPressed()
        {
            // Closing the panel triggers OnDisable, which does the saving.
            gameObject.SetActive(false);
        }

        //Called From Unity
        public void SoundSlider(int Values)
        {
            // A negative stored volume leaves this button inert; otherwise the value stays within
            // 0 and the slider maximum.
            if (_musicValue >= 0)
            {
                _musicValue = _musicValue + Values;

                if (_musicValue > SettingSliders[1].maxValue)
                {
                    // Clamp example: volume 9 plus a step of 2 with maxValue 10 gives 10, shown as
                    // " 10/10" and applied as 1.0.
                    _musicValue = (int)SettingSliders[1].maxValue;
                }
                if (_musicValue < 0)
                {
                    _musicValue = 0;
                }

                SettingSliders[1].value = _musicValue;
                sliderValueText[1].text = " " + _musicValue + "/10";

                // The category volume is the step value divided by 10, e.g. 4 becomes 0.4.
                AudioManager.Instance.SetCategoryVolume("Music", _musicValue / 10f);
                DataManager.Instance.Gamedata.gameSettings.musicVolume = (int)_musicValue;
            }

        }

        //Called From Unity
        public void RotationSensitivitySlider(int Values)
        {
            // Same clamping as the music step, but the result stays in the slider until OnDisable
            // copies it into gameSettings.
            if (_rotationSensitivity >= 0)
            {
                _rotationSensitivity = _rotationSensitivity + Values;

                if (_rotationSensitivity > SettingSliders[0].maxValue)
                {
                    _rotationSensitivity = (int)SettingSliders[0].maxValue;
                }

                if (_rotationSensitivity < 0)
                {
                    _rotationSensitivity = 0;
                }

                SettingSliders[0].value = _rotationSensitivity;
                sliderValueText[0].text = " " + _rotationSensitivity + "/10";
            }
        }

        //called from unity
        public void OnAboutUsButtonClick()
        {
            // Shows the about panel background; OnDisable hides it again.
            background.gameObject.SetActive(true);
        }

        public void FacebookButtonClicked()
        {
            // Opens the page in the browser and logs the click under a fixed item name; the three
            // handlers below do the same for other pages.
            Application.OpenURL("https://facebook.example/gamepage/");
            Ixnenor.MazeMilitia.Gameplaycode.Analytics.LogFeedItemClick("FacebookPage");
        }

        public void InstagramButtonCalled()
        {
            Application.OpenURL("https://instagram.example/gamepage/");
            Ixnenor.MazeMilitia.Gameplaycode.Analytics.LogFeedItemClick("InstagramPage");
        }

        public void GameWebsiteButtonClicked()
        {
            Application.OpenURL("https://www.gamepage.example");
            Ixnenor.MazeMilitia.Gameplaycode.Analytics.LogFeedItemClick("GameWebsite");
        }

        public void YoutubeChannelButtonClicked()
        {
            Application.OpenURL("https://youtube.example/channel/gamepage");
            Ixnenor.MazeMilitia.Gameplaycode.Analytics.LogFeedItemClick("YoutubeChannel");
        }
    }
}
