/*
 * Forwards trigger enter and exit events to an assigned IPlayerCollisionResponse, passing the root
 * transforms of this object and of the other collider; nothing is forwarded while none is
 * assigned. Shortly after Start it moves itself and its children onto the WeaponDetector layer.
 */
using UnityEngine;
using Ixnenor.MazeMilitia.Gameplaycode;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
	public class PlayerCollisionResponse : MonoBehaviour
	{
	    public IPlayerCollisionResponse collisionResponse;

		public void SetTriggerLayer ()
		{
			gameObject.SetLayer (LayerMask.NameToLayer ("WeaponDetector"),true);
		}

		void Start ()
		{
			this.InvokeActionCancelEnabled (SetTriggerLayer, 0.5f);
		}

		void OnTriggerEnter (Collider other)
		{
			if (collisionResponse != null) {
	            collisionResponse.CollisionOccured (transform.root , other.transform.root);
			}
		}

		void OnTriggerExit (Collider other)
		{
			if (collisionResponse != null) {
	            collisionResponse.CollisionExited (transform.root , other.transform.root);
			}
		}

	}
}
