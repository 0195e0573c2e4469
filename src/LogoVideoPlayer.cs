/*
 * Runs the first screen. Outside the editor it starts the OBB fetch, waits one second, then shows
 * the loading panel with a randomly chosen set. After a short delay it activates the internetTime
 * object, if one is assigned.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Ixnenor.MazeMilitia.Gameplaycode;
using Object = UnityEngine.Object;

public class LogoVideoPlayer : MonoBehaviour
{
    public LoadingPanel loadingScreen;
    public List<int> loadingIndex = new List<int> { 2, 3, 1, 5, 4, 6 };
    private bool _isLogoRevealPlayed = false;
    public GameObject internetTime;
    public DownloadObbExample obbDownloader;

    private IEnumerator Start()
    {
        if (!Application.isEditor)
        {
            obbDownloader.OnFetchObbClicked();
        }

        yield return new WaitForSeconds(1f);

        DecideLoadingScreen();
    }

    private void DecideLoadingScreen()
    {
        // The int overload of Range excludes its upper bound, so randomindex is 1 to 6.
        int randomindex = UnityEngine.Random.Range(1, 7);

        PlayerPrefs.SetInt("loadingIndexOnFirstScreen", randomindex);
        loadingScreen.loadingSetNo = randomindex;
        loadingScreen.gameObject.SetActive(true);
        this.InvokeAction(GetTime, 0.5f);
    }

    #region When User has Internet Connection

    private void GetTime()
    {
        if (internetTime != null)
        {
            internetTime.SetActive(true);
            return;
        }
    }

    private void LoadNextScene()
    {
        Utility.LoadScene("Mainmenu", false);
    }

    #endregion

    private void OnApplicationPause(bool isPaused)
    {
        // Re-rolls the loading screen only when the app resumes, and only once _isLogoRevealPlayed
        // is true.
        if (!isPaused && _isLogoRevealPlayed)
        {
            DecideLoadingScreen();
        }
    }
}
