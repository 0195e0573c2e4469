/*
 * Turns a thrown bottle into a pooled blast. On touching a collider whose root is not the thrower,
 * it spawns an explosionForce from the "Bullet" pool, hands it owner, weapon id, radius and
 * damage, plays a sound, spawns shards and despawns itself. OnEnable resets physics and triggers
 * so a reused pool instance starts fresh.
 */
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
	public class molotovcocktail : MonoBehaviour
	{

		public Transform explosion;
		public Transform brokenmodel;
		public float waitTime = 2.0f;
		public float hitpoints = 50.0f;
		public float radiusOfEffect = 15.0f;
		public float damage = 150.0f;
		public GameObject owner;
		public byte sourceWeaponId;

		public Rigidbody body;

		private float startHitpoints;

		void Awake ()
		{
			body = GetComponent<Rigidbody>();
			startHitpoints = hitpoints;
		}

		/// <summary>
		/// Pooled bottles are re-enabled rather than recreated, so the velocity, spin and kinematic
		/// state left from the previous throw must be cleared here.
		/// </summary>
		void OnEnable()
		{
			if (body)
			{
				body.isKinematic = false;
				body.angularVelocity = Constants.vector3Zero;
				body.velocity = Constants.vector3Zero;
			}
			
			EnableTrigger(true);
			hitpoints = startHitpoints;
		}

		void Update ()
		{
			if (hitpoints <= 0.0f)
			{
				explode ();
			}
		}

		void explode ()
		{
			var explode = PathologicalGames.PoolManager.Pools["Bullet"].Spawn(this.explosion, this.transform.position, this.transform.rotation).GetComponent<explosionForce>();
			explode.owner = owner;
			explode.sourceWeaponId = sourceWeaponId;
			explode.radius = radiusOfEffect;
			explode.damage = damage;
			AudioManager.Instance.PlaySFX("glassbreak", transform, 100);
			PathologicalGames.PoolManager.Pools["Bullet"].Spawn(this.brokenmodel, this.transform.position, this.transform.rotation);
			PathologicalGames.PoolManager.Pools["Bullet"].Despawn(transform);
		}

		void OnTriggerEnter (Collider collision)
		{
			// Comparing the hit's root object skips colliders on any child of the thrower, not
			// just its top object.
			if (collision.transform.root.gameObject != owner)
			{
				explode();
				EnableTrigger(false);
				var rb = GetComponent<Rigidbody>();
				if (rb)
				{
					rb.isKinematic = true;
				}
			}
		}

		private void EnableTrigger (bool enable)
		{
			var colliders = GetComponents<Collider>();
			for (int i = 0; i < colliders.Length; i++)
			{
				colliders[i].isTrigger = enable;
			}
		}

		void Damage (float damage)
		{
			hitpoints -= damage;
		}
	}
}
