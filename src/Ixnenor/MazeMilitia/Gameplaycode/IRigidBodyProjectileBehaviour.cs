namespace Ixnenor.MazeMilitia.Gameplaycode
{
    /// <summary>
    /// How a projectile moves: by its rigidbody or by its transform.
    /// </summary>
    public interface IRigidBodyProjectileBehaviour
    {
        void MoveProjectile(AmmoBase ammo);
    }
}
