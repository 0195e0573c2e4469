/*
 * Melee weapon whose Fire forwards to an attack strategy created in Start, so Fire must not run
 * before Start has set that strategy.
 */
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class HandWeaponBase : WeaponBase
    {
        public IAttackBehaviour attackBehaviour;

        public override void Fire()
        {
            Attack();
        }

        private void Attack()
        {
            attackBehaviour.Attack(this);
        }

        public virtual void Start()
        {
            attackBehaviour = new HandWeaponAttackBehaviour(this);
        }
    }
}
