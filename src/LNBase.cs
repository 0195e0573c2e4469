/*
 * Static pass-through from game code to AndroidLocalNotification, so callers can schedule and
 * cancel reminders without naming the Android class; each method forwards its arguments unchanged.
 */
using System;

public class LNBase
{
    public static void ScheduleNonPlayingNotification()
    {
        // The Android side cancels the earlier inactivity batch before it schedules a new one.
        AndroidLocalNotification.ScheduleNonPlayingNotification();
    }

    public static void ScheduleWeaponUpdgradeNotification(TimeSpan delay)
    {
        // TimeSpan.Seconds is only the seconds component (0 to 59), not the total seconds, so a
        // 90-second delay logs 30.
        UnityEngine.Debug.Log("ScheduleWeaponUpdgradeNotification from LNBAse: " + delay.Seconds);
        AndroidLocalNotification.ScheduleWeaponUpdgradeNotification(delay);
    }

    public static void ScheduleWeaponRentNotification(TimeSpan delay, string weaponName)
    {
        AndroidLocalNotification.ScheduleWeaponRentNotification(delay, weaponName);
    }

    public static void ScheduleCrateUnlockNotification(TimeSpan delay)
    {
        AndroidLocalNotification.ScheduleCrateUnlockNotification(delay);
    }

    public static void ScheduleDailyBonus()
    {
        AndroidLocalNotification.ScheduleDailyBonus();
    }


    public static void ScheduleClanTimerNotification(TimeSpan delay15Minutes, TimeSpan delay5Minutes)
    {
        AndroidLocalNotification.ScheduleClanTimerNotification(delay15Minutes, delay5Minutes);
    }

    public static void CancelNotification(TypedNotification id)
    {
        AndroidLocalNotification.CancelNotification(id);
    }
}
