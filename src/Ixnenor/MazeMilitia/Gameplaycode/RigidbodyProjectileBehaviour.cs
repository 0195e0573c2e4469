/*
 * Leaves motion to physics and only turns the projectile to face its current velocity, skipping a
 * body at rest.
 */
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
	public class RigidbodyProjectileBehaviour : IRigidBodyProjectileBehaviour
    {
		public void MoveProjectile(AmmoBase ammo)
		{	
            if (ammo.myBody.velocity.normalized != Vector3.zero)
                ammo.myTransform.forward = ammo.myBody.velocity.normalized;
		}
	}
}
