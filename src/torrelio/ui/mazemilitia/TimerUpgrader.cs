/*
 * Schedules gun upgrade timers. UnlockItem saves an end time under "unlockupgradetime" plus the
 * gun name and restarts that gun button's CheckUpgradeTimer, which calls LockItem back at expiry.
 * LockItem deletes the key if it exists; once MainMenuManager exists and two more seconds pass, it
 * asks the gun select panel to end that gun's upgrade timer. After Start's two end-of-frame waits,
 * InternetTimeChecker ends every listed upgrade whose saved end has passed. Both shortening
 * methods rewrite the saved end through UnlockItem, so the button's timer restarts with the new
 * value.
 */
namespace torrelio.ui.mazemilitia {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using MovementEffects;

    public class TimerUpgrader : MonoBehaviour
    {
        public static TimerUpgrader Instance;

        void Awake()
        {
            if (Instance == null)
                Instance = this;
        }

        IEnumerator Start()
        {
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            Timing.RunCoroutine(InternetTimeChecker());
        }
        // To unlock gun
        public void UnlockItem(string itemname, DateTime unlocktime)
        {
            SaveUnlockItem(itemname, unlocktime);

            for (int i = 0; i < MainMenuManager.Instance.gunSelectPanel.gunsButtons.Length; i++)
            {
                if (MainMenuManager.Instance.gunSelectPanel.gunsButtons[i].name == itemname)
                {
                    // Requires each matching button to carry a CheckUpgradeTimer component.
                    MainMenuManager.Instance.gunSelectPanel.gunsButtons[i].GetComponent<CheckUpgradeTimer>().StartRentTime(unlocktime);

                }
            }
        }
        //To lock gun
        public void LockItem(string itemname)
        {
           DeleteUnlockItem(itemname);
        }
        
        public void MinusTimeFromUpgradeTimer(string _gunName)
        {
            var unlockTime = DataManager.Instance.LoadData<DateTime>("unlockupgradetime" + _gunName);
            // Moves the saved end earlier by watchVideoToSkipMinute minutes; an end of 15:30 with
            // 10 minutes becomes 15:20.
            UnlockItem(_gunName, unlockTime.Subtract(new TimeSpan(0, 0, DataManager.Instance.watchVideoToSkipMinute, 0)));
        }

        public void ClearTimerForPaidUpgrade(string _gunName)
        {
            var unlockTime = DataManager.Instance.LoadData<DateTime>("unlockupgradetime" + _gunName);

            // Subtracts a span built from the saved end's day of month as days plus its hour,
            // minute and second. An end of the 5th at 14:30:00 becomes midnight on the date five
            // days earlier.
            UnlockItem(_gunName, unlockTime.Subtract(new TimeSpan(unlockTime.Day, unlockTime.Hour, unlockTime.Minute, unlockTime.Second)));
        }
        
        void SaveUnlockItem(string name, DateTime unlocktime)
        {
            // Save unlock time
            DataManager.Instance.SaveData(unlocktime, "unlockupgradetime" + name);
        }

        void DeleteUnlockItem(string name)
        {
            // Only an existing key triggers the panel update, so repeated locks of the same gun do
            // nothing further.
            if (ES2.Exists("unlockupgradetime" + name))
            {
                // delete unlock time
                ES2.Delete("unlockupgradetime" + name);

                Timing.RunCoroutine(CheckForInstance(name));
            }
        }
        IEnumerator<float> CheckForInstance(string name)
        {
            // Polls every two frames until the main menu manager exists, then waits two seconds
            // before touching the panel.
            while (MainMenuManager.Instance == null)
            {
                yield return 0;
                yield return 0;
            }
            yield return Timing.WaitForSeconds(2f);
            MainMenuManager.Instance.gunSelectPanel.EndGunUpgradeTimer(name);
        }

        IEnumerator<float> LocalTimeChecker()
        {
            yield return 0;
            for (int i = 0; i < DataManager.Instance.Gamedata.Unlockgun.Count; i++)
            {
                if (ES2.Exists("unlockupgradetime" + DataManager.Instance.Gamedata.Unlockgun[i]))
                {
                    var unlockTime = DataManager.Instance.LoadData<DateTime>("unlockupgradetime" + DataManager.Instance.Gamedata.Unlockgun[i]);

                    if (DateTime.UtcNow >= unlockTime)
                    {
                        LockItem(DataManager.Instance.Gamedata.Unlockgun[i]);
                    }
                }
            }
        }

        IEnumerator<float> InternetTimeChecker()
        {
            yield return 0;
            for (int i = 0; i < DataManager.Instance.Gamedata.Unlockgun.Count; i++)
            {
                if (ES2.Exists("unlockupgradetime" + DataManager.Instance.Gamedata.Unlockgun[i]))
                {
                    var unlockTime = DataManager.Instance.LoadData<DateTime>("unlockupgradetime" + DataManager.Instance.Gamedata.Unlockgun[i]);

                    if (InternetTime.CurrentUtcTime >= unlockTime)
                    {
                        // This class's locking path does not change Unlockgun during the loop, so
                        // the index needs no step back, unlike the rent sweep in TimerConnection.
                        LockItem(DataManager.Instance.Gamedata.Unlockgun[i]);
                    }
                }
            }
        }
    }
}
