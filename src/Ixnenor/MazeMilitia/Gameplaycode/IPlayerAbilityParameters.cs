namespace Ixnenor.MazeMilitia.Gameplaycode
{
    /// <summary>
    /// What a player may do under the current rules.
    /// </summary>
    public interface IPlayerAbilityParameters
    {
        float GetApplicableDamage(float damage);
        bool CanPlayerOpenGate();
        bool IsRespawnable();
    }
}
