/*
 * Answers player ability questions (opening gates, damage to apply, respawning) by passing each
 * one unchanged to the GameModeManager singleton, so the answers follow the current game mode.
 */
using Ixnenor.MazeMilitia.Gameplaycode;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class GameModePlayerAbilityParameters : IPlayerAbilityParameters
    {
        public bool CanPlayerOpenGate()
        {
            return GameModeManager.Instance.CanPlayerOpenGate();
        }

        public float GetApplicableDamage(float damage)
        {
            return GameModeManager.Instance.GetApplicableDamage(damage);
        }

        public bool IsRespawnable()
        {
            return GameModeManager.Instance.IsRespawnable();
        }
    }
}
