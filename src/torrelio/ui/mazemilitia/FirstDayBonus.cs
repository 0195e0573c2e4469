/*
 * Shows the first-day bonus popup. It loads its reward pictures on enable, reveals the reward
 * captions one at a time, and shows the OK button last. It unloads the pictures again when
 * disabled.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Ixnenor.MazeMilitia.Gameplaycode;

namespace torrelio.ui.mazemilitia
{
    public class FirstDayBonus : MonoBehaviour
    {

        public Image m4carbine;
        public Image propack;
        public Image cashgold;
        public Image okbutton;

        public GameObject m4carbineText;
        public GameObject propackText;
        public GameObject cashgoldText;


        /// <summary>
        /// Set by the caller; it runs at most once, on the first OK click after being set.
        /// </summary>
        public Action okButtonClick;


        void OnEnable()
        {
            MainMenuManager.Instance.LoadSprite(m4carbine, "GunImage/M4Carbine");
            MainMenuManager.Instance.LoadSprite(cashgold, "Popup/CashGold");
            MainMenuManager.Instance.LoadSprite(okbutton, "Popup/PopupGreen");
            MainMenuManager.Instance.LoadSprite(propack, "Popup/Propack");


            // The captions are scheduled at 0.9, 1.8 and 2.7, so they appear one after another and
            // the OK button appears only with the last one.
            this.InvokeAction(showm4CarbineText, 0.9f);
            this.InvokeAction(showPropackText, 1.8f);
            this.InvokeAction(showCashGoldText, 2.7f);


        }

        void OnDisable()
        {
            MainMenuManager.Instance.UnloadResourceImages(m4carbine, cashgold, okbutton, propack);
        }

        void showm4CarbineText()
        {
            m4carbineText.SetActive(true);
        }
        void showPropackText()
        {
            propackText.SetActive(true);
        }

        void showCashGoldText()
        {
            cashgoldText.SetActive(true);
            okbutton.gameObject.SetActive(true);
        }


        public void OnOkButtonClick()
        {
            if (okButtonClick != null)
            {
                okButtonClick();
                // Clearing the action after running it keeps a second click, or a later opening of
                // the popup, from running it again.
                okButtonClick = null;
            }

            gameObject.SetActive(false);
        }
    }
}
