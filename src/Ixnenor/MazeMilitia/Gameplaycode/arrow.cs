/*
 * Each time the object is enabled it resets from any earlier flight and is pushed forward. On a
 * collision with a new root object that is neither its owner nor on the projectile layer, it
 * attaches to the struck collider and sends that root a projectile Damage message. Damage is
 * skipped when a Player or Enemy accessory collider is not damage-applicable.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
	public class arrow : MonoBehaviour
	{
		public GameObject owner;

		public byte sourceWeaponId;

		public Rigidbody myRigidbody;

		private int projectileLayer;

		public float speed = 100f;

		public float damage = 50f;

		public ForceMode foreMode = ForceMode.Impulse;

		/// <summary>
		/// Roots already struck since the last enable, so one root is never damaged twice per
		/// flight.
		/// </summary>
		private List<Transform> tempList = new List<Transform>();

		private void Start()
		{
			projectileLayer = LayerMask.NameToLayer("Projectiles");
		}

		private void OnEnable()
		{
			// An earlier hit may have left it kinematic and parented, so those are undone before
			// launching.
			myRigidbody.isKinematic = false;
			myRigidbody.velocity = Constants.vector3Zero;
			myRigidbody.angularVelocity = Constants.vector3Zero;
			tempList.Clear();
			transform.parent = null;
			// The force is along the local z axis, so the launch direction follows the arrow's
			// rotation.
			myRigidbody.AddRelativeForce(0f, 0f, speed, foreMode);
		}

		private void OnCollisionEnter(Collision collision)
		{
			bool applyDamage = true;
			Collider coll = collision.collider;
			DebugHelper.Log("Object Detected in front of arrow in trigger : " + coll.name);
			if (coll.transform.root.gameObject != owner && !tempList.Contains(coll.transform.root) && coll.gameObject.layer != projectileLayer)
			{
				ContactPoint contact = collision.contacts[0];
				transform.position = contact.point;
				tempList.Add(coll.transform.root);
				transform.parent = coll.transform;
				if (coll.transform.root.CompareTag("Player") || coll.transform.root.CompareTag("Enemy"))
				{
					transform.position = coll.transform.position;
					int accNo = AccessoryInformation.GetAccesoryNo(coll.tag);
					if (!AccessoryInformation.IsDamageApplicable(accNo))
					{
						applyDamage = false;
					}
				}
				if (applyDamage)
				{
					coll.transform.root.SendMessage("Damage", new DamageParameters
					{
						damage = damage,
						damageType = DamageParameters.DamageType.projectile,
						sourceId = sourceWeaponId,
						originalSource = owner.transform
					}, SendMessageOptions.DontRequireReceiver);
					if ((bool)myRigidbody)
					{
						// It is frozen only when damage was sent, so after hitting an immune
						// accessory it stays simulated while parented.
						myRigidbody.isKinematic = true;
					}
				}
			}
		}
	}
}
