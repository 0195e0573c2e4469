namespace Ixnenor.MazeMilitia.Gameplaycode
{
    /// <summary>
    /// How a weapon deals damage: in hand, by shooting, or by throwing.
    /// </summary>
    public enum WeaponType
    {
        MELEE,
        Range,
        Thrown
    }
}
