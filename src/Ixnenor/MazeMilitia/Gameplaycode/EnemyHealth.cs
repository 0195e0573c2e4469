/*
 * Tracks an enemy's health. Bullets tagged PlayerBullet take a fixed damage, while Damage takes a
 * tenth of the value it is given. The Health setter clamps at zero, disables the trigger, raises
 * the static enemyKilled delegate and asks EnemyManager to despawn the object. OnEnable restores
 * 100 health for reuse from the pool.
 */
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class EnemyHealth : MonoBehaviour
    {
        public delegate void EnemyKilled();

        public Collider trigger;

        public static EnemyKilled enemyKilled;

        public float damage = 5;
        public float amount = 5;
        private float health = 100;

        public float Health
        {
            get { return health; }
            set
            {
                health = value;
                if (health <= 0)
                {
                    health = 0;
                    // Disabling the trigger stops later bullets from reaching OnTriggerEnter after
                    // death.
                    trigger.enabled = false;
                    OnEnemyKilled();
                    Singleton<EnemyManager>.Instance.KillEnemy(gameObject);
                }
            }
        }

        public static void OnEnemyKilled()
        {
            if (enemyKilled == null) return;
            enemyKilled();
        }

        public void TakeDamage(float amount)
        {
            Health -= amount;
        }

        public void Damage(DamageParameters damageParameters)
        {
            // Scaled to a tenth: a damage value of 50 removes 5 health.
            TakeDamage(damageParameters.damage * 0.1f);
        }

        private void OnEnable()
        {
            //reset enemy values before putting it into the pool
            health = 100;
            trigger.enabled = true;
        }

        private void OnTriggerEnter(Collider other)
        {
            if (other.CompareTag("PlayerBullet"))
            {
                TakeDamage(damage);
            }
        }
    }
}
