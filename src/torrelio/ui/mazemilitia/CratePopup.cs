/*
 * Plays the crate-opening sequence of a reward popup and handles its buttons. Activating the
 * object through SetTextMessage or SetSpriteMessage triggers OnEnable, which loads four frame
 * sprites for openCrateColor and starts a chain: frame flip, scale pulse, crate move, then popup
 * move and scale, then a flash. OnDisable cancels the stored move tweens, resets positions and
 * scales, and releases the same four sprites by the same color. So openCrateColor must not change
 * while the popup is shown.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MovementEffects;
using UnityEngine.UI;


using Ixnenor.MazeMilitia.Gameplaycode;

namespace torrelio.ui.mazemilitia
{
    public class CratePopup : MonoBehaviour
    {
        [Header("Current Values")]
        [Space]
        public Vector3 startPositionCrate;
        public Vector3 startPositionPopup;

        [Header("Destination Values")]
        [Space]
        public Vector3 destinationValueCrate;
        public Vector3 destinationValuePopup;

        public float crateDestinationTime = 1.0f;
        public float alphaZeroToOneTime = 1.0f;
        public float popupDestinationTime = 1.0f;
        [Space]
        [Header("All Animation Time Manager")]
        public float scalingTime;
        public UnityEngine.UI.Image[] popupImages;
        public UnityEngine.UI.Image popupBG;
        public UnityEngine.UI.Image giftImage;
        public UnityEngine.UI.Image crateImage;
        public UnityEngine.UI.Text textMessage;
        public string openCrateColor;
        string giftGunName;
        [Space]
        public List<Sprite> crateSprite;

        /// <summary>
        /// Handles of the running move tweens, kept so OnDisable can cancel them; each is set to
        /// null in its own completion callback.
        /// </summary>
        LTDescr _movecratedestinationLTDescr;
        LTDescr _movepopupdestinationLTDescr;

        void OnEnable()
        {
            // Frames are appended, and the animation reads indices 0 to 3, which match these four
            // only because OnDisable clears the list.
            for (int i = 1; i <= 4; i++)
            {
                crateSprite.Add(SpriteManager.Instance.LoadSpriteAtPath("CrateUi/" + openCrateColor + i));
            }
            crateImage.sprite = crateSprite[0];
            Timing.RunCoroutine(StartCrateAnimation());
        }

        void OnDisable()
        {
            // Hides the gift icon and hands its sprite back to MainMenuManager, which loaded it in
            // SetTextMessage.
            giftImage.transform.localScale =Constants.vector3Zero;
			MainMenuManager.Instance.UnloadResourceImage(giftImage);

            if (_movecratedestinationLTDescr != null)
            {
                LeanTween.cancel(_movecratedestinationLTDescr.uniqueId);
            }
            if (_movepopupdestinationLTDescr != null)
            {
                LeanTween.cancel(_movepopupdestinationLTDescr.uniqueId);
            }

            ResetAllAnimation();

            // Releases exactly the four paths loaded in OnEnable, one count each.
            for (int i = 1; i <= 4; i++)
            {
                SpriteManager.Instance.RemoveSprite("CrateUi/" + openCrateColor + i);
            }
            crateSprite.Clear();
        }

        /// <summary>
        /// Shows each frame for 0.035 s, about 0.14 s in all, then hands over to the tween chain.
        /// </summary>
        public IEnumerator<float> StartCrateAnimation()
        {
            crateImage.gameObject.SetActive(true);
            for (int i = 1; i <= 4; i++)
			{               
                crateImage.sprite = crateSprite[i - 1];
                yield return Timing.WaitForSeconds(0.035f);
            }
            ScaleCrateImage();
        }

        void ScaleCrateImage()
        {
            // Pulses the crate to 1.6 times size and back to 1, each half taking scalingTime,
            // before it moves.
            LeanTween.scale(crateImage.gameObject,
                                    Vector3.one * 1.6f,
                                    scalingTime).
                                    setEase(LeanTweenType.easeInElastic).
                                    setOnComplete(() =>
                                    {
                                        LeanTween.scale(crateImage.gameObject,
                                                                    Vector3.one,
                                                                    scalingTime).
                                                                    setEase(LeanTweenType.easeOutElastic).
                                                                    setOnComplete(() =>
                                                                    {
                                                                        MovingCrateImage();
                                                                    });
                                    });
        }

        void MovingCrateImage()
        {
            _movecratedestinationLTDescr =
            LeanTween.move(crateImage.GetComponent<RectTransform>(),
                                 destinationValueCrate,
                                 crateDestinationTime).
                                 setEase(LeanTweenType.easeInOutCubic).
                                 setOnComplete(() =>
                                 {
                                     OpenPopup();
                                     _movecratedestinationLTDescr = null;
                                 });
        }

        void OpenPopup()
        {
            // The popup grows from the zero scale set by ResetAllAnimation while it moves, and
            // both tweens last popupDestinationTime. FlashAnimation on the background starts only
            // after the move ends.
            _movepopupdestinationLTDescr = LeanTween.move(popupBG.GetComponent<RectTransform>(),
                                                        destinationValuePopup,
                                                        popupDestinationTime).
                                                        setEase(LeanTweenType.easeInCubic).
                                                        setOnStart(() =>
                                                        {
                                                            LeanTween.scale(popupBG.gameObject,
                                                                             Vector3.one,
                                                                             popupDestinationTime).
                                                                             setEase(LeanTweenType.easeInCubic);
                                                        }).setOnComplete(() =>
                                                        {
                                                            popupBG.GetComponent<FlashAnimation>().StartAnimation();
                                                            _movepopupdestinationLTDescr = null;
                                                        });
        }

        void ResetAllAnimation()
        {
            // Restores the start state, with the popup hidden at scale zero and the crate at 1.5
            // times size, so the next enable starts the sequence from the same place.
            popupBG.transform.localPosition = startPositionPopup;
            popupBG.transform.localScale =Constants.vector3Zero;

            crateImage.transform.localPosition = startPositionCrate;
            crateImage.transform.localScale =Constants.vector3One * 1.5f;            
        }

        /// <summary>
        /// Element 0 follows okBtn and element 1 follows shwMe; calling with no arguments hides
        /// both.
        /// </summary>
        public void PopupButtonsManager(bool okBtn=false, bool shwMe=false){
            popupImages [0].gameObject.SetActive (okBtn);
            popupImages [1].gameObject.SetActive (shwMe);
        }



        /// <summary>
        /// The gift sprite is loaded before activation, so OnEnable starts the animation with the
        /// icon already set.
        /// </summary>
        public void  SetTextMessage(string message, string spriteName)
        {
            textMessage.text = message;
			MainMenuManager.Instance.LoadSprite(giftImage, spriteName);
            this.gameObject.SetActive(true);
        }

        public void  SetSpriteMessage(string message,Sprite sprite)
        {
            textMessage.text = message;
            giftImage.sprite = sprite;
            this.gameObject.SetActive(true);
        }
        /// <summary>
        /// Loads the "GUI/GunWeapons" atlas; both popup buttons remove it again when the popup
        /// closes.
        /// </summary>
        public Sprite FindGiftGunsSprite(string gunName)
        {
			return AtlasManager.Instance.LoadAtlasAtPath("GUI/GunWeapons").GetSpriteImageRegistrationNotRequired(gunName);
        }

        /// <summary>
        /// Remembers gunName for the equip button. Returns the text of the second child of the gun
        /// button with that object name, or an empty string when no button matches.
        /// </summary>
        public string FindGiftGunsName(string gunName)
        {
            giftGunName = gunName;
            for (int i = 0; i < MainMenuManager.Instance.gunSelectPanel.gunsButtons.Length; i++)
            {

                if (MainMenuManager.Instance.gunSelectPanel.gunsButtons[i].name == gunName)
                {
                    return MainMenuManager.Instance.gunSelectPanel.gunsButtons[i].transform.GetChild(1).GetComponent<Text>().text;
                }
            }
            return string.Empty;
        }

        public void OnPressedPopupEquipButton()
        {
            // Equipping happens only when FindGiftGunsName stored a gun name. The name is cleared
            // so that a later popup without a gun does not equip it again.
            if (!string.IsNullOrEmpty(giftGunName))
            {
                MainMenuManager.Instance.cratePanelScript.gameObject.SetActive(false);
                MainMenuManager.Instance.EquipGunChange(giftGunName);
                giftGunName = null;
            }
            this.gameObject.SetActive (false);
			AtlasManager.Instance.RemoveAtlas ("GUI/GunWeapons");
        }

        public void OnPressedPopupCancelButton()
        {
            this.gameObject.SetActive (false);
            giftGunName = null;
			AtlasManager.Instance.RemoveAtlas ("GUI/GunWeapons");
        }

    }
}
