/*
 * Drives one reusable dialog that callers configure, open and attach callbacks to.
 * SetAtlasPopupValue and SetSpritePopupValue build a message popup with an OK button or a Yes/No
 * pair. SetPopupForPayBuyEquipButton instead shows equip, pay or buy buttons beside a close
 * button. OpenPopup activates the panel, optionally with a scale tween. Each button handler runs
 * its callback once, clears it and hides the panel, and OnDisable then releases loaded images and
 * drops the remaining single-use callbacks.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using torrelio.firebasemanager;
using MovementEffects;
using com.ixnenor.mazemilitia;
using Facebook.Unity;
using Ixnenor.MazeMilitia.Gameplaycode;

namespace torrelio.ui.mazemilitia
{
    public class PopupPanel1 : MonoBehaviour
    {
        public Button okButton;
        public Button yesButton, equipButton, payButton, buyButton, closeButton;
        public Action methodAfterYes;
        public Action methodAfterOk, methodAfterEquip, methodAfterClose;
        public Text textMessage, dailyBonusText;
        public Image giftImage;
        /// <summary>
        /// True when the gift image came from a caller-supplied sprite, so OnDisable does not
        /// unload it as a loaded resource.
        /// </summary>
        bool isLoaded = false;
        string giftGun;

        void OnDisable()
        {
            if (!isLoaded)
                MainMenuManager.Instance.UnloadResourceImage(giftImage);
            isLoaded = false;
            MainMenuManager.Instance.UnloadResourceImage(okButton.image);
            // The image is shrunk to zero on close, so every setup method has to restore its
            // scale, either directly or through the flash animation.
            giftImage.transform.localScale = Constants.vector3Zero;
            if (!string.IsNullOrEmpty(giftGun))
                giftGun = null;
            if (methodAfterOk != null)
                methodAfterOk = null;
            if (methodAfterYes != null)
                methodAfterYes = null;
            if (methodAfterEquip != null)
                methodAfterEquip = null;
            if (methodAfterClose != null)
                methodAfterClose = null;
        }

        public void SetAtlasPopupValue(string msg, string spriteName, bool ok = false, bool img = true, bool lr = false, bool flash = false, string okName = "OK")
        {
            if (flash)
                GetComponent<FlashAnimation>().StartAnimation();
            else
                giftImage.transform.localScale = Constants.vector3One;
            if (!string.IsNullOrEmpty(spriteName))
                MainMenuManager.Instance.LoadSprite(giftImage, spriteName);
            textMessage.text = msg;
            PopupUIManager(ok, img, lr, okName);
        }

        public void SetSpritePopupValue(string msg, Sprite sprite, bool ok = false, bool img = true, bool lr = false)
        {
            giftImage.transform.localScale = Constants.vector3One;
            isLoaded = true;
            textMessage.text = msg;
            giftImage.sprite = sprite;
            PopupUIManager(ok, img, lr);
        }

        void PopupUIManager(bool _ok = false, bool imgBool = true, bool _rl = false, string okName = "OK")
        {
            okButton.gameObject.SetActive(true);
            giftImage.gameObject.SetActive(imgBool);
            // The text sits higher and further left when there is no image beside it.
            textMessage.transform.localPosition = !imgBool ? new Vector3(60, 10, 0) : new Vector3(65, -20, 0);

            // With _ok false, the OK button doubles as "No" beside Yes; _rl swaps their places,
            // putting Yes at x 0 and No at x 125.
            if (!_ok)
            {
                if (_rl)
                {
                    yesButton.transform.localPosition = new Vector3(0f, -80f, 0f);
                    okButton.transform.localPosition = new Vector3(125f, -80f, 0f);
                }
                else
                {
                    yesButton.transform.localPosition = new Vector3(125f, -80f, 0f);
                    okButton.transform.localPosition = new Vector3(0f, -80f, 0f);
                }
                okButton.transform.GetChild(0).GetComponent<Text>().text = "No";
                MainMenuManager.Instance.LoadSprite(okButton.image, "Popup/PopupBlue");
            }
            else
            {
                MainMenuManager.Instance.LoadSprite(okButton.image, "Popup/PopupGreen");
                // A lone OK button sits at x 60, near the midpoint of the two Yes/No positions.
                okButton.transform.localPosition = new Vector3(60f, -80f, 0f);
                okButton.transform.GetChild(0).GetComponent<Text>().text = okName;
            }
            yesButton.gameObject.SetActive(!_ok);

            // Called with defaults, this hides the equip, pay, buy and close buttons.
            ButtonManager();
        }

        public void SetPopupForPayBuyEquipButton(string _msg, string sName = null, bool _img = true, bool flash = false, bool equip = false, bool pay = false, bool buy = false, string path = null)
        {
            if (flash)
                GetComponent<FlashAnimation>().StartAnimation();
            else
                giftImage.transform.localScale = Constants.vector3One;

            // Kept for OnEquipButtonClicked. The sprite path joins path and name directly, so path
            // needs its own trailing separator.
            giftGun = sName;
            if (!string.IsNullOrEmpty(sName))
                MainMenuManager.Instance.LoadSprite(giftImage, path + sName);
            giftImage.gameObject.SetActive(_img);
            textMessage.text = _msg;
            okButton.gameObject.SetActive(false);
            yesButton.gameObject.SetActive(false);
            // The close button is always shown here, since OK and Yes are hidden.
            ButtonManager(equip, pay, buy, true);
        }

        void ButtonManager(bool equip = false, bool pay = false, bool buy = false, bool close = false)
        {
            equipButton.gameObject.SetActive(equip);
            payButton.gameObject.SetActive(pay);
            buyButton.gameObject.SetActive(buy);
            closeButton.gameObject.SetActive(close);
        }

        public void OpenPopup(bool dText = false, bool applyAnimation = true)
        {
            dailyBonusText.gameObject.SetActive(dText);
            if (applyAnimation)
            {
                // The first child is scaled from zero to one over 0.2 s, and the panel itself is
                // activated when the tween starts.
                gameObject.transform.GetChild(0).localScale = Constants.vector3Zero;
                LeanTween.scale(gameObject.transform.GetChild(0).gameObject, Constants.vector3One, 0.2f).setEase(LeanTweenType.easeInOutCubic).setOnStart(() =>
                {
                    gameObject.SetActive(true);
                });
            }
            else
                gameObject.SetActive(true);
        }

        /// <summary>
        /// Runs the Yes callback and then, through OnNoButtonClicked, the OK callback too, in that
        /// order, before hiding.
        /// </summary>
        public void OnYesButtonClicked()
        {
            if (methodAfterYes != null)
            {
                methodAfterYes();
                methodAfterYes = null;
            }
            OnNoButtonClicked();
        }

        public void OnCloseButtonClicked()
        {
            if(methodAfterClose != null)
            {
                methodAfterClose();
                methodAfterClose = null;
            }
            this.gameObject.SetActive(false);
        }
        public void OnNoButtonClicked()
        {
            if (methodAfterOk != null)
            {
                methodAfterOk();
                methodAfterOk = null;
            }
            this.gameObject.SetActive(false);
        }

        public void OnEquipButtonClicked()
        {
            // Equips the gun stored by SetPopupForPayBuyEquipButton and saves before the equip
            // callback runs.
            MainMenuManager.Instance.EquipGunChange(giftGun);
            DataManager.Instance.SaveGameData(false);
            if (methodAfterEquip != null)
            {
                methodAfterEquip();
                methodAfterEquip = null;
            }
            this.gameObject.SetActive(false);
        }

        /// <summary>
        /// Listeners chain with += and are cleared only after a pay or buy click, not in OnDisable,
        /// so one registered before a close stays attached for the next opening.
        /// </summary>
        Action payButtonClickListener, buyButtonClickListener;
        public void RegisterPayButton(Action action)
        {
            payButtonClickListener += action;
        }
        public void RegisterBuyButton(Action action)
        {
            buyButtonClickListener += action;
        }

        public void OnPayButtonClicked()
        {
            if (payButtonClickListener != null)
            {
                payButtonClickListener();
                payButtonClickListener = null;
            }
            this.gameObject.SetActive(false);
        }
        public void OnBuyButtonClicked()
        {
            if (buyButtonClickListener != null)
            {
                buyButtonClickListener();
                buyButtonClickListener = null;
            }
            this.gameObject.SetActive(false);
        }
    }
}
