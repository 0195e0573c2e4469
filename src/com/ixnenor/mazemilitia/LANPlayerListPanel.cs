/*
 * The lobby player list shown after hosting or joining. OnEnable loads the PlayerList and CommonUI
 * atlases and shows the mode and map chosen in the mode select and game data set panels; OnDisable
 * removes both atlases. The Play button is visible only while a network server is active on this
 * instance. OnGameIsGoingToStart shows a loading screen and hides main menu objects. It then swaps
 * the back button for one that runs the previous back action behind another loading screen.
 */
using UnityEngine;
using UnityEngine.UI;
using Ixnenor.MazeMilitia.Gameplaycode;
using torrelio.ui.mazemilitia;
using System;

namespace com.ixnenor.mazemilitia
{
    public class LANPlayerListPanel : MonoBehaviour
    {
        #region Public Members
        [Space]
        public GameObject playerList;
        public GameObject JoinedPlayerPrefab;
        public Image SelectedMode;
        public Image selectedMap;
        public Text SelectedModeText;
        public Text selectedMapText;
        public Text gameStartingText;
        public int MaxPlayerTostartGame;
        public Button PlayButton;
        public float hostListRefreshRate = 1.5f;
        #endregion

        /// <summary>
        /// Subscribers are notified by OnJoinedButtonClicked through OnReadyButtonClickedInvoker.
        /// </summary>
        public Action OnReadyButtonClicked;
        private Atlas gameDataLoad, commonUI;
        #region Unity Methods
        private void OnEnable()
        {
            playerList.gameObject.SetActive(true);
            gameDataLoad = AtlasManager.Instance.LoadAtlasAtPath("GUI/MultiPlayer/PlayerList");
            commonUI = AtlasManager.Instance.LoadAtlasAtPath("GUI/MultiPlayer/CommonUI");
            MainMenuManager.Instance.ManageBackButton();
            SelectedModeText.text = string.Empty + UIManager.Instance.lan_ModeSelectPanel.CurrentGamemode;
            commonUI.AssignSprite(SelectedMode, UIManager.Instance.lan_ModeSelectPanel.CurrentGamemode);
            selectedMapText.text = string.Empty + UIManager.Instance.lan_GameDataSetPanel.mapName;
            gameDataLoad.AssignSprite(selectedMap, UIManager.Instance.lan_GameDataSetPanel.mapName);
            if (!MainMenuManager.Instance.mainMenuHeading.gameObject.activeInHierarchy)
            {
                MainMenuManager.Instance.mainMenuHeading.gameObject.SetActive(true);
            }
            // Besides the interactable change passed to InvokeAction, interactable is also cleared
            // at once, so the button cannot be pressed before that change runs.
            EnableReadyButton(false);
            PlayButton.interactable = false;
        }

        private void OnDisable()
        {
            AtlasManager.Instance.RemoveAtlas("GUI/MultiPlayer/PlayerList");
            AtlasManager.Instance.RemoveAtlas("GUI/MultiPlayer/CommonUI");
            EnableReadyButton(false);
        }
        #endregion

        public void EnableInUi()
        {
            SetBackButtonEvent(true);
            gameObject.SetActive(true);
        }

        public void DisableInUi()
        {
            UIManager.Instance.lan_CreateJoinPanel.EnableInUi();
            gameObject.SetActive(false);
        }

        /// <summary>
        /// clearAll is passed straight to SetBackButtonPressEvent; back from here hides this panel
        /// and reopens the create or join panel.
        /// </summary>
        void SetBackButtonEvent(bool clearAll = false)
        {
            DebugHelper.Log("Setting Back button Event in LANPlayerList OnEnable");
            MainMenuManager.Instance.SetBackButtonPressEvent(()=> {
                DisableInUi();

            },clearAll);
        }

        /// <summary>
        /// executeIfFired runs only when at least one handler is subscribed and after the handlers
        /// are called.
        /// </summary>
        void OnReadyButtonClickedInvoker(Action executeIfFired = null)
        {
            if(OnReadyButtonClicked != null)
            {
                OnReadyButtonClicked();
                if(executeIfFired != null)
                {
                    executeIfFired();
                }
            }
        }

        public void OnJoinedButtonClicked()
        {
            OnReadyButtonClickedInvoker(() =>
            {
                EnableReadyButton(false);
            });
        }

        public void EnableReadyButton(bool isEnable)
        {
            // NetworkServer.active is true only where a server is running, so clients never see
            // the Play button.
            PlayButton.gameObject.SetActive(UnityEngine.Networking.NetworkServer.active);
			
			
			// The interactable change is handed to MonoBehaviourExtension.InvokeAction with 0.7f
			// rather than applied directly.
			MonoBehaviourExtension.InvokeAction(this,()=>{PlayButton.interactable = isEnable;},0.7f);
        }

        /// <summary>
        /// action, if given, runs inside the loading-screen callback before the main UI objects are
        /// hidden.
        /// </summary>
        public void OnGameIsGoingToStart(Action action = null)
        {
            StartScreenUIManager.Instance.EnableLoadingScreen(true, null, 0.5f, 0.5f, () =>
             {
                 if (action != null)
                     action();
                 MainMenuManager.Instance.EnableMainUiObjects(false, true, true, false);
                 // The current back delegate is captured before it is replaced, so the new back
                 // action can still run it after its own loading screen.
                 Action backbuttonAction = MainMenuManager.Instance.backButtonDelegate;
                 DebugHelper.Log("Setting Back button Event in LANPlayerList on GameStart");

                 MainMenuManager.Instance.SetBackButtonPressEvent(() =>
                 {
                     DebugHelper.Log("Calling backButton Pressed from Playerlist panel");
                     StartScreenUIManager.Instance.EnableLoadingScreen(true, null, 1f, 1f, () =>
                     {
                         DebugHelper.Log("Calling backButton Pressed from Loading Playerlist panel");
                         backbuttonAction();
                         MainMenuManager.Instance.EnableMainUiObjects(true, true, false, false);

                     }, MainMenuManager.Instance.GetTempLoadingScreenNo(), string.Empty);

                     MainMenuManager.Instance.SetTempLoadingScreenNo(MainMenuManager.Instance.GetTempLoadingScreenNo());

                 }, true);
             }, MainMenuManager.Instance.GetTempLoadingScreenNo(), string.Empty);
            MainMenuManager.Instance.SetTempLoadingScreenNo(MainMenuManager.Instance.GetTempLoadingScreenNo());
        }

		/// <summary>
		/// Only deactivates the panel, skipping the create or join panel that DisableInUi would
		/// reopen.
		/// </summary>
		public void DisableThisPanel()
		{

			gameObject.SetActive (false);

		}


    }

}
