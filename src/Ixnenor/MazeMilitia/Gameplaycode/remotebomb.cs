/*
 * After a delay, spawns a pooled explosion at the bomb's position and rotation, passes it the
 * owner, weapon id, radius and damage, then despawns the bomb into the same "Bullet" pool.
 */
using System.Collections.Generic;
using MovementEffects;
using PathologicalGames;
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class remotebomb : MonoBehaviour
    {
		public Transform explosion;
		public GameObject owner;
		public byte sourceWeaponId;
		
		public float waitdetonate = 0.8f, radiusOfEffect = 10f, damage = 150f;
		
		public void detonate()
		{
			// CancelWith ends the delay if this object is deactivated or destroyed first, so a
			// bomb despawned early never explodes.
			Timing.RunCoroutine (explode (waitdetonate).CancelWith (gameObject));
		}
		
		IEnumerator<float> explode(float waittime)
		{
			yield return Timing.WaitForSeconds (waittime);
			
			var _explosion = PoolManager.Pools ["Bullet"].Spawn (explosion, transform.position, transform.rotation).GetComponent<explosionForce> ();
			_explosion.owner = owner;
			_explosion.sourceWeaponId = sourceWeaponId;
			_explosion.radius = radiusOfEffect;
			_explosion.damage = damage;
			
			PoolManager.Pools ["Bullet"].Despawn (transform);
		}
    }
}
