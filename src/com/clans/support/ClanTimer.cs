using System;
using System.Globalization;
using UnityEngine;
using com.clans.server;
using com.ixnenor.mazemilitia;

namespace com.clans.support
{
    /// <summary>
    /// The clan war start time. The leader picks a local hour and minute; the time goes to the clan
    /// through the server as universal time, and a universal time received by push is kept as the
    /// local start time (PlayerPrefs "ClanStartTime") with reminders 15 and 5 minutes before.
    /// </summary>
    public class ClanTimer : MonoBehaviour
    {
        public static ClanTimer Instance;

        void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
        }

        public void SetClanWarTimers(int hour, int minutes)
        {
            DateTime startTime = DateTime.Today.AddHours(hour).AddMinutes(minutes);
            if (startTime < DateTime.Now)
            {
                startTime = startTime.AddDays(1);
            }
            string universalTime = startTime.ToUniversalTime().ToString("o", CultureInfo.InvariantCulture);
            ClanManager.Instance.SendClanTime(UserProfileInfo.UID, universalTime);
            SetClanTimerFromUniversalTime(universalTime);
        }

        public void SetClanTimerFromUniversalTime(string universalTime)
        {
            DateTime startTime = DateTime.Parse(universalTime, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind).ToLocalTime();
            PlayerPrefs.SetString("ClanStartTime", startTime.ToBinary().ToString());
            TimeSpan delay = startTime - DateTime.Now;
            LNBase.ScheduleClanTimerNotification(delay - TimeSpan.FromMinutes(15), delay - TimeSpan.FromMinutes(5));
            com.clans.UI.UIManager.Instance.clanPanel.myClanWarPanel.CheckForClanTimerExistance();
            com.clans.UI.UIManager.Instance.clanPanel.myClanPanel.myClanMemberPanel.ClanTimerChecker();
        }

        // the time left to a kept start shows on the clan war and member panels
        void Update()
        {
            TimeSpan timeLeft = PlayerPrefs.HasKey("ClanStartTime") ? DateTime.FromBinary(long.Parse(PlayerPrefs.GetString("ClanStartTime"))) - DateTime.Now : TimeSpan.Zero;
            if (timeLeft > TimeSpan.Zero)
            {
                com.clans.UI.UIManager.Instance.clanPanel.myClanWarPanel.SetWarTimerTextInUI(timeLeft.ToString());
                com.clans.UI.UIManager.Instance.clanPanel.myClanPanel.myClanMemberPanel.SetWarTimerTextInUI(timeLeft.ToString());
            }
        }
    }
}
