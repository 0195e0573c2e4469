using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    /// <summary>
    /// What happens when a player's trigger meets another player.
    /// </summary>
    public interface IPlayerCollisionResponse
    {
        void CollisionOccured(Transform owner, Transform collisionPartner);
        void CollisionExited(Transform owner, Transform collisionPartner);
    }
}
