namespace Ixnenor.MazeMilitia.Gameplaycode
{
    /// <summary>
    /// The effect of a projectile hitting something.
    /// </summary>
    public interface IAmmoCollisionEffectBehaviour
    {
        void OnAmmoCollision(AmmoDamageBase ammoDamage);
    }
}
