/*
 * Switches the shared loading panel on and off, either directly or through a ScreenFader fade, and
 * runs caller actions around the switch. Start subscribes to scene loads, so entering LobbyScene
 * hides the panel unless the LAN disconnect flag is set and fires the one-shot
 * onLanLobbySceneLoaded action; OnDisable unsubscribes. It also applies stored audio settings and
 * toggles a debug flag, audio and this canvas's raycaster.
 */
using torrelio.ui.mazemilitia;
using UnityEngine;
using UnityEngine.SceneManagement;
using Ixnenor.MazeMilitia.Gameplaycode;
using LoadingPanel = Ixnenor.MazeMilitia.Gameplaycode.LoadingPanel;
using System.Collections;
using System;

namespace torrelio.ui.mazemilitia {
public class StartScreenUIManager : MonoBehaviour
{
    public static StartScreenUIManager Instance;

    public LoadingPanel loadingPanel;
    [HideInInspector]
    public bool printTransfornSyncLog = false, disconnectedFromServerInLan = false;

    /// <summary>
    /// One-shot: it is cleared after it runs, so it must be set again before each lobby load.
    /// </summary>
    public Action onLanLobbySceneLoaded;

    private void OnLanLobbySceneLoaded()
    {
        if (onLanLobbySceneLoaded != null)
        {
            onLanLobbySceneLoaded();
            onLanLobbySceneLoaded = null;
        }
    }

    private void OnSceneWasLoaded(Scene loadedScene, LoadSceneMode loadSceneMode)
    {
        if (loadedScene.name == "LobbyScene")
        {
            // After a LAN disconnect the loading screen is left on when the lobby appears.
            if (!disconnectedFromServerInLan)
            {
                EnableLoadingScreen(false);
            }

            OnLanLobbySceneLoaded();
        }
    }

    public void SetAudioSettings()
    {

        AudioManager.Instance.MuteCategory("SFX", DataManager.Instance.Gamedata.gameSettings.sfxOn);
        
        AudioManager.Instance.SetCategoryVolume("Music", DataManager.Instance.Gamedata.gameSettings.musicVolume / 10.0f);
    }

    //called from unity button.
    public void EnableTransformSyncLog()
    {
        printTransfornSyncLog = !printTransfornSyncLog;

    }

    public void EnableAudio()
    {
        AudioManager.Instance.enableAudio = !AudioManager.Instance.enableAudio;
    }
    

    public void EnableLoadingScreen(bool isEnable, Action action = null, float fadeInTime = 0.5f, float fadeOutTime = 0.5f, Action endAction = null, int loadingindex = -1, String text = "")
    {
        // True only when the request changes the panel state: hiding an active panel or showing an
        // inactive one.
        bool validation = (loadingPanel.gameObject.activeInHierarchy && !isEnable) || (!loadingPanel.gameObject.activeInHierarchy && isEnable);

        DebugHelper.Log("Loading Panel status change allowed : " + isEnable);
        if (validation)
        {
            // With both fades at zero, as in StartGameUI.DecideLoadingScreen, the panel switches
            // immediately and action then endAction run in that order.
            if (fadeInTime == 0 && fadeOutTime == 0)
            {
                loadingPanel.loadingSetNo = loadingindex;
                loadingPanel.customText = text;
                loadingPanel.gameObject.SetActive(isEnable);
                if (action != null)
                {
                    action();
                }
                if (endAction != null)
                {
                    endAction();
                }
                return;
            }

            // The switch and action run when the fader invokes this callback; endAction is handed
            // to the fader rather than called here.
            TransitPanel(() =>
            {
                loadingPanel.loadingSetNo = loadingindex;
                loadingPanel.customText = text;
                loadingPanel.gameObject.SetActive(isEnable);
                if (action != null)
                {
                    action();
                }
            }, fadeInTime, fadeOutTime, endAction);

            return;
        }
        
        // The panel is already in the requested state, so the actions run at once with no fade.
        if (action != null)
            action();
        
        if (endAction != null)
        {
            endAction();
            return;
        }
    }
    
    public void EnableLoadingScreenForQuickPlay(bool isEnable, Action action = null, float fadeInTime = 0.0f, float fadeOutTime = 0.0f, Action endAction = null)
    {

        // Fades only when showing while the panel is already up; the panel is never toggled here,
        // and only action runs inside the fade.
        bool validation = isEnable && loadingPanel.gameObject.activeInHierarchy;

        if (validation)
        {
            TransitPanel(() =>
            {
                if (action != null)
                {
                    action();
                }
            }, fadeInTime, fadeOutTime, endAction);
            
            return;
        }
        
        if (action != null)
            action();
        
        if (endAction != null)
        {
            endAction();
            return;
        }
    }

    public void TransitPanel(Action action, float fadeInTime = 0.5f, float fadeOutTime = 0.5f, Action endAction = null)
    {
        // The first callback slot is passed null, and action and endAction go to the fader's later
        // slots.
        ScreenFader.Instance.StartFadeInOut(fadeInTime, fadeOutTime,null, action, endAction);
    }

    //called from unity
    public void DisableLodingScreen(float time)
    {
        StartCoroutine(DisableLoadingScreenCoroutine(time));
    }

	IEnumerator DisableLoadingScreenCoroutine(float time)
	{
		// Waits in scaled time, then hides the panel with the default half-second fades.
		yield return new WaitForSeconds(time);
		EnableLoadingScreen(false);
	}

    public void EnableInputForGamePlayUI(bool isEnable)
    {
        // Turns raycasting on this canvas off or on, so its UI ignores or accepts touches.
        GetComponent<UnityEngine.UI.GraphicRaycaster>().enabled = isEnable;
    }
    
    void Awake()
    {
        Utility.InitializeSingleton(ref Instance, this, true);
    }

    void OnEnable()
    {
    }

    void Start()
    {
        SceneManager.sceneLoaded += OnSceneWasLoaded;
    }

    void Update()
    {

    }

    void OnDisable()
    {
        SceneManager.sceneLoaded -= OnSceneWasLoaded;
    }
}

}
