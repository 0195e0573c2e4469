/*
 * On impact, turns a pooled gas bomb into an explosion plus a lingering gas cloud. Both are
 * spawned from the "Bullet" pool at the bomb's position and carry its owner, weapon id and damage,
 * and the bomb returns itself to the pool between the two spawns.
 */
using UnityEngine;
using PathologicalGames;
using Ixnenor.MazeMilitia.Gameplaycode;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class GasBomb : rocket
    {
        public GameObject gasParticles;

        public override void OnCollisionEnter()
        {
            explosionForce explForce = PoolManager.Pools["Bullet"].Spawn(explosion, transform.position, Constants.quaternionIdentity).GetComponent<explosionForce>();
            // Either spawned prefab may lack the expected component, in which case its settings
            // are skipped.
            if (explForce != null)
            {
                explForce.owner = owner;
                explForce.sourceWeaponId = sourceWeaponId;
                explForce.radius = radiusOfEffect;
                explForce.damage = damage;
            }

            PoolManager.Pools["Bullet"].Despawn(transform);
            GasDamage g = PoolManager.Pools["Bullet"].Spawn(gasParticles, transform.position, Constants.quaternionIdentity).GetComponent<GasDamage>();

            if (g != null)
            {
                g.owner = owner;
                g.damage = damage;
                g.sourceWeaponId = sourceWeaponId;
            }
        }
    }
}
