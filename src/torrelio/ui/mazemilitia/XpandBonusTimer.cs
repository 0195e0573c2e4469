/*
 * Runs the timed experience bonus panel. ActiveXPBonus saves an end time as LastXpandCashBonusTime
 * plus a 150% or 200% flag, then starts TimeWatch. OnEnable resumes the countdown whenever a saved
 * end exists. TimeWatch shows the remaining time once a second, then clears the end time and both
 * flags, saves, and shows the activate button again; the rewarded-video path grants 10 minutes at
 * 150%.
 */
namespace torrelio.ui.mazemilitia {
    using MovementEffects;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;
    using Ixnenor.MazeMilitia.Gameplaycode;

    public class XpandBonusTimer : MonoBehaviour
    {
        [Header("References")]
        public Text xpandBonusTimer;
        public Text xpValues;
        public Text timeRemainningText;
        public Button xpandBonusActiveButton;

        /// <summary>
        /// End of the bonus in local time, read by TimeWatch each tick.
        /// </summary>
        DateTime TimeLeftXPBonus = DateTime.Now;
        CoroutineHandle xpBoosetrtTimer;

        public void OnEnable()
        {
            CheckTextValue();

            // MinValue means no bonus. TimeWatch writes default(DateTime), which equals MinValue,
            // at expiry, so an expired bonus is not resumed.
            if (DataManager.Instance.Gamedata.LastXpandCashBonusTime != DateTime.MinValue)
            {
                TimeLeftXPBonus = DataManager.Instance.Gamedata.LastXpandCashBonusTime;
                Timing.KillCoroutines(xpBoosetrtTimer);
                xpBoosetrtTimer = Timing.RunCoroutine(TimeWatch(InternetTime.CurrentUtcTime));
            }
        }

        public void RefreshXpBonusPanel()
        {
            OnEnable();
        }

        /// <summary>
        /// Hides the countdown until TimeWatch shows it.
        /// </summary>
        void Awake()
        {
            timeRemainningText.gameObject.SetActive(false);
            xpandBonusTimer.gameObject.SetActive(false);
        }

        void CheckTextValue()
        {
            // The label follows the 200% flag alone, so any other state, including no bonus, shows
            // 150%.
            if (DataManager.Instance.Gamedata.playerProfile.hasXp200BoostActivated)
            {
                xpValues.text = "Exp +200%";
            }
            else
            {
                xpValues.text = "Exp +150%";
            }
        }
        public void onActivatedButtonClicked()
        {
            Analytics.LogDashboardScreenItemClick("XPBoostActivateButton");

            // Success grants the bonus; when no video is available, a try-later popup is shown
            // instead.
            HeyzapAdManager.Instance.ViewRewardBasedVideo(()=>
            {
                GetBonusTimeAdd();
            },()=>
            {
                MainMenuManager.Instance.popupPanel1.SetAtlasPopupValue("Video inventory not available, Please try later.", null,
                 true, false, false);
                MainMenuManager.Instance.popupPanel1.OpenPopup();
            });
        }
        public void GetBonusTimeAdd()
        {
            MainMenuManager.Instance.popupPanel1.SetAtlasPopupValue("Congratulations, You got 150% Exp Bonus for 10 Minutes.", "Popup/Exp",
            true, true, false, true);
            MainMenuManager.Instance.popupPanel1.OpenPopup();
            ActiveXPBonus(10, true);
        }
        /// <summary>
        /// Passing false for _150XpBonus selects the 200% flag instead; the two flags are always
        /// set opposite to each other here.
        /// </summary>
        public void ActiveXPBonus(float timeAdd, bool _150XpBonus = true )
        {
            // The later of the server-derived and device clocks, in local time, is the start;
            // 12:00 with timeAdd 10 saves an end of 12:10.
            var currenttime = InternetTime.CurrentUtcTime.ToLocalTime() > DateTime.Now ? InternetTime.CurrentUtcTime.ToLocalTime() : DateTime.Now;

            DataManager.Instance.Gamedata.LastXpandCashBonusTime = currenttime.AddMinutes(timeAdd);
            TimeLeftXPBonus = currenttime.AddMinutes(timeAdd);

            DataManager.Instance.Gamedata.playerProfile.hasXp150BoostActivated = _150XpBonus;
            DataManager.Instance.Gamedata.playerProfile.hasXp200BoostActivated = !_150XpBonus;

            DataManager.Instance.SaveGameData();

            CheckTextValue();
            xpBoosetrtTimer = Timing.RunCoroutine(TimeWatch(InternetTime.CurrentUtcTime));
        }

        IEnumerator<float> TimeWatch(DateTime time)
        {
            yield return 0;

            timeRemainningText.gameObject.SetActive(true);
            xpandBonusTimer.gameObject.SetActive(true);
            xpandBonusActiveButton.gameObject.SetActive(false);
            CheckTextValue();
            // The first tick uses the passed-in time and later ticks use DateTime.Now. Only the
            // Hours component is printed, so whole days are dropped.
            while (TimeLeftXPBonus.ToLocalTime() > time.ToLocalTime())
            {
                var temp = (TimeLeftXPBonus) - time.ToLocalTime();

                // A negative component means the end has passed, and breaking out runs the same
                // reset as finishing the loop.
                if (temp.Hours >= 0 && temp.Minutes >= 0 && temp.Seconds >= 0)
                {
                    xpandBonusTimer.text = string.Format("{0:00} : {1:00} : {2:00} ", temp.Hours, temp.Minutes, temp.Seconds);
                    time = DateTime.Now;
                    yield return Timing.WaitForSeconds(1f);
                }
                else
                {
                    break;
                }
            }
            DataManager.Instance.Gamedata.LastXpandCashBonusTime = default(DateTime);

            DataManager.Instance.Gamedata.playerProfile.hasXp150BoostActivated = false;
            DataManager.Instance.Gamedata.playerProfile.hasXp200BoostActivated = false;
            DataManager.Instance.SaveGameData();


            CheckTextValue();

            timeRemainningText.gameObject.SetActive(false);
            xpandBonusTimer.gameObject.SetActive(false);
            xpandBonusActiveButton.gameObject.SetActive(true);
        }

    }
}
