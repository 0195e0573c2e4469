namespace Ixnenor.MazeMilitia.Gameplaycode
{
    /// <summary>
    /// The attack of a hand weapon.
    /// </summary>
    public interface IAttackBehaviour
    {
        void Attack(HandWeaponBase weapon);
    }
}
