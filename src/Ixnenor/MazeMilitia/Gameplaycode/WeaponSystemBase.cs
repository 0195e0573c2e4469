/*
 * Common base of weapons and their projectiles. It carries who fired (Owner), what is aimed at
 * (Target), which root tags may be hit (TargetTag, empty for any) and which are never hit
 * (IgnoreTag), the spin given to launched projectiles, and whether a projectile is moved by
 * physics (RigidbodyProjectile, which Bullet overrides to swap its movement strategy).
 */
using System.Collections.Generic;
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class WeaponSystemBase : MonobehaviorBase
    {
        public GameObject Owner;
        public GameObject Target;
        public string[] TargetTag = new string[0];
        public List<string> IgnoreTag = new List<string>();
        public Vector3 TorqueSpeedAxis;

        [SerializeField]
        protected bool _rigidbodyProjectile;

        public virtual bool RigidbodyProjectile
        {
            get
            {
                return _rigidbodyProjectile;
            }
            set
            {
                _rigidbodyProjectile = value;
            }
        }

        public void Start()
        {
            if (Owner == null)
            {
                Owner = myTransform.root.gameObject;
            }
        }
    }
}
