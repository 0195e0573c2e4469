/*
 * Returns the camera rig to its starting local position after it leaves a wall. It works with
 * CameraClippingAvoider, which moves the same parent transform. Leaving a "Wall" trigger clears
 * the avoider's inTheWall and sets resetCameraStarted. LateUpdate then eases the local position
 * back until it matches the start within tolerance. The avoider or ThirdPersonCameraFireBehaviour
 * can clear resetCameraStarted to stop the return partway. Disabling the component, as happens on
 * player death through RegisterMethods, snaps position and rotation back at once.
 */
using UnityEngine;
using System.Collections;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class CameraPositionReset : MonoBehaviour
    {
        public Transform myTransform;
        public CameraClippingAvoider cameraClippingAvoider;
        Vector3 _startingLocalPosition;
        Quaternion _startingLocalRotation;
        /// <summary>
        /// Public because other camera components read and clear it; LateUpdate clears it itself
        /// once the start position is reached.
        /// </summary>
        public bool resetCameraStarted;
        float _deltaTime;
        const string wallTag = "Wall";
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
        public void StopResettingCamera()
        {
            resetCameraStarted = false;
        }

        void Awake()
        {
            // cameraClippingAvoider must already be assigned when Awake runs, because the rig and
            // its starting pose come from the avoider's parent.
            myTransform = cameraClippingAvoider.transform.parent;
            _startingLocalPosition = myTransform.localPosition;
            _startingLocalRotation = myTransform.localRotation;
        }

        void LateUpdate()
        {
            if(resetCameraStarted)
            {
                _deltaTime = Time.deltaTime;
                // The blend factor is this frame's deltaTime, for example about 0.0167 at 60 fps.
                myTransform.localPosition = FastImplementations.V3Lerp(myTransform.localPosition, _startingLocalPosition, _deltaTime);
                // The flag clears only when FastImplementations.Equal reports a match within
                // 0.0000001.
                if (FastImplementations.Equal(myTransform.localPosition, _startingLocalPosition, 0.0000001f))
                {
                    resetCameraStarted = false;
                }
            }
        }
        /// <summary>
        /// Runs when OnPlayerDied disables the component, so the rig is already at its original
        /// pose for the next life.
        /// </summary>
        void OnDisable()
        {
            myTransform.localPosition = _startingLocalPosition;
            myTransform.localRotation = _startingLocalRotation;
        }

        void OnDestroy()
        {
            GameManager.gameRestart -= OnGameRestart;
        }
        void OnTriggerExit(Collider other)
        {
            if (other.CompareTag(wallTag))
            {
                cameraClippingAvoider.inTheWall = false;
                resetCameraStarted = true;
            }
        }
        System.Collections.Generic.IEnumerator<float> ResetCamera()
        {
            while (true)
            {
                myTransform.localPosition = FastImplementations.V3Lerp(myTransform.localPosition, _startingLocalPosition, 0.1f);
                yield return 0;
                if (myTransform.localPosition == _startingLocalPosition || !resetCameraStarted)
                {
                    resetCameraStarted = false;
                    yield break;
                }
            }
        }
    }
}
