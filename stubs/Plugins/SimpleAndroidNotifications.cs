// Stand-in for Simple Android Notifications: a device's notifications are not rebuilt; the manager keeps and logs what is scheduled.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications
{
    public enum NotificationIcon
    {
        Bell,
        Clock,
        Star
    }

    // Stand-in only: one scheduled notification.
    public class ScheduledNotification
    {
        public int Id;
        public DateTime FireAt;
        public string Title;
        public string Message;
        public Color SmallIconColor;
        public NotificationIcon SmallIcon;
        public string SoundName;
    }

    public static class NotificationManager
    {
        // Stand-in only: what is scheduled, by id (host/tests read it).
        public static readonly Dictionary<int, ScheduledNotification> Scheduled = new Dictionary<int, ScheduledNotification>();

        public static int SendWithAppIcon(int id, TimeSpan delay, string title, string message, Color smallIconColor, NotificationIcon smallIcon, string soundName)
        {
            Scheduled[id] = new ScheduledNotification
            {
                Id = id,
                FireAt = DateTime.Now + delay,
                Title = title,
                Message = message,
                SmallIconColor = smallIconColor,
                SmallIcon = smallIcon,
                SoundName = soundName
            };
            Debug.Log("[Notifications] #" + id + " in " + delay + ": " + title + " / " + message);
            return id;
        }

        public static void Cancel(int id)
        {
            if (Scheduled.Remove(id)) Debug.Log("[Notifications] cancel #" + id);
        }

        public static void CancelAll()
        {
            Scheduled.Clear();
            Debug.Log("[Notifications] cancel all");
        }
    }
}
