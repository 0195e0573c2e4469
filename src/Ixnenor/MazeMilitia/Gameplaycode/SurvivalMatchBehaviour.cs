namespace Ixnenor.MazeMilitia.Gameplaycode
{
    /// <summary>
    /// Survival: no respawning; the last one alive crosses the exit gate to win the round.
    /// </summary>
    public class SurvivalMatchBehaviour : GameModeBehaviourBase
    {
        public override bool CanOpenGate()
        {
            return true;
        }

        public override bool IsRespawnable()
        {
            return false;
        }
    }
}
