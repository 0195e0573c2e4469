/*
 * On impact, spawns the collision effect that the damage component chose, if any, at the bullet's
 * position and rotation. It then returns the bullet to the "Bullet" pool.
 */
using PathologicalGames;
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class BulletCollisionEffectBehaviour : IAmmoCollisionEffectBehaviour
    {
        public void OnAmmoCollision(AmmoDamageBase ammoDamage)
        {
            if (ammoDamage.currentCollisionEffectPrefab)
                PoolManager.Pools["Bullet"].Spawn(ammoDamage.currentCollisionEffectPrefab, ammoDamage.myTransform.position, ammoDamage.myTransform.rotation);

            PoolManager.Pools["Bullet"].Despawn(ammoDamage.myTransform);
        }
    }
}
