/*
 * Runs the 12-hour cooldown of the free crate. ClaimCreate stores the unlock time in game data and
 * schedules a notification, then TimeWatch counts down once a second. When the time passes,
 * TimeWatch clears the stored time, flags the free crate as available and re-enables the button.
 * OnEnable resumes the countdown whenever an unlock time is stored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MovementEffects;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Ixnenor.MazeMilitia.Gameplaycode;

namespace torrelio.ui.mazemilitia
{
    public class CrateTimer : MonoBehaviour
    {
        [Header("References")]
        public UnityEngine.UI.Text freeCrateTimerText;
        public UnityEngine.UI.Button freeCrateButton;
        private DateTime TimeLeftToOpenCrate = DateTime.Now;

        void OnEnable()
        {
            // default(DateTime), written when the countdown ends, equals DateTime.MinValue, so a
            // finished cooldown is not resumed.
            if (DataManager.Instance.Gamedata.LastClaimCrateDateTime != DateTime.MinValue)
            {
                TimeLeftToOpenCrate = DataManager.Instance.Gamedata.LastClaimCrateDateTime;
                Timing.RunCoroutine(TimeWatch(InternetTime.CurrentUtcTime));
            }
        }

        private void Awake()
        {
            if (freeCrateButton == null)
            {
                freeCrateButton = GetComponent<UnityEngine.UI.Button>();
            }
            freeCrateTimerText.text = "Ready";
        }

        public void ClaimCreate()
        {
            // Takes the later of network time converted to local and device time. Example: network
            // 10:00 and device 09:30 give a base of 10:00 and an unlock at 22:00.
            DateTime time = (InternetTime.CurrentUtcTime.ToLocalTime() > DateTime.Now) ? InternetTime.CurrentUtcTime.ToLocalTime() : DateTime.Now;
            DataManager.Instance.Gamedata.LastClaimCrateDateTime = (time).AddHours(12);
            TimeLeftToOpenCrate = (time).AddHours(12);            
            freeCrateButton.interactable = false;            
            DataManager.Instance.Gamedata.playerProfile.haveFreeCrate = false;
            DataManager.Instance.SaveGameData(false);
            Timing.RunCoroutine(TimeWatch(InternetTime.CurrentUtcTime));
            LNBase.ScheduleCrateUnlockNotification(TimeLeftToOpenCrate - time);
        }

        IEnumerator<float> TimeWatch(DateTime time)
        {
            yield return 0;//wait for a frame, useful on iOS
            freeCrateButton.interactable = false;
            // Both sides are compared in local time; after the first pass, the current time comes
            // from the device clock.
            while (TimeLeftToOpenCrate.ToLocalTime() > time.ToLocalTime())
            {
                TimeSpan temp = TimeLeftToOpenCrate - time.ToLocalTime();
                if (temp.Hours >= 0 && temp.Minutes >= 0 && temp.Seconds >= 0)
                {
                    // Example: 5 h 3 min 7 s left shows "05 : 03 : 07 ".
                    freeCrateTimerText.text = string.Format("{0:00} : {1:00} : {2:00} ", temp.Hours, temp.Minutes, temp.Seconds);
                    time = DateTime.Now;
                    yield return Timing.WaitForSeconds(1.0f);
                }
                else
                {
                    break;
                }
            }
            // Reached both when time runs out and when the remaining span turns negative.
            LNBase.CancelNotification(TypedNotification.CrateUnlock);            
            DataManager.Instance.Gamedata.LastClaimCrateDateTime = default(DateTime);
            DataManager.Instance.Gamedata.playerProfile.haveFreeCrate = true;
            DataManager.Instance.SaveGameData(false);
            freeCrateTimerText.text = "Ready!";
            freeCrateButton.interactable = true;
        }
    }
}
