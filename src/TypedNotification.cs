/// <summary>
/// Ids of the local notifications the game schedules and cancels (LNBase, AndroidLocalNotification).
/// </summary>
public enum TypedNotification
{
    WeaponUpgrade = 1,
    NonPlaying48Hours = 2,
    NonPlaying72Hours = 3,
    NonPlaying96Hours = 4,
    NonPlaying240Hours = 5,
    NonPlaying480Hours = 6,
    CrateUnlock = 7,
    WeaponRent = 11
}
