/*
 * Acts as the online dashboard, sending the player to private room setup, public room setup, a
 * random public join, a join into a friend's room by name, or quick play. Most actions first check
 * connectivity through InternetConnectionChecker, and the join paths also require PhotonNetwork to
 * be connected and inside the lobby. When that Photon check fails, nothing visible happens. Panel
 * switches are done inside ScreenFader or loading screen callbacks rather than immediately.
 * GameManager.Instance.roomtype is set before each create or join request.
 */
using com.ixnenor.mazemilitia.Manager;
using com.ixnenor.mazemilitia.Networking;
using Facebook.Unity;
using torrelio.ui.mazemilitia;
using System;
using UnityEngine;
using UnityEngine.UI;
using Ixnenor.MazeMilitia.Gameplaycode;

namespace com.ixnenor.mazemilitia
{
    public class OnlineCreateJoinPanel : MonoBehaviour
    {
        public Button createButton;
        public Text regionCode;
        public Image bgImage;

        private void OnEnable()
        {
            // The background sprite loaded here is released again in OnDisable.
            MainMenuManager.Instance.LoadSprite(bgImage, "UI/BG1");
            PhotonNetwork.SendMonoMessageTargets = null;
            Analytics.LogScreenView("OnlineDashBoard");
            if (!MainMenuManager.Instance.mainMenuHeading.gameObject.activeInHierarchy)
            {
                MainMenuManager.Instance.mainMenuHeading.gameObject.SetActive(true);
            }
            MainMenuManager.Instance.mainMenuHeading.InviteButtonCheck();
            // IsPlay is cleared whenever the dashboard shows, and it is set to true only inside
            // the join callbacks.
            NetworkManager.Instance.IsPlay = false;
        }

        private void OnDisable()
        {
            MainMenuManager.Instance.UnloadResourceImage(bgImage);
        }

        public void EnableInUi()
        {
            // The back action reopens the main menu, hides this panel and then disconnects Photon.
            // The true argument is passed through to MainMenuManager unchanged.
            MainMenuManager.Instance.SetBackButtonPressEvent(() =>
            {
                MainMenuManager.Instance.EnableInUi();
                DisableInUi();
                NetworkManager.Instance.DisconnectPhoton();
            }, true);
            gameObject.SetActive(true);
            MainMenuManager.Instance.EnableBackButton(true);
        }

        public void DisableInUi()
        {
            DisaleUiAnimation();
        }

        /// <summary>
        /// Only deactivates the panel; no tween is run.
        /// </summary>
        public void DisaleUiAnimation()
        {
            gameObject.SetActive(false);
        }
        public void OnPrivateButtonClicked()
        {
            if (InternetConnectionChecker.IsDeviceConnectedToNetwork())
            {
                // Room type and the panel swap are applied in the fader's final callback. When
                // there is no connection, the popup is shown instead and no fade starts.
                ScreenFader.Instance.StartFadeInOut(.1f, 0.5f, null, () =>
                {
                    GameManager.Instance.roomtype = RoomType.Private;
                    DisaleUiAnimation();
                    UIManager.Instance.online_ModeSelectPanel.EnableInUi();
                });
            }
            else
            {
                StartGameUI.Instance.ShowInternetPopup(null, false, false, "Make Sure You Are Connected To The Internet.");
            }
        }

        /// <summary>
        /// The public path has no connectivity check and no fade. It hides the online mode select
        /// panel and shows the game data panel directly.
        /// </summary>
        public void OnPublicButtonClicked()
        {
            GameManager.Instance.roomtype = RoomType.Public;
            UIManager.Instance.online_ModeSelectPanel.gameObject.SetActive(false);
            UIManager.Instance.online_GameDataSetPanel.gameObject.SetActive(true);
        }

        public void OnJoinClick()
        {
            ScreenFader.Instance.StartFadeInOut(.1f, 0.5f, null, () =>
            {
                DisableInUi();
                UIManager.Instance.online_JoinGamePanel.gameObject.SetActive(true);
            });
        }

        public void OnJoinButtonClicked()
        {
            // All of the join work runs inside the loading screen callback. IsPlay becomes true
            // before the connectivity check, so it stays true even when the offline popup is
            // shown.
            StartScreenUIManager.Instance.EnableLoadingScreen(true, null, 1f, 1f, () =>
            {
                NetworkManager.Instance.IsPlay = true;
                if (InternetConnectionChecker.IsDeviceConnectedToNetwork())
                {
                    // Online but not in the Photon lobby: no popup and no join, and only the
                    // IsPlay flag has changed.
                    if (PhotonNetwork.connected && PhotonNetwork.insideLobby)
                    {
                        ScreenFader.Instance.StartFadeInOut(.1f, 0.5f, null, () =>
                        {
                            GameManager.Instance.roomtype = RoomType.Public;
                            NetworkManager.Instance.JoinRandomRoom();
                            UIManager.Instance.online_JoinGamePanel.gameObject.SetActive(false);
                        });
                    }
                }
                else
                {
                    StartGameUI.Instance.ShowInternetPopup(null, false, false, "Make Sure You Are Connected To The Internet.");
                }
            });
        }

        /// <summary>
        /// Method to be used while joining a player privately via inivte friend button
        /// </summary>
        /// <param name="roomName"> Name of the room to join</param>
        /// <param name="JoinedRoomFull">Callback to be usef if the room is full</param> 
        public void OnJoinFriendRoom(string roomName, Action JoinedRoomFull)
        {
            // Works like OnJoinButtonClicked, but with a 0.5 first duration and no fade. It joins
            // a named room and hands JoinedRoomFull to NetworkManager.JoinRoomBy.
            StartScreenUIManager.Instance.EnableLoadingScreen(true, null, 0.5f, 1f, () =>
            {
                NetworkManager.Instance.IsPlay = true;
                if (InternetConnectionChecker.IsDeviceConnectedToNetwork())
                {
                    if (PhotonNetwork.connected && PhotonNetwork.insideLobby)
                    {
                        NetworkManager.Instance.JoinRoomBy(roomName, JoinedRoomFull);
                        UIManager.Instance.online_JoinGamePanel.gameObject.SetActive(false);
                    }
                }
                else
                {
                    StartGameUI.Instance.ShowInternetPopup(null, false, false, "Make Sure You Are Connected To The Internet.");
                }
            });
        }


        // quick play button, will play with default settings only, no option to change..
        public void OnQuickPlayButtonClicked()
        {
            // Unlike the other buttons, an offline click here shows no popup and does nothing.
            if (InternetConnectionChecker.IsDeviceConnectedToNetwork())
            {
                // Quick play forces the "DeathMatch" mode onto the mode select panel before the
                // lobby check.
                UIManager.Instance.online_ModeSelectPanel.CurrentGamemode = "DeathMatch";
                UIManager.Instance.online_ModeSelectPanel.SetGameType(UIManager.Instance.online_ModeSelectPanel.CurrentGamemode);
                if (PhotonNetwork.connected && PhotonNetwork.insideLobby && !string.IsNullOrEmpty(UIManager.Instance.online_ModeSelectPanel.CurrentGamemode))
                {
                    GameManager.Instance.roomtype = RoomType.Public;
                    NetworkManager.Instance.QuickPlay();
                }
            }
        }
    }
}
