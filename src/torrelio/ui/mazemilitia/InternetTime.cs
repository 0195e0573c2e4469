/*
 * Holds a static UTC clock and, on Awake, either fetches time text from timeURL or uses the device
 * clock. The first assignment to CurrentUtcTime destroys the DataManager object and loads the
 * "Mainmenu" scene, so with useInternetTime that scene load waits for the request to finish. The
 * getter returns the device's UtcNow.
 */
namespace torrelio.ui.mazemilitia
{
    using UnityEngine;
    using MovementEffects;
    using System.Collections.Generic;
    using System;
    using Ixnenor.MazeMilitia.Gameplaycode;

    public class InternetTime : MonoBehaviour
    {
        public string timeURL;

        static DateTime _currentUtcTime = System.DateTime.UtcNow;

        static InternetTime Instance;

        static public DateTime CurrentUtcTime {
            get {
                return DateTime.UtcNow;
            }
            // Needs Instance set, which Awake does before any assignment; isLoadedOnce limits the
            // scene load to the first assignment.
            set{
                _currentUtcTime = value;
                if (!Instance.isLoadedOnce) {
                    Instance.isLoadedOnce = true;
                    Instance.LoadNextScene ();
                }
            }
        }
        public bool useInternetTime;
        bool isLoadedOnce = false;

        void Awake()
        {
            Utility.InitializeSingleton(ref Instance, this);
            if (useInternetTime)
            {
                Timing.RunCoroutine(CurrentUTCTimeFromServer());
            }
            else
            {
                CurrentUtcTime = DateTime.UtcNow;
            }
        }

        public IEnumerator<float> CurrentUTCTimeFromServer()
        {
            WWW www = new WWW(timeURL);
            // Polls the request, yielding two frames per check.
            while (!www.isDone)
            {
                yield return 0;
                yield return 0;
            }
            if (string.IsNullOrEmpty(www.error))
            {
                DateTime checktime = System.DateTime.UtcNow;
                // Unparseable text falls back to the device clock, so every path still assigns
                // CurrentUtcTime.
                if (!System.DateTime.TryParse(www.text, out checktime))
                    checktime = System.DateTime.UtcNow;
                CurrentUtcTime = checktime.ToUniversalTime();
            }
            else
            {
                CurrentUtcTime = System.DateTime.UtcNow;
            }
            www.Dispose();
        }

        void LoadNextScene(){
            Destroy(DataManager.Instance.gameObject);
            Utility.LoadScene("Mainmenu");
        }
    }
}
