namespace com.ixnenor.mazemilitia
{
    /// <summary>
    /// A team of the room: its players and score.
    /// </summary>
    public interface ITeam
    {
        int GetTeamScore();
        void SetTeamPlayer();
    }
}
