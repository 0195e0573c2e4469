namespace Ixnenor.MazeMilitia.Gameplaycode
{
    /// <summary>
    /// How a launcher weapon fires.
    /// </summary>
    public interface IFireBehaviour
    {
        void Fire(LauncherWeaponBase weapon);
        void EnableFire(LauncherWeaponBase weapon, bool isEnabled);
        void SetBulletDirection(LauncherWeaponBase weapon);
    }
}
