/*
 * Schedules and cancels Android local notifications through the SimpleAndroidNotifications
 * NotificationManager, each under an integer id. Most ids come from casting TypedNotification
 * values, and CancelNotification cancels by the same cast, so a reminder can be withdrawn with the
 * enum member it was sent under. The class has only static methods and keeps no state.
 */
using Assets.SimpleAndroidNotifications;
using System;

using UnityEngine;

public class AndroidLocalNotification
{
    public static void ScheduleNonPlayingNotification()
    {
        // All five inactivity ids are cancelled first, so each call replaces the earlier batch
        // rather than stacking on it. Every call therefore pushes the reminders out from the
        // current time.
        CancelNotification(TypedNotification.NonPlaying48Hours);
        CancelNotification(TypedNotification.NonPlaying72Hours);
        CancelNotification(TypedNotification.NonPlaying96Hours);
        CancelNotification(TypedNotification.NonPlaying240Hours);
        CancelNotification(TypedNotification.NonPlaying480Hours);
        // Five reminders with the same text fire after 48, 72, 96, 240 and 480 hours, which is 2,
        // 3, 4, 10 and 20 days after the call.
        NotificationManager.SendWithAppIcon((int)TypedNotification.NonPlaying48Hours, TimeSpan.FromHours(48), "Don't forget to claim your Daily Bonus!!!",
            "Claim Bonus", new Color(0, 0.6f, 1), NotificationIcon.Clock, "sound");
        NotificationManager.SendWithAppIcon((int)TypedNotification.NonPlaying72Hours, TimeSpan.FromHours(72), "Don't forget to claim your Daily Bonus!!!",
            "Claim Bonus", new Color(0, 0.6f, 1), NotificationIcon.Clock, "sound");
        NotificationManager.SendWithAppIcon((int)TypedNotification.NonPlaying96Hours, TimeSpan.FromHours(96), "Don't forget to claim your Daily Bonus!!!",
            "Claim Bonus", new Color(0, 0.6f, 1), NotificationIcon.Clock, "sound");
        NotificationManager.SendWithAppIcon((int)TypedNotification.NonPlaying240Hours, TimeSpan.FromHours(240), "Don't forget to claim your Daily Bonus!!!",
            "Claim Bonus", new Color(0, 0.6f, 1), NotificationIcon.Clock, "sound");
        NotificationManager.SendWithAppIcon((int)TypedNotification.NonPlaying480Hours, TimeSpan.FromHours(480), "Don't forget to claim your Daily Bonus!!!",
            "Claim Bonus", new Color(0, 0.6f, 1), NotificationIcon.Clock, "sound");
    }

    public static void ScheduleWeaponUpdgradeNotification(TimeSpan delay)
    {
        NotificationManager.SendWithAppIcon((int)TypedNotification.WeaponUpgrade, delay, "Weapon Upgrade Available", "Pssst! Your Weapons are feeling Alone Get Back to Fight!!!",
            Color.red, NotificationIcon.Star, "sound");


    }

    public static void ScheduleWeaponRentNotification(TimeSpan delay, string weaponName)
    {
        // The title includes the weapon name, so "Rifle" gives "Rifle's Rent Period Expired". The
        // caller supplies the delay.
        NotificationManager.SendWithAppIcon((int)TypedNotification.WeaponRent, delay, weaponName + "'s Rent Period Expired", "Rent again!",
            Color.red, NotificationIcon.Star, "sound");
    }
    public static void ScheduleCrateUnlockNotification(TimeSpan delay)
    {
        NotificationManager.SendWithAppIcon((int)TypedNotification.CrateUnlock, delay, "Unlock Your Crate Now!!!", "Get Free Gifts!!!",
               Color.blue, NotificationIcon.Bell, "sound");


    }

    public static void ScheduleDailyBonus()
    {
        // This uses the literal id 8 rather than a TypedNotification value, with a fixed 24-hour
        // delay counted from the call.
        NotificationManager.SendWithAppIcon(8, TimeSpan.FromHours(24), "Get Your Daily Bonus Now!!!", "Free Gift Available!!!",
               Color.blue, NotificationIcon.Bell, "sound");
    }

    public static void ScheduleClanTimerNotification(TimeSpan delay15Minutes, TimeSpan delay5Minutes)
    {
        // Two warnings use the separate literal ids 9 and 10, so both can be pending at once. The
        // caller computes each delay up to the war start.
        NotificationManager.SendWithAppIcon(9, delay15Minutes, "Clan War Starts In 15 Minutes!!!", "Get Ready For The War!!!",
            Color.red, NotificationIcon.Clock, "sound");
        NotificationManager.SendWithAppIcon(10, delay5Minutes, "Clan War Starts In 5 Minutes!!!", "Get Ready For The War!!!",
            Color.red, NotificationIcon.Clock, "sound");
    }

    public static void CancelNotification(TypedNotification id)
    {
        NotificationManager.Cancel((int)id);
    }

    public static void CancelAllNotifications()
    {
        NotificationManager.CancelAll();
    }
}
