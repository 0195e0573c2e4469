/*
 * Bullet damage component that acts on its first valid collision. It picks a blood or impact
 * effect, deals normal damage and plays its collision sound. It then hands off to a strategy that
 * spawns the effect and despawns the bullet.
 */
using PathologicalGames;
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
	public class BulletDamage : AmmoDamageBase
    {
        bool _isDespawned;
        [SerializeField]
        protected string collisionSoundName;

        public void OnEnable()
        {
            // Pooled bullets are reused, so the despawn guard and the damage start fresh on every
            // enable. The launcher raises the damage by its weapon damage at spawn.
            _isDespawned = false;
            damage = minDamage;
        }

        public override void Start()
        {
            base.Start();
            ammoCollisionEffectBehaviour = new BulletCollisionEffectBehaviour();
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
            if (HitedActive && !_isDespawned)
            {
                currentCollisionEffectPrefab = null;

                if (DoDamageCheck(collision.transform.root.gameObject))
                {
                    // Hits on objects whose root shares this bullet's tag, or on player bullets,
                    // are ignored.
                    if (!collision.gameObject.transform.root.CompareTag(gameObject.tag) &&
                        !collision.gameObject.CompareTag("PlayerBullet"))
                    {
                        currentCollisionEffectPrefab = collision.gameObject.transform.root.CompareTag("Enemy") ||
                            collision.gameObject.transform.root.CompareTag("Player") ? bloodEffect : Effect;

                        NormalDamage(collision.gameObject);
                        _isDespawned = true;
                        OnDamaged();
                        ammoCollisionEffectBehaviour.OnAmmoCollision(this);
                    }
                }
            }
        }

    }
}
