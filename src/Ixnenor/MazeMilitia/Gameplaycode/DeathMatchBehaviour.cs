namespace Ixnenor.MazeMilitia.Gameplaycode
{
    /// <summary>
    /// Death match: all against all, players respawn, and the highest score when the round time
    /// ends wins; the exit gate stays shut.
    /// </summary>
    public class DeathMatchBehaviour : GameModeBehaviourBase
    {
        public override bool CanOpenGate()
        {
            return false;
        }

        public override bool IsRespawnable()
        {
            return true;
        }
    }
}
