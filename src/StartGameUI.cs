/*
 * Drives app startup from the first screen: Awake claims the static Instance, shows the stored
 * loading screen without fading and goes on to AppStartProcess, which starts the version check or,
 * when called with false, opens the no-internet popup. EnableMainUI later turns the main menu on
 * once, routes first-time players into the tutorial scene and schedules the UI event registration.
 * The popup's settings action is kept in settingsButtonClicked, which the popup's OK button runs.
 * Login handling waits for MainMenuManager to exist before updating the profile.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using torrelio.ui.mazemilitia;
using MovementEffects;
using UnityEngine;
using com.ixnenor.mazemilitia;
using Ixnenor.MazeMilitia.Gameplaycode;

public class StartGameUI : MonoBehaviour
{
    public static StartGameUI Instance;

    public torrelio.ui.mazemilitia.NoInternetPopup noInternetPopup;
    public Assets.Script.AchievementManagers.AchievementManager achievementManager;
    public torrelio.ui.mazemilitia.TimerConnection timerConnection;

    [HideInInspector] public bool signUpBonusApu = false;

    public List<int> loadingIndex = new List<int> {2, 3, 1, 5, 4, 6, 7};

    private int index = -1;

    private bool _once = false;
    
    private Action settingsButtonClicked;

    void Awake()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        // Only the first instance registers itself, runs startup and subscribes to the login
        // event; a later instance leaves Instance alone.
        if (Instance == null)
        {
            Instance = this;
            DecideLoadingScreen();
            AWSManager.Instance.firstTimeUserLoggedIn += OnFirstTimeUserLoggedIn;
        }
    }

    private void OnDestroy()
    {
        AWSManager.Instance.firstTimeUserLoggedIn -= OnFirstTimeUserLoggedIn;
    }

    public void DecideLoadingScreen()
    {
        // This local index shadows the field; the stored loading screen number defaults to 1 and
        // is handed to the loading panel.
        int index = PlayerPrefs.GetInt("loadingIndexOnFirstScreen", 1);
        int growThisIndex = PlayerPrefs.GetInt("PermanentLoadingScreen", 0);
        // Counts PermanentLoadingScreen down by one on each call and stores it back; from the
        // default 0 the first call writes -1.
        growThisIndex -= 1;
        PlayerPrefs.SetInt("PermanentLoadingScreen", growThisIndex);
        // Zero fade times make StartScreenUIManager switch the panel on at once rather than
        // through a fade.
        StartScreenUIManager.Instance.EnableLoadingScreen(true, null, 0, 0, null, index);
        ProcessAfterFirstLoadingScreen();
    }

    private void ProcessAfterFirstLoadingScreen()
    {
        // Startup passes true, so this first pass goes straight to the version check.
        AppStartProcess(true);
    }

    public void AppStartProcess(bool internetConnected)
    {
        if (internetConnected)
        {
            UpdateChecker.Instance.CheckForUpdatedVersion();
        }
        else
            ShowInternetPopup(null, true);
    }

    public void EnableMainUI()
    {
        // The panels and the deferred event registration run once per instance; the button refresh
        // below runs on every call.
        if (!_once)
        {
            _once = true;
            timerConnection.gameObject.SetActive(true);
            achievementManager.gameObject.SetActive(true);
            UIManager.Instance.dailyGiftBonus.transform.parent.gameObject.SetActive(true);
            UIManager.Instance.mainmenu.gameObject.SetActive(true);
            UIManager.Instance.mainmenuHeadding.gameObject.SetActive(true);

            // Deferred by half a second through InvokeAction; RegisterUiEvents then has
            // StartScreenUIEventRegister subscribe its handlers.
            this.InvokeAction(RegisterUiEvents, 0.5f);

            StartScreenUIManager.Instance.SetAudioSettings();
            // A Tutorial value of 0, which is also the default when unset, sends the player to
            // TutorialScene and hides the main menu panel, heading, daily gift and background.
            if (PlayerPrefs.GetInt("Tutorial", 0) == 0)
            {
                MainMenuManager.Instance.LoadSceneForGamePlay("TutorialScene");
                MainMenuManager.Instance.DisableInUi();
                MainMenuManager.Instance.mainmenuPanels[1].gameObject.SetActive(false);
                MainMenuManager.Instance.mainMenuHeading.gameObject.SetActive(false);
                UIManager.Instance.dailyGiftBonus.transform.parent.gameObject.SetActive(false);
                MainMenuManager.Instance.background.gameObject.SetActive(false);
            }

        }
        
        if (MainMenuManager.Instance != null)
        {
            MainMenuManager.Instance.mainMenuHeading.RefreshLeftSideButtons();
            MainMenuManager.Instance.ManageOnlineMultiplayerButton();
        }
    }

    private void RegisterUiEvents()
    {
        StartScreenUIManager.Instance.GetComponent<StartScreenUIEventRegister>().LateStartMethod();
    }

    public void EnableLoadingScreen(bool enable = true, Action action = null, float fadeInTime = 0.5f, float fadeOutTime = 0.5f)
    {
        StartScreenUIManager.Instance.EnableLoadingScreen(enable, action, fadeInTime, fadeOutTime);
    }

    void OnFirstTimeUserLoggedIn(string uid)
    {
    }

    public void UserLoggedIn()
    {

        Timing.RunCoroutine(ProfileUpdateOnUserLogin());
    }

    IEnumerator<float> ProfileUpdateOnUserLogin()
    {
        // Polls until the main menu manager exists, yielding two frames per check.
        while (MainMenuManager.Instance == null)
        {
            yield return 0;
            yield return 0;
        }

        MainMenuManager.Instance.profilePanel.UserLoggedIn();
    }
    
    public void OnOkButtonClickedOnNoInternetPanelPopup()
    {
        // Holds whichever settings opener ShowInternetPopup last chose; nothing runs if the popup
        // was never shown.
        if (settingsButtonClicked != null) {
            settingsButtonClicked();
        }
    }
    
    public void ShowInternetPopup(Action retryAction = null, bool autoInit = false, bool enableExit = false, String textMessage= "Make Sure You Are Connected To The Internet.")
    {
        // An already visible popup is left as is, so its message and actions are not replaced.
        if (!noInternetPopup.gameObject.activeInHierarchy)
        {
            if (autoInit) {
                settingsButtonClicked = OpenSettingsAndRetryAutomatic;
                // On the automatic path, pressing retry also runs the startup step again, which
                // leads back to the version check.
                retryAction += ProcessAfterFirstLoadingScreen;
            } else {
                settingsButtonClicked = OpenSettingsAndRetryManually;
            }

            // The two calls differ only in the third and fourth flags passed to SetTextMessage,
            // which are swapped when enableExit is set.
            if (enableExit) {
                noInternetPopup.SetTextMessage(textMessage,true,false,false,true,retryAction);
            } else {
                noInternetPopup.SetTextMessage(textMessage, true, false, true, false, retryAction);
            }
            noInternetPopup.gameObject.SetActive(true);
        }
    }

    void OpenSettingsAndRetryAutomatic() {
        NativeSettingApp.Instance.OpenNativeSettingApp();
    }
    
    public void OpenSettingsAndRetryManually() {
        NativeSettingApp.Instance.OpenNativeSettingApp();
    }

    public void OnExitButtonClicked() {
        UnityEngine.Application.Quit();
    }
}
