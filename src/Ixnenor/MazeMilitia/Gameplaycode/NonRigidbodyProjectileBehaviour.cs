/*
 * Sets the projectile's velocity to forward times Speed on every call, discarding any earlier
 * forces.
 */
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class NonRigidbodyProjectileBehaviour : IRigidBodyProjectileBehaviour 
    {
        public void MoveProjectile(AmmoBase ammo)
        {             
            ammo.myBody.velocity = ammo.myTransform.forward * ammo.Speed;
        }
    }
}
