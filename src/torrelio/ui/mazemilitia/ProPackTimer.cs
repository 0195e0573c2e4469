/*
 * Drives the ProPack panel: it shows "Unlimited" once the pack is bought, and otherwise offers a
 * timed activation through a rewarded video, counting down to the end time saved as
 * LastPropackTime. OnEnable rebuilds button and label state from the profile flags and resumes a
 * running countdown. PropackTimeADD sets or extends the end time and starts TimeWatch. TimeWatch
 * ticks once a second and, at expiry, clears the saved end, resets the activation flag and fires
 * propackTimerStop. The countdown coroutine handle is kept in propacktimer and killed before each
 * restart.
 */
namespace torrelio.ui.mazemilitia
{
    using MovementEffects;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.Networking;
    using UnityEngine.UI;
    using Ixnenor.MazeMilitia.Gameplaycode;

    public class ProPackTimer : MonoBehaviour
    {
        [Header("References")]
        public Text TimeRemainingText;
        public Text proPackTimer;
        public Text inActiveText;
        public Button buyPropackButton;
        public Button activateButton;

        /// <summary>
        /// End of the running activation, compared by TimeWatch against local time each tick.
        /// </summary>
        private DateTime TimeLeftStartPropack = DateTime.Now;
        /// <summary>
        /// Optional callbacks raised when an activation starts and when its countdown ends; null
        /// means no listener.
        /// </summary>
        public Action propackTimerStart;
        public Action propackTimerStop;
        CoroutineHandle propacktimer;

        private void OnPropackTimerStart()
        {
            if (propackTimerStart != null)
            { propackTimerStart(); }
        }
        private void OnPropackTimerStop()
        {
            if (propackTimerStop != null)
            { propackTimerStop(); }
        }

        public void OnEnable()
        {

            // A purchased pack has no expiry, so any countdown is stopped and both buttons are
            // made non-clickable or hidden.
            if (DataManager.Instance.Gamedata.playerProfile.hasPropackPurchased)
            {
                Timing.KillCoroutines(propacktimer);
                if (inActiveText != null)
                {
                    inActiveText.gameObject.SetActive(false);
                }
                if (TimeRemainingText != null)
                {
                    TimeRemainingText.gameObject.SetActive(true);
                }
                if (proPackTimer != null)
                {
                    proPackTimer.text = "Unlimited";

                    proPackTimer.gameObject.SetActive(true);
                }

                // On the in-game respawn screen the activate button is hidden outright; on the
                // dashboard it stays visible but not clickable.
                if (MainMenuManager.Instance.inGameRespawn.gameObject.activeInHierarchy)
                {
                    activateButton.gameObject.SetActive(false);
                }
                else
                {
                    activateButton.interactable = false;
                }
                if (buyPropackButton != null)
                {
                    buyPropackButton.interactable = false;
                }
            }
            else
            {
                if (MainMenuManager.Instance.inGameRespawn.gameObject.activeInHierarchy)
                {
                    if (!DataManager.Instance.Gamedata.playerProfile.hasProPackActivated)
                    {
                        // && binds tighter than ||, so this reads NetworkServer.active ||
                        // (GameManager exists && fewer than 65 seconds left). For example, 64
                        // seconds left hides activation and shows 00:00:00, and the early return
                        // skips the countdown and label setup below.
                        if (NetworkServer.active || GameManager.Instance != null && GameManager.Instance.secondsRemainingInRound < 65)
                        {
                            activateButton.gameObject.SetActive(false);
                            proPackTimer.text = "00:00:00";
                            proPackTimer.gameObject.SetActive(true);
                            return;
                        }

                        activateButton.gameObject.SetActive(true);
                        activateButton.interactable = true;
                    }
                    else
                    {
                        activateButton.gameObject.SetActive(false);
                    }
                }
                else
                {
                    if (activateButton != null)
                    {
                        activateButton.gameObject.SetActive(true);
                        activateButton.interactable = true;
                    }
                    if (buyPropackButton != null)
                    {
                        buyPropackButton.gameObject.SetActive(true);
                        buyPropackButton.interactable = true;
                    }
                }
                // Resumes the countdown after the panel is re-enabled, starting from the saved end
                // time.
                if (DataManager.Instance.Gamedata.playerProfile.hasProPackActivated)
                {
                    TimeLeftStartPropack = DataManager.Instance.Gamedata.LastPropackTime;
                    Timing.KillCoroutines(propacktimer);
                    propacktimer = Timing.RunCoroutine(TimeWatch(InternetTime.CurrentUtcTime));
                }
                else
                {
                    proPackTimer.gameObject.SetActive(false);
                    if (TimeRemainingText != null)
                    {
                        TimeRemainingText.gameObject.SetActive(false);
                    }
                    if (inActiveText != null)
                    {
                        inActiveText.gameObject.SetActive(true);
                    }
                }
            }
        }

        /// <summary>
        /// Clears the saved end time and re-runs OnEnable so the panel is rebuilt from the current
        /// profile flags.
        /// </summary>
        public void ProPackPurchased()
        {
            DataManager.Instance.Gamedata.LastPropackTime = DateTime.MinValue;
            DataManager.Instance.SaveGameData();
            OnEnable();
        }

        public void OnProPackActivated()
        {
            if (MainMenuManager.Instance.inGameRespawn.gameObject.activeInHierarchy)
                Analytics.LogRespawnScreenItemClick("PropackButton");
            else
                Analytics.LogDashboardScreenItemClick("PropackButton");

            // The first callback runs when the video is watched and grants the activation. The
            // second runs when no video is available and shows a popup, which on the dashboard
            // also registers a buy action.
            HeyzapAdManager.Instance.ViewRewardBasedVideo(() =>
            {
                PassPropackTimer();
            }, () =>
            {
                if (MainMenuManager.Instance)
                {
                    if (MainMenuManager.Instance.inGameRespawn.gameObject.activeInHierarchy)
                    {

                        MainMenuManager.Instance.popupPanel1.SetAtlasPopupValue("Video inventory not available, Please try later.",
                           "Popup/Propack", true, true, false);
                        MainMenuManager.Instance.popupPanel1.OpenPopup();
                    }
                    else
                    {
                        MainMenuManager.Instance.popupPanel1.SetPopupForPayBuyEquipButton("Video inventory not available, Please try later or buy.",
                       "Popup/Propack", buy: true);
                        MainMenuManager.Instance.popupPanel1.OpenPopup();
                        MainMenuManager.Instance.popupPanel1.RegisterBuyButton(() =>
                        {
                            IAPurchaser.Instance.BuyPropack();
                        });
                    }
                }
            });
        }

        public void PassPropackTimer()
        {
            PropackTimeADD(DataManager.Instance.propackActivationMinutes);
        }

        public void PropackTimeADD(float timeAdd)
        {

            // Does nothing once the pack is bought.
            if (!DataManager.Instance.Gamedata.playerProfile.hasPropackPurchased)
            {
                if (!MainMenuManager.Instance.dailybonusPropack)
                {
                    MainMenuManager.Instance.popupPanel1.SetAtlasPopupValue("Congratulations, You got ProPack for 10 Minutes.", "Popup/Propack",
                    true, true, false, true);
                    MainMenuManager.Instance.popupPanel1.OpenPopup();
                }
                // Uses the later of the server-derived time and the device clock, in local time,
                // as the start.
                DateTime currenttime = InternetTime.CurrentUtcTime.ToLocalTime() > DateTime.Now ? InternetTime.CurrentUtcTime.ToLocalTime() : DateTime.Now;

                // An active activation is extended from its existing end, so an end of 12:05 plus
                // 10 minutes becomes 12:15. Otherwise the new end is the start plus timeAdd.
                if (DataManager.Instance.Gamedata.playerProfile.hasProPackActivated)
                {
                    var proPackTime = DataManager.Instance.Gamedata.LastPropackTime;
                    proPackTime = proPackTime.AddMinutes(timeAdd);

                    DataManager.Instance.Gamedata.LastPropackTime = proPackTime;
                    TimeLeftStartPropack = proPackTime;
                    Timing.KillCoroutines(propacktimer);
                    propacktimer = Timing.RunCoroutine(TimeWatch(InternetTime.CurrentUtcTime));
                }
                else
                {
                    DataManager.Instance.Gamedata.LastPropackTime = currenttime.AddMinutes(timeAdd);
                    TimeLeftStartPropack = currenttime.AddMinutes(timeAdd);
                    Timing.KillCoroutines(propacktimer);
                    propacktimer = Timing.RunCoroutine(TimeWatch(InternetTime.CurrentUtcTime));
                }
                DataManager.Instance.Gamedata.playerProfile.hasProPackActivated = true;
                DataManager.Instance.SaveGameData();
                Analytics.LogEvent("PropackTimerActivated");
                OnPropackTimerStart();
                MainMenuManager.Instance.dailybonusPropack = false;
            }

        }

        /// <summary>
        /// The first tick compares against the passed-in time; later ticks use DateTime.Now.
        /// </summary>
        IEnumerator<float> TimeWatch(DateTime time)
        {
            yield return 0;
            proPackTimer.gameObject.SetActive(true);

            if (MainMenuManager.Instance.inGameRespawn.gameObject.activeInHierarchy)
            {
                activateButton.gameObject.SetActive(false);
            }
            if (inActiveText != null)
            {
                inActiveText.gameObject.SetActive(false);
            }
            if (TimeRemainingText != null)
            {
                TimeRemainingText.gameObject.SetActive(true);
            }

            while (TimeLeftStartPropack.ToLocalTime() > time.ToLocalTime())
            {
                // Only the Hours component is printed, so whole days are dropped; a 10 minute span
                // prints "00 : 10 : 00 ".
                var temp = (TimeLeftStartPropack) - time.ToLocalTime();

                // A negative component means the end has passed; breaking out runs the same expiry
                // steps as finishing the loop.
                if (temp.Hours >= 0 && temp.Minutes >= 0 && temp.Seconds >= 0)
                {
                    proPackTimer.text = string.Format("{0:00} : {1:00} : {2:00} ", temp.Hours, temp.Minutes, temp.Seconds);
                    time = DateTime.Now;
                    yield return Timing.WaitForSeconds(1f);
                }
                else
                {
                    break;
                }
            }
            // MinValue marks no activation, and the flag reset and save below keep OnEnable from
            // resuming after expiry.
            DataManager.Instance.Gamedata.LastPropackTime = DateTime.MinValue;
            proPackTimer.gameObject.SetActive(false);

            if (inActiveText != null)
            {
                inActiveText.gameObject.SetActive(true);
            }
            if (TimeRemainingText != null)
            {
                TimeRemainingText.gameObject.SetActive(false);
            }
            if (MainMenuManager.Instance.inGameRespawn.gameObject.activeInHierarchy)
            {
                activateButton.gameObject.SetActive(true);
            }

            DataManager.Instance.Gamedata.playerProfile.hasProPackActivated = false;
            DataManager.Instance.SaveGameData();
            // Listeners hear the stop only after the state is saved.
            OnPropackTimerStop();
        }
    }
}
