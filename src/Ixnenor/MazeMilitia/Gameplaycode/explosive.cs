/*
 * Destroys a destructible object once its hitpoints drop through Damage. On the first Update at
 * zero or below, it spawns a replacement object and an explosion effect, pushes every rigidbody
 * within radius outward, and destroys itself.
 */
using UnityEngine;
namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class explosive : MonoBehaviour
    {
        public Transform spawnobject;

        public GameObject explosion;

        public float hitpoints = 100.0f;

        public float radius = 3.0f;
        public float power = 100.0f;
        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

            if (hitpoints <= 0)
            {
                Instantiate(spawnobject, transform.position, transform.rotation);

                Instantiate(explosion, transform.position, Constants.quaternionIdentity);
                Vector3 explosionPos = transform.position;
                Collider[] colliders = Physics.OverlapSphere(explosionPos, radius);
                foreach (Collider hit in colliders)
                {
                    if (hit.GetComponent<Rigidbody>() != null)
                    {
                        Rigidbody rb = hit.GetComponent<Rigidbody>();
                        // The upward modifier of 3 adds lift to the push, and the force fades to
                        // zero at radius.
                        rb.AddExplosionForce(power, explosionPos, radius, 3.0f);
                    }
                }
                Destroy(gameObject);

            }

        }

        void Damage(float damage)
        {
            hitpoints = hitpoints - damage;
        }
    }
}
