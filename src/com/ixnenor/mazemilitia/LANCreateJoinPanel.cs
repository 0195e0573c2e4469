/*
 * Drives the LAN dashboard through the shared MainMenuManager and UIManager singletons. Showing
 * the panel loads its background and makes sure the main menu heading is visible, and hiding it
 * frees the background. Each button fades the screen before handing over to the next LAN panel.
 */
using torrelio.ui.mazemilitia;
using UnityEngine;
using UnityEngine.UI;
using Ixnenor.MazeMilitia.Gameplaycode;

namespace com.ixnenor.mazemilitia
{
    /// <summary>
    /// The LAN dashboard in the lobby scene: Create opens the mode select panel (then the game data
    /// panel that hosts), Join opens the list of games heard on the network. Back returns to the main menu.
    /// </summary>
    public class LANCreateJoinPanel : MonoBehaviour
    {
        public Button createButton;
        public Button joinButton;
        public Image bgImage;

        private void OnEnable()
        {
            // The sprite loaded here is released in OnDisable, so each show and hide pair loads
            // and frees it once.
            MainMenuManager.Instance.LoadSprite(bgImage, "UI/BG1");
            Analytics.LogScreenView("LanDashBoard");
            if (!MainMenuManager.Instance.mainMenuHeading.gameObject.activeInHierarchy)
            {
                MainMenuManager.Instance.mainMenuHeading.gameObject.SetActive(true);
            }
        }

        private void OnDisable()
        {
            MainMenuManager.Instance.UnloadResourceImage(bgImage);
        }

        public void EnableInUi()
        {
            // The back handler is installed before the panel is shown; it hides the panel, loads
            // the Mainmenu scene and brings the main menu back.
            MainMenuManager.Instance.SetBackButtonPressEvent(() =>
            {
                DisableInUi();
                Utility.LoadScene("Mainmenu", false);
                MainMenuManager.Instance.EnableInUi();
            }, true);
            gameObject.SetActive(true);
            MainMenuManager.Instance.EnableBackButton(true);
        }

        public void DisableInUi()
        {
            gameObject.SetActive(false);
        }

        public void OnCreateButtonClicked()
        {
            // The panel swap runs in the fader's callback, not at once.
            ScreenFader.Instance.StartFadeInOut(.1f, 0.5f, null, () =>
            {
                DisableInUi();
                UIManager.Instance.lan_ModeSelectPanel.EnableInUi();
            });
        }

        public void OnJoinButtonClicked()
        {
            ScreenFader.Instance.StartFadeInOut(.1f, 0.5f, null, () =>
            {
                DisableInUi();
                // Listening starts before the join panel opens, because LANDiscovery passes each
                // broadcast it hears to that panel's OnServerDetected.
                Prototype.NetworkLobby.LobbyManager.s_Singleton.discovery.StartReceiving();
                UIManager.Instance.lan_JoinGamePanel.EnableInUi();
                UIManager.Instance.lan_JoinGamePanel.EnableHostList();
            });
        }
    }
}
