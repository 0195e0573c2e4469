/*
 * Rocket damage component that acts on its first valid collision. It picks the blood effect for
 * Enemy or Player roots and plays its collision sound. It then hands off to a strategy that spawns
 * effects, applies the explosion push and despawns the rocket.
 */
using PathologicalGames;
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
	public class RocketDamage : AmmoDamageBase
	{
        bool _isDespawned;
        [SerializeField]
        protected string collisionSoundName;

        public void OnEnable()
        {
            // Guards against handling more than one collision before the pooled rocket is
            // despawned, and is cleared whenever the rocket is reused.
            _isDespawned = false;
        }

        public override void Start()
        {
            base.Start();
            ammoCollisionEffectBehaviour = new RocketCollisionEffectBehaviour();
        }

        public override void OnDamaged()
        {
			base.OnDamaged();

            if (!string.IsNullOrEmpty(collisionSoundName))
            {
                AudioManager.Instance.PlaySFX(collisionSoundName, null);
            }
        }

		void OnCollisionEnter(Collision collision)
		{
			if(HitedActive && !_isDespawned)
			{
				currentCollisionEffectPrefab = null;

				if(DoDamageCheck(collision.transform.root.gameObject))
				{
					if(!collision.gameObject.transform.root.CompareTag(gameObject.tag) &&
                        !collision.gameObject.CompareTag("PlayerBullet"))
					{
						// Other hits leave the collision effect null, and the strategy still
						// spawns the base Effect.
						if(collision.transform.root.gameObject.CompareTag("Enemy") ||
							collision.gameObject.transform.root.CompareTag("Player"))
						{
							currentCollisionEffectPrefab = bloodEffect;
						}

						_isDespawned = true;
						OnDamaged();

						ammoCollisionEffectBehaviour.OnAmmoCollision(this);
					}
				}
			}
		}

    }
}
