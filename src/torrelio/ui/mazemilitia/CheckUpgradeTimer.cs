/*
 * Counts down once per second to a gun's stored upgrade deadline. While this button is the
 * selected one, it shows the remaining hours, minutes and seconds on the gun select panel. When
 * the deadline passes, it hands the gun name to TimerUpgrader.LockItem.
 */
namespace torrelio.ui.mazemilitia {
    using MovementEffects;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;

    public class CheckUpgradeTimer : MonoBehaviour
    {
        CoroutineHandle timer;
        bool isTimerStarted = false;
        /// <summary>
        /// Calling this again while a countdown runs kills the old coroutine and recurses, so at
        /// most one countdown per button is live.
        /// </summary>
        public void StartRentTime(DateTime time)
        {
            if (!isTimerStarted)
            {
                timer = Timing.RunCoroutine(TimeWatch(time));
                isTimerStarted = true;
            }
            else
            {
                StopRentTimer();
                StartRentTime(time);
            }
        }
        public void StopRentTimer()
        {
            Timing.KillCoroutines(timer);
            isTimerStarted = false;
        }
        IEnumerator<float> TimeWatch(DateTime time)
        {
            yield return 0;
            while (time > InternetTime.CurrentUtcTime)
            {
                var temp = time.ToLocalTime() - InternetTime.CurrentUtcTime.ToLocalTime();

                // Only the selected button may write the shared label, so unselected buttons keep
                // counting silently.
                if (MainMenuManager.Instance.gunSelectPanel.gunsButtons[MainMenuManager.Instance.gunSelectPanel.selectedBtnNo].gameObject == gameObject)
                    MainMenuManager.Instance.gunSelectPanel.gunSelectBtn[2].transform.GetChild(0).GetComponent<Text>().text = string.Format("{0:00} : {1:00} : {2:00} ", temp.Hours, temp.Minutes, temp.Seconds);
                yield return Timing.WaitForSeconds(1f);
            }
            TimerUpgrader.Instance.LockItem(this.gameObject.name);
        }
    }
}
