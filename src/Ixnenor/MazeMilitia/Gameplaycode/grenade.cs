/*
 * Pooled grenade that explodes after waitTime seconds. Each enable resets its hit counter and
 * starts a timer that stops if the GameObject is destroyed. The explosion spawns an explosionForce
 * from the Bullet pool carrying the owner, weapon id, radius and damage, then returns the grenade
 * to the pool.
 */
using UnityEngine;
using System.Collections.Generic;
using PathologicalGames;
using MovementEffects;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class grenade : MonoBehaviour
    {
        public Transform explosion;
        public GameObject owner;
        public byte sourceWeaponId;
        public float waitTime = 2.0f;
        public int hitPoints = 3;
        public int tempHitPoints = 3;
        public float radiusOfEffect = 10.0f;
        public float damage = 150.0f;

        void OnEnable()
        {
            tempHitPoints = hitPoints;
            Timing.RunCoroutine(waitanddestroy().CancelWith(gameObject));
        }

        void Update()
        {
            if (tempHitPoints <= 0)
            {
                explode();
            }
        }

        void explode()
        {
            // The explosion is skipped if the grenade is no longer active in the hierarchy.
            if (gameObject.activeInHierarchy)
            {
                explosionForce explds = PoolManager.Pools["Bullet"].Spawn(explosion, transform.position, transform.rotation).GetComponent<explosionForce>();
                explds.owner = owner;
                explds.sourceWeaponId = sourceWeaponId;

                explds.radius = radiusOfEffect;
                explds.damage = damage;
                PoolManager.Pools["Bullet"].Despawn(transform);
            }
        }

        IEnumerator<float> waitanddestroy()
        {
            yield return Timing.WaitForSeconds(waitTime);
            explode();
        }

        void OnCollisionEnter(Collision collision)
        {
            // Each collision spends one hit point.
            tempHitPoints--;
        }

        public void UpdateDamage(float damageReceived)
        {
            damage = damageReceived;
        }
    }
}
