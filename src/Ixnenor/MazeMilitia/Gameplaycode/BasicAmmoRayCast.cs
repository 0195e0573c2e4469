/*
 * Projectile type built on AmmoBase that adds a serialized fire distance and its own speed value.
 */
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
	public class BasicAmmoRayCast : AmmoBase
	{
        [SerializeField]
        protected float _fireDistance = 100f;

        private bool _hit;

        public float speed;

        protected void Update()
        {
        }
    }
}
