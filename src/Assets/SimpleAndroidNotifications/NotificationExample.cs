/*
 * Test screen for local notifications: OnGUI draws four full-width buttons, each a fifth of the
 * screen high, that schedule sample notifications through LNBase or cancel all pending ones
 * through NotificationManager.
 */
using System;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications
{
    /// <summary>
    /// Settings for one notification; sound, vibration and light are on by default, and the sound
    /// is named "sound".
    /// </summary>
    public class NotificationParams
    {
        public int Id;
        public TimeSpan Delay;
        public string Title;
        public string Message;
        public string Ticker;
        public bool Sound = true;
        public string SoundName = "sound";
        public bool Vibrate = true;
        public bool Light = true;
        public NotificationIcon SmallIcon;
        public Color SmallIconColor;
        public string LargeIcon;
    }

    public class NotificationExample : MonoBehaviour
    {
        public void OnGUI()
        {
            if (GUILayout.Button("Weapon Upgrade",
                    GUILayout.Height(Screen.height * 0.2f), GUILayout.Width(Screen.width)))
            {
				DebugHelper.Log("Weapon Upgrade from NotificationExample");
				// Scheduled to fire five seconds after the tap.
				LNBase.ScheduleWeaponUpdgradeNotification(TimeSpan.FromSeconds(5));
            }
			if (GUILayout.Button("Crate Unlock",
					GUILayout.Height(Screen.height * 0.2f), GUILayout.Width(Screen.width)))
			{
				DebugHelper.Log("CrateUnlock from NotificationExample");
				LNBase.ScheduleCrateUnlockNotification(TimeSpan.FromSeconds(5));
			}

			if (GUILayout.Button("Clan Timer",
					GUILayout.Height(Screen.height * 0.2f), GUILayout.Width(Screen.width)))
			{
				DebugHelper.Log("Clan Timer from NotificationExample");
				// Passes two spans, 10 and 5 seconds, whose roles are set by LNBase.
				LNBase.ScheduleClanTimerNotification(TimeSpan.FromSeconds(10) ,TimeSpan.FromSeconds(5));
			}
            if (GUILayout.Button("Cancel all",
                    GUILayout.Height(Screen.height * 0.2f), GUILayout.Width(Screen.width)))
            {
                NotificationManager.CancelAll();
            }
        }
    }
}
