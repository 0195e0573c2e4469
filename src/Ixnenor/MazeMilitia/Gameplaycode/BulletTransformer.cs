/*
 * Drives a pooled bullet. Each time it is enabled, it is launched along its forward axis at speed.
 * On a hit, it spawns a "BulletHit" effect from the "Bullet" pool and returns itself to that pool.
 * Its trail is resized whenever GameManager reports a camera mode change, with a thicker trail in
 * top view.
 */
using UnityEngine;
using PathologicalGames;

namespace Ixnenor.MazeMilitia.Gameplaycode
{

    public class BulletTransformer : MonoBehaviour
    {
        public float speed;
        public GameObject hitPrefab;
        public GameObject muzzleFlash;
        public ShellCasingBase shellcasing;
        public TrailRenderer trail;

        private Rigidbody _rigidbody; //rigidbody is needed to make the bullet move
        private RaycastHit _hit;
        private SpawnPool _bulletPool;
        private bool _isDespawned;


        void OnCameraModeChanged()
        {

            SetTrailSize();
        }

        void SetTrailSize()
        {
            // Top view gets a trail 0.15 wide that lasts 0.2 seconds; every other mode gets a
            // trail 0.07 wide that lasts 0.1 seconds.
            if (CameraManager.Instance.cameraMode == CameraMode.TopView)
            {
                DebugHelper.Log("trail set to thick",GetType().Name);
                trail.startWidth = 0.15f;
                trail.endWidth = 0.15f;
                trail.time = 0.2f;

            }
            else
            {

                DebugHelper.Log("trail set to thin",GetType().Name);
                trail.startWidth = 0.07f;
                trail.endWidth = 0.07f;
                trail.time = 0.1f;
            }

        }

        void PerformBulletHit()
        {

            _bulletPool.Spawn("BulletHit", transform.position, Quaternion.LookRotation(transform.forward));

            _bulletPool.Despawn(transform);

        }

        void Awake()
        {
            //get the rigidbody of this bullet
            _rigidbody = GetComponent<Rigidbody>();
        }

        void OnEnable()
        {

            // The velocity is set on every enable rather than once, because pooled bullets are
            // reused. Awake has already cached the rigidbody by this point.
            _rigidbody.velocity = transform.forward * speed;
            _isDespawned = false;

        }

        void Start()
        {

            _bulletPool = PoolManager.Pools["Bullet"];
            // Start runs once per object, so a reused bullet subscribes only once; OnDestroy
            // removes the handler.
            GameManager.cameraModeChanged += OnCameraModeChanged;
        }




        void OnDestroy()
        {
            GameManager.cameraModeChanged -= OnCameraModeChanged;
        }

        void OnCollisionEnter(Collision other)
        {
        }




    }

}
