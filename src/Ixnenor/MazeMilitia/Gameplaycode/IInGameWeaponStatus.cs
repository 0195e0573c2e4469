namespace Ixnenor.MazeMilitia.Gameplaycode
{
    /// <summary>
    /// Whether a weapon is unlocked in the running game.
    /// </summary>
    public interface IInGameWeaponStatus
    {
        bool GetInGameUnlockStatusOfWeapon(string weaponName);
    }
}
