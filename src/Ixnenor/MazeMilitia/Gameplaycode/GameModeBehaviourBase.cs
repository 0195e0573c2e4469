namespace Ixnenor.MazeMilitia.Gameplaycode
{
    /// <summary>
    /// Round time keeping shared by the game modes; each mode sets its own damage, gate and respawn
    /// rules.
    /// </summary>
    public abstract class GameModeBehaviourBase : IGameMode
    {
        /// <summary>
        /// Round time in minutes, as GameStartData.RoundTime.
        /// </summary>
        public int RoundTime { get; set; }

        public ICommand roundTimeEndCommand { get; set; }

        public void OnRoundTimeChanged(int roundTime)
        {
            RoundTime = roundTime;
        }

        public virtual float GetApplicableDamage(float damage)
        {
            return damage;
        }

        public abstract bool CanOpenGate();

        public abstract bool IsRespawnable();
    }
}
