namespace Ixnenor.MazeMilitia.Gameplaycode
{
    /// <summary>
    /// Hardcore: a death match in which every weapon does double damage.
    /// </summary>
    public class HardcoreModeBehaviour : GameModeBehaviourBase
    {
        public override float GetApplicableDamage(float damage)
        {
            return damage * 2f;
        }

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
