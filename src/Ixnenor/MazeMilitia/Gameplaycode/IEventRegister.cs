namespace Ixnenor.MazeMilitia.Gameplaycode
{
    /// <summary>
    /// Hooks a player's events up (local or remote player).
    /// </summary>
    public interface IEventRegister
    {
        void RegisterEvent(EventRegister eventRegister);
        void UnRegisterEvent(EventRegister eventRegister);
    }
}
