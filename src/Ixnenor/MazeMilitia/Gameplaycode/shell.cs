/*
 * Ejected casing that, each time it is enabled from the pool, clears leftover motion and applies a
 * fixed relative kick and spin, so every casing flies out the same way.
 */
using UnityEngine;
using Random = UnityEngine.Random;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class shell : MonoBehaviour
    {
        public Rigidbody thisRigidbody;
        public float waitTime = 2;

        private void Awake()
        {
        }

        void Start () {
		
        }

        private void OnEnable()
        {
            // Nothing happens if no Rigidbody is assigned.
            if (thisRigidbody)
            {
                thisRigidbody.angularVelocity = Constants.vector3Zero;
                thisRigidbody.velocity = Constants.vector3Zero;
                thisRigidbody.AddRelativeForce(30, 80, 0);
                thisRigidbody.AddRelativeTorque(500, 20, 800);
            }
        }

    }
}
