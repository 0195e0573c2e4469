namespace Ixnenor.MazeMilitia.Gameplaycode
{
    /// <summary>
    /// How a launcher weapon reloads.
    /// </summary>
    public interface IReloadBehaviour
    {
        void Reload(LauncherWeaponBase weapon);
    }
}
