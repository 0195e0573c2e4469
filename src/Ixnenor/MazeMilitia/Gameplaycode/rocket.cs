/*
 * Pooled rocket: on enable it is stopped and pushed forward along its local z by speed using
 * forceMode. On any collision it spawns a pooled explosion carrying owner, weapon id, radius and
 * damage, then despawns itself into the "Bullet" pool. Awake adds a TimedDespawn if missing and
 * sets its delay to waitTime.
 */
using PathologicalGames;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class rocket : MonoBehaviour
    {
        public float speed = 100;
        public float waitTime = 5;
        public float radiusOfEffect = 10;
        public float damage = 150;
        public GameObject explosion;
        public GameObject owner;
        public byte sourceWeaponId;
        public ForceMode forceMode;
        public Rigidbody myRigidbody;

        private void Awake()
        {

            TimedDespawn timedSpawn = GetComponent<TimedDespawn>();

            if (timedSpawn == null)
            {
                timedSpawn = gameObject.AddComponent<TimedDespawn>();
            }

            timedSpawn.delayTime = waitTime;

        }

        private void Start() {
	
        }

        /// <summary>
        /// Pool instances keep motion from earlier use, so it is cleared before the launch force.
        /// </summary>
        private void OnEnable()
        {
            myRigidbody.angularVelocity = Constants.vector3Zero;
            myRigidbody.velocity = Constants.vector3Zero;
            myRigidbody.AddRelativeForce(0, 0, speed, forceMode);
        }

        public virtual void OnCollisionEnter() {
            // Explosion is spawned upright at the impact point; the copied owner and weapon id
            // carry damage attribution.
            explosionForce tempExplosion =PathologicalGames.PoolManager.Pools["Bullet"].Spawn(explosion, transform.position,Constants.quaternionIdentity).GetComponent < explosionForce>();
            tempExplosion.owner = owner;
            tempExplosion.sourceWeaponId = sourceWeaponId;
            tempExplosion.radius = radiusOfEffect;
            tempExplosion.damage = damage;

            PathologicalGames.PoolManager.Pools["Bullet"].Despawn(transform);
        }

        void Despawn() {
            PathologicalGames.PoolManager.Pools["Bullet"].Despawn(transform);
        }

    }
}
