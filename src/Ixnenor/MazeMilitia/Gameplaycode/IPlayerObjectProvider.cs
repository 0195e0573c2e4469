namespace Ixnenor.MazeMilitia.Gameplaycode
{
    /// <summary>
    /// Finds a player by its object name or its id.
    /// </summary>
    public interface IPlayerObjectProvider
    {
        PlayerManager GetPlayer(string uniqueId);
        PlayerManager GetPlayer(int id);
    }
}
