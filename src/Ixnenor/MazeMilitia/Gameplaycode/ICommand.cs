namespace Ixnenor.MazeMilitia.Gameplaycode
{
    /// <summary>
    /// An action run later by whoever holds it.
    /// </summary>
    public interface ICommand
    {
        void Execute();
    }
}
