/*
 * Moves a pooled bullet on every physics step through a swappable movement strategy, and keeps its
 * trail width in step with the camera mode. Start picks a strategy and subscribes to the game's
 * camera-mode event, and OnDestroy unsubscribes. When the launcher spawns the bullet, the
 * RigidbodyProjectile setter swaps in the matching strategy from AmmoBase's lookup table.
 */
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class Bullet : AmmoBase
    {
        public TrailRenderer trail;
        public override bool RigidbodyProjectile
        {
            get
            {
                return _rigidbodyProjectile;
            }
            set
            {
                _rigidbodyProjectile = value;
                // A pooled bullet reused by a different launcher can switch between physics-driven
                // and velocity-driven movement here without being respawned.
                rigidBodyProjectileBehaviour = rigidBodyProjectileBehaviours[value];
            }
        }

        private void OnCameraModeChanged()
        {
            SetTrailSize();
        }

        private void SetTrailSize()
        {
            if (CameraManager.Instance.cameraMode == CameraMode.TopRomDownCamera)
            {
                DebugHelper.Log("trail set to thick", GetType().Name);
                trail.startWidth = 0.15f;
                trail.endWidth = 0.15f;
                trail.time = 0.2f;
            }
            else
            {
                DebugHelper.Log("trail set to thin", GetType().Name);
                trail.startWidth = 0.07f;
                trail.endWidth = 0.07f;
                trail.time = 0.1f;
            }
        }

        public new void Start()
        {
            rigidBodyProjectileBehaviour = RigidbodyProjectile ? new RigidbodyProjectileBehaviour() : (IRigidBodyProjectileBehaviour)new NonRigidbodyProjectileBehaviour();
            GameManager.cameraModeChanged += OnCameraModeChanged;
        }

        private void FixedUpdate()
        {
            if (!myBody)
                return;
            rigidBodyProjectileBehaviour.MoveProjectile(this);
            // Speed grows by SpeedMult per second until it reaches SpeedMax. With the defaults of
            // 80, 80 and 1, Speed already starts at the cap and never changes.
            if (Speed >= SpeedMax)
                return;
            Speed += SpeedMult * Time.fixedDeltaTime;
        }

        private void OnDestroy()
        {
            GameManager.cameraModeChanged -= OnCameraModeChanged;
        }
    }
}
