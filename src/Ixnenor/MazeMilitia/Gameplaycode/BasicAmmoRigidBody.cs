/*
 * Projectile built on AmmoBase that destroys its whole game object on its first collision, unlike
 * the pooled bullet and rocket, which are despawned.
 */
using PathologicalGames;
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class BasicAmmoRigidBody : AmmoBase
    {
        [SerializeField]
        private float _forwardForce = 1000f;

        protected void Start()
        {
        }

        protected void OnCollisionEnter(Collision col)
        {
            Destroy(gameObject);
        }
    }
}
