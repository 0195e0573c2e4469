namespace Ixnenor.MazeMilitia.Gameplaycode
{
    /// <summary>
    /// The rules of one game mode: damage, gates, respawn and the round time (in minutes), with
    /// the command run when the round time ends.
    /// </summary>
    public interface IGameMode
    {
        int RoundTime { get; set; }
        ICommand roundTimeEndCommand { get; set; }

        void OnRoundTimeChanged(int roundTime);
        float GetApplicableDamage(float damage);
        bool CanOpenGate();
        bool IsRespawnable();
    }
}
