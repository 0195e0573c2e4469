/*
 * Damage part of a pooled projectile (BulletDamage, RocketDamage). Start resets the damage to its
 * minimum; subclasses pick the collision effect and an IAmmoCollisionEffectBehaviour that spawns
 * it, applies the explosion push when Explosive and returns the projectile to the pool. OnDamaged
 * runs once per handled hit and raises damaged. Subclasses declare their own OnEnable.
 */
using System;
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class AmmoDamageBase : DamageBase
    {
        public bool Explosive;
        public float ExplosionRadius = 5f;
        public float ExplosionForce = 500f;

        [HideInInspector]
        public GameObject currentCollisionEffectPrefab;
        public IAmmoCollisionEffectBehaviour ammoCollisionEffectBehaviour;
        public Action<AmmoDamageBase> damaged;

        public virtual void Start()
        {
            if (damage < minDamage)
            {
                damage = minDamage;
            }
        }

        public virtual void OnDamaged()
        {
            if (damaged != null)
            {
                damaged(this);
            }
        }
    }
}
