/*
 * On impact, spawns the projectile's base effect and any chosen collision effect. It adds an
 * explosion push when the projectile is explosive, then returns it to the "Bullet" pool.
 */
using PathologicalGames;
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
	public class RocketCollisionEffectBehaviour : IAmmoCollisionEffectBehaviour
    {
        GameObject lastObject;

        public void OnAmmoCollision(AmmoDamageBase ammoDamage)
        {
            if (ammoDamage.Effect)
                PoolManager.Pools["Bullet"].Spawn(ammoDamage.Effect, ammoDamage.myTransform.position, ammoDamage.myTransform.rotation);

            if (ammoDamage.currentCollisionEffectPrefab)
                PoolManager.Pools["Bullet"].Spawn(ammoDamage.currentCollisionEffectPrefab, ammoDamage.myTransform.position, ammoDamage.myTransform.rotation);

            if (ammoDamage.Explosive)
                ExplosionDamage(ammoDamage);

            PoolManager.Pools["Bullet"].Despawn(ammoDamage.myTransform);
        }

        private void ExplosionDamage(AmmoDamageBase ammoDamage)
        {
            lastObject = null;

            Collider[] hitColliders = Physics.OverlapSphere(ammoDamage.myTransform.position, ammoDamage.ExplosionRadius);

            foreach (Collider hit in hitColliders)
            {
                if (!hit)
                    continue;

                if (ammoDamage.DoDamageCheck(hit.transform.root.gameObject))
                {
                    // Only the first of consecutive colliders sharing a root is considered. That
                    // collider is pushed only if it has a Rigidbody itself.
                    if(hit.transform.root.gameObject != lastObject)
					{
						lastObject = hit.transform.root.gameObject;

						// An upwards modifier of 3 moves the apparent blast point below the body,
						// so hit bodies are thrown up as well as out. The push fades toward
						// ExplosionRadius.
						if (hit.GetComponent<Rigidbody>())
                            hit.GetComponent<Rigidbody>().AddExplosionForce(ammoDamage.ExplosionForce, ammoDamage.myTransform.position, ammoDamage.ExplosionRadius, 3.0F);
					}
				}
            }
        }
    }
}
