/*
 * Asks for a star rating, sending low ratings to a feedback email and higher ones to the store
 * page. Each opening adds one to a counter in PlayerPrefs, and rating sets that counter to 10.
 * Closing hands control to the popup sequencer.
 */
using UnityEngine;
using UnityEngine.UI;
using Ixnenor.MazeMilitia.Gameplaycode;
using com.ixnenor.mazemilitia;

namespace torrelio.ui.mazemilitia
{
    public class RateUsPopup : MonoBehaviour 
    {
        [Header("References")]
        public Image[] starImages;

        int rateValue = 0;
        void OnEnable()
        {
            rateValue = 0;
            for (int i = 0; i < starImages.Length; i++)
            {
                starImages[i].gameObject.SetActive(false);
            }
            int tempInt = PlayerPrefs.GetInt("RateKariDidhu", 0);
            tempInt++;
            PlayerPrefs.SetInt("RateKariDidhu", tempInt);
        }
        void OnDisable()
        {
            MainMenuManager.Instance.popupSequencers.OpenPopupInSequence();
        }
        public void OnNoButtonClicked()
        {
            gameObject.SetActive(false);
        }
        public void ClickOnStart(int noOfStar)
        {
            // noOfStar is a zero-based index, so 2 gives a rating of 3 and lights stars 0 to 2.
            rateValue = noOfStar + 1;
            for (int i = 0; i < starImages.Length; i++)
            {
                if (noOfStar >= i)
                    starImages[i].gameObject.SetActive(true);
                else
                    starImages[i].gameObject.SetActive(false);
            }
        }
        public void SendEmail()
        {
            string email = "support@game-support.example";
            string subject = MyEscapeURL("Maze Militia Rate Report");
            string body = MyEscapeURL("Please, Let us know how can we improve this game.");
            UnityEngine.Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + body);
        }
        /// <summary>
        /// EscapeURL turns spaces into "+", which a mailto link does not decode, so they become
        /// %20.
        /// </summary>
        string MyEscapeURL(string url)
        {
            return WWW.EscapeURL(url).Replace("+", "%20");
        }
        public void RateNowButton()
        {
            Analytics.LogEventWithParam("RateUs", "stars", rateValue);
            // A rating of 0, when no star was picked, also counts as low.
            if (rateValue <= 2)// Low Ratting
            {
                SendEmail();
            }
            else// High Ratting
            {
                UnityEngine.Application.OpenURL("https://play.google.com/store/apps/details?id=com.ixnenor.maze.militia");
            }
            PlayerPrefs.SetInt("RateKariDidhu", 10);
            OnNoButtonClicked();
        }
    }
}
