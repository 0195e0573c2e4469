/*
 * Shared base for projectiles. It holds the speed settings, the Rigidbody and damage component
 * found in Awake, and a per-instance table that maps the RigidbodyProjectile flag to a movement
 * strategy.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class AmmoBase : WeaponSystemBase
    {
        public float Speed = 80f;
        public float SpeedMax = 80f;
        public float SpeedMult = 1f;
        public Dictionary<bool, IRigidBodyProjectileBehaviour> rigidBodyProjectileBehaviours = new Dictionary<bool, IRigidBodyProjectileBehaviour>()
        {
            { true, new RigidbodyProjectileBehaviour() },
            { false, new NonRigidbodyProjectileBehaviour() }
        };

        public Rigidbody myBody;
        public AmmoDamageBase damage;
        public IRigidBodyProjectileBehaviour rigidBodyProjectileBehaviour;

        public void Awake()
        {
            myBody = GetComponent<Rigidbody>();
            damage = GetComponent<AmmoDamageBase>();
        }

        public virtual void OnEnable()
        {
            // Clears leftover motion each time a pooled projectile is enabled again, so a reused
            // one does not keep its previous velocity or spin.
            myBody.velocity = Vector3.zero;
            myBody.angularVelocity = Vector3.zero;
        }
    }
}
