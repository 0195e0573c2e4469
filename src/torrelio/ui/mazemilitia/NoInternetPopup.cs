/*
 * A message popup for connection problems, whose settings, update, exit and retry buttons are each
 * shown or hidden per message. SetTextMessage stores an optional retry callback along with the
 * text. OnRetryButtonClick acts only when the device reports a network connection. It then closes
 * the popup and runs the stored callback, or, with none, hides the loading screen through
 * InvokeAction with a delay argument of 2.
 */
using UnityEngine;
using UnityEngine.UI;
using Ixnenor.MazeMilitia.Gameplaycode;

namespace torrelio.ui.mazemilitia
{
    public class NoInternetPopup : MonoBehaviour
    {
        public Button settingButton;
        public Button updateButton;
        public Button exitButton;
        public Button retryButton;
        public Text popUptext;
        private System.Action _retryAction;
        public void SetTextMessage(string message, bool settingBtn = false, bool updateBtn = false, bool retrybtn = false, bool exitBtn = false, System.Action retryAction = null)
        {
            // Overwrites any callback from a previous message, so passing null clears it.
            _retryAction = retryAction;
            popUptext.text = message;
            settingButton.gameObject.SetActive(settingBtn);
            updateButton.gameObject.SetActive(updateBtn);
            exitButton.gameObject.SetActive(exitBtn);
            retryButton.gameObject.SetActive(retrybtn);
        }

        public void OnRetryButtonClick()
        {
            // With no connection, the click does nothing and the popup stays open.
            if (InternetConnectionChecker.IsDeviceConnectedToNetwork())
            {
                gameObject.SetActive(false);
                if (_retryAction == null)
                    this.InvokeAction(() =>
                    {
                        StartGameUI.Instance.EnableLoadingScreen(false, null);
                    }, 2);
                else
                {
                    _retryAction();
                }
            }
        }
    }
}
