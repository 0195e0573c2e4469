/*
 * Runs a weapon trial across scene loads. While enabled, it listens for scene loads. Loading
 * "corridors" with no trial active starts one: listeners get true, and the weapon in weaponName is
 * handed to the local player once the game is ready. Returning to "Mainmenu" during a trial ends
 * it, and listeners get false half a second later. weaponName has to be set before the trial scene
 * loads.
 */
using UnityEngine;
using Ixnenor.MazeMilitia.Gameplaycode;
using System;
using System.Collections;
using UnityEngine.SceneManagement;

namespace torrelio.ui.mazemilitia
{
    public class TakeTrial : MonoBehaviour
    {
        public static TakeTrial Instance;
        [HideInInspector]
        public string weaponName;
        public Action<bool> trialSceneLoaded;

        public float takeTrialTime = 120f;
        public int goldRequiredToTakeTrial = 10;
        private bool _isTrialTaken;

        void OnTrialSceneLoaded(bool loaded)
        {
            if (trialSceneLoaded != null)
                trialSceneLoaded(loaded);
        }

        void Awake()
        {
            if (Instance == null)
                Instance = this;
        }

        void OnEnable()
        {
            SceneManager.sceneLoaded += OnLevelFinishedLoading;
        }

        void OnDisable()
        {
            SceneManager.sceneLoaded -= OnLevelFinishedLoading;
        }

        void OnLevelFinishedLoading(Scene scene, LoadSceneMode mode)
        {
            // _isTrialTaken stops a repeat "corridors" load from starting the trial twice. It also
            // ensures "Mainmenu" only reports false after a trial.
            if (_isTrialTaken == false && scene.name == "corridors")
            {
                _isTrialTaken = true;
                OnTrialSceneLoaded(true);
                StartCoroutine(SetWeapon());
            }
            else if (_isTrialTaken == true && scene.name == "Mainmenu")
            {
                _isTrialTaken = false;
                // Waits 0.5 seconds before notifying listeners that the trial has ended.
                StartCoroutine(lateTimer());
            }
        }

        IEnumerator lateTimer()
        {
            yield return new WaitForSeconds(0.5f);
            OnTrialSceneLoaded(false);
        }

        IEnumerator SetWeapon()
        {
            yield return new WaitForSeconds(0.5f);

            // GameManager and its local player are polled every two frames after the 0.5-second
            // wait. The wait has no limit, so the weapon is granted only once both exist.
            while (GameManager.Instance == null)
            {
                yield return 0;
                yield return 0;
            }
            while (GameManager.Instance.LocalPlayer == null)
            {
                yield return 0;
                yield return 0;
            }
            GameManager.Instance.LocalPlayer.weaponManager.TakeTrialOfWeapon(weaponName);
            Analytics.LogEventWithParam("TakeTrial", "gunName",weaponName);
        }
    }
}
