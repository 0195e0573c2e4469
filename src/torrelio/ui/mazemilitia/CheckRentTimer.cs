/*
 * Counts down a weapon rental for the gun button this component sits on and locks the item when
 * time runs out. StartRentTime starts the coroutine and keeps its handle for StopRentTimer to
 * kill, and the gameObject name identifies the item for the notification and the lock.
 */
using System;
using System.Collections.Generic;

using UnityEngine;


namespace torrelio.ui.mazemilitia
{
    public class CheckRentTimer : MonoBehaviour
    {
        MovementEffects.CoroutineHandle timer;

        public void StartRentTime(DateTime time)
        {
            timer = MovementEffects.Timing.RunCoroutine(TimeWatch(time));
        }
        public void StopRentTimer()
        {
            MovementEffects.Timing.KillCoroutines(timer);
        }

        IEnumerator<float> TimeWatch(DateTime time)
        {
            yield return 0f;
            // Schedules the rent notification for the span left before expiry.
            LNBase.ScheduleWeaponRentNotification(time - InternetTime.CurrentUtcTime, gameObject.name);
            while (time > InternetTime.CurrentUtcTime)
            {
                // Only Hours, Minutes and Seconds are shown, so 1 day 2 h 3 min 4 s displays 02 :
                // 03 : 04.
                TimeSpan temp = time.ToLocalTime() - InternetTime.CurrentUtcTime.ToLocalTime();
                // Updates the text only while this object's button is the selected one.
                if (MainMenuManager.Instance.gunSelectPanel.gunsButtons[MainMenuManager.Instance.gunSelectPanel.selectedBtnNo].gameObject == gameObject)
                    MainMenuManager.Instance.gunSelectPanel.RentTimeeText.text = string.Format("Rent Time Left : {0:00} : {1:00} : {2:00} ", temp.Hours, temp.Minutes, temp.Seconds);
                yield return MovementEffects.Timing.WaitForSeconds(1f);
            }
            LNBase.CancelNotification(TypedNotification.WeaponRent);
            TimerConnection.Instance.LockItem(gameObject.name);
        }
    }
}
