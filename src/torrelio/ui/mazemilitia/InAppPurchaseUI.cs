/*
 * Runs the in-app purchase panel. It shows the buy button only when Facebook is logged in, and a
 * Facebook login button otherwise. MotoGameObject stores the chosen item button, and
 * BuyButtonPressed forwards to that button's InAppPurchaseItem, so MotoGameObject must be called
 * first. OnClaimFreeCashandGold plays a rewarded video and adds DataManager's watch-video cash and
 * gold.
 */
using UnityEngine;
using UnityEngine.UI;

namespace torrelio.ui.mazemilitia
{
    public class InAppPurchaseUI : MonoBehaviour
    {
        GameObject MotuButtonObject;
        public Button buyButton;
        public Button loginFb;

        public void EnableInUI()
        {
            // Button states are set before activation, so the panel never shows a stale pair.
            CheckButtonEnable();
            gameObject.SetActive(true);
        }

        private void CheckButtonEnable()
        {
            // Exactly one of the two buttons is visible at any time.
            if (Facebook.Unity.FB.IsLoggedIn)
            {
                buyButton.gameObject.SetActive(true);
                loginFb.gameObject.SetActive(false);
            }
            else
            {
                buyButton.gameObject.SetActive(false);
                loginFb.gameObject.SetActive(true);
            }
        }

        public void DisableInUI()
        {
            gameObject.SetActive(false);
        }

        public void MotoGameObject(GameObject motuButton)
        {
            MotuButtonObject = motuButton;
        }

        public void BuyButtonPressed()
        {
            // Login is checked again because it can change while the panel is open.
            if (Facebook.Unity.FB.IsLoggedIn)
            {
                MotuButtonObject.GetComponent<InAppPurchaseItem>().OnSelectItem();
            }
        }

        public void OnLoginFbToBuyButtonClick()
        {
            MainMenuManager.Instance.profilePanel.FBConnectButtonPressed();
            // Button states are recomputed right after the login request starts, and then the
            // panel is hidden.
            CheckButtonEnable();
            gameObject.SetActive(false);
        }

        public void OnClaimFreeCashandGold()
        {
            Ixnenor.MazeMilitia.Gameplaycode.Analytics.LogEvent("FreeCashGold");
            Ixnenor.MazeMilitia.Gameplaycode.HeyzapAdManager.Instance.ViewRewardBasedVideo(() => {
                // The reward goes into methodAfterOk, so cash and gold are added and saved only
                // after the player presses OK on the popup.
                MainMenuManager.Instance.popupPanel1.methodAfterOk = () => {
                    MainMenuManager.Instance.cashAnim.StartAnimation();
                    DataManager.Instance.Gamedata.Cash += DataManager.Instance.watchVideoCash;
                    MainMenuManager.Instance.goldAnim.StartAnimation();
                    DataManager.Instance.Gamedata.Gold += DataManager.Instance.watchVideoGold;
                    DataManager.Instance.SaveGameData(false);
                };
                MainMenuManager.Instance.popupPanel1.SetAtlasPopupValue("You got 20 cash and 5 gold.", "Popup/CashGold", true, true, false, true, "OK");
                MainMenuManager.Instance.popupPanel1.OpenPopup(false, true);
            }, null);
        }
    }
}
