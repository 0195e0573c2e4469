/*
 * Melee attack strategy that acts only for the local player and only when the root object's
 * Shooter is ready. It then calls MakePlayerReadyToShootAgain followed by StartShoot.
 */
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class HandWeaponAttackBehaviour : IAttackBehaviour
    {
        Shooter shooter;

        public HandWeaponAttackBehaviour(HandWeaponBase weapon)
        {
            shooter = GetShooter(weapon);
        }

        /// <summary>
        /// With this constructor, the Shooter is found lazily on the first Attack.
        /// </summary>
        public HandWeaponAttackBehaviour()
        {
        }

        public void Attack(HandWeaponBase weapon)
        {
            if (shooter == null)
                shooter = GetShooter(weapon);

            if (shooter.IsReadyToShoot() && shooter.IsLocalPlayer())
            {
                shooter.MakePlayerReadyToShootAgain();
                shooter.StartShoot();
            }
        }

        private Shooter GetShooter(WeaponBase weapon)
        {
            return weapon.myTransform.root.GetComponent<Shooter>();
        }
    }
}
