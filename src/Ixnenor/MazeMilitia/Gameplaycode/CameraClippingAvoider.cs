/*
 * Pulls the camera rig toward a target while its trigger overlaps a collider tagged "Wall", so the
 * camera moves forward out of the geometry. The trigger callbacks set stillIntoWall and inTheWall.
 * LateUpdate acts only on stillIntoWall. inTheWall is cleared by CameraPositionReset and read by
 * other camera code. Touching a wall also cancels any return already running in
 * CameraPositionReset. RegisterMethods must be called with the player so that death disables this
 * component and respawn or game restart enables it again.
 */
using UnityEngine;
using System.Collections;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class CameraClippingAvoider : MonoBehaviour
    {
        public CameraPositionReset cameraPositionReset;
        public Transform target;
        public Transform myTransform;
        public float forwardSpeedOnWallTrigger = 1F;
        float _deltaTime;

        /// <summary>
        /// Set by OnTriggerStay and cleared by OnTriggerExit here; it decides whether LateUpdate
        /// moves the rig.
        /// </summary>
        public bool stillIntoWall;
        /// <summary>
        /// Stays true after this trigger leaves the wall; only CameraPositionReset's trigger exit
        /// clears it.
        /// </summary>
        public bool inTheWall;
        public void OnPlayerDied()
        {
            enabled = false;
        }
        public void OnPlayerRespawn()
        {
            enabled = true;
        }
        public void OnGameRestart()
        {
            OnPlayerRespawn();
        }

        IEnumerator RegisterMethodsDelayed()
        {
            // Polls every second frame until GameManager exists, then subscribes to the static
            // restart event once.
            while (GameManager.Instance == null)
            {
                yield return null;
                yield return null;
            }

            GameManager.gameRestart += OnGameRestart;
        }

        public void RegisterMethods(PlayerManager player)
        {
            player.playerDied += OnPlayerDied;
            player.playerRespawned += OnPlayerRespawn;
            StartCoroutine(RegisterMethodsDelayed());
        }

        void Awake()
        {
            // The parent rig is what gets moved, and this child object with its trigger moves
            // along with it.
            myTransform = transform.parent;
        }

        void LateUpdate()
        {
            if (stillIntoWall)
            {
                _deltaTime = Time.deltaTime;
                // The blend factor is deltaTime × forwardSpeedOnWallTrigger, for example about
                // 0.0167 at 60 fps with speed 1, so the step scales with frame time.
                myTransform.position = FastImplementations.V3Lerp(myTransform.position, target.position, _deltaTime * forwardSpeedOnWallTrigger);
            }
        }
        const string wallTag = "Wall";
        void OnDestroy()
        {
            GameManager.gameRestart -= OnGameRestart;
        }

        void OnTriggerStay(Collider other)
        {
            if (other.CompareTag(wallTag))
            {
                stillIntoWall = true;
                inTheWall = true;
                // Stops a running return to the start pose so the two components don't drive the
                // same rig toward different points in the same frame.
                if (cameraPositionReset.resetCameraStarted)
                    cameraPositionReset.StopResettingCamera();
            }
        }

        void OnTriggerExit(Collider other)
        {
            if (other.CompareTag(wallTag))
            {
                stillIntoWall = false;
            }
        }
    }
}
