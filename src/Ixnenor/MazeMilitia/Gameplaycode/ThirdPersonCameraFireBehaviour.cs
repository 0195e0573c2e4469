/*
 * Moves the third-person camera to fireLocalPosition when the player fires, holds it there, then
 * eases it back to its starting pose. OnFireEvent, raised by raycastfire, restarts the timers.
 * Unless the camera is in a wall, it also arms the sequence and cancels any CameraPositionReset
 * return. Update advances the sequence only while the player is alive, the camera isn't in a wall
 * and no reset is running; otherwise the sequence pauses where it is.
 */
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class ThirdPersonCameraFireBehaviour : MonobehaviorBase
    {

        public CameraController cameraController;
        public raycastfire raycastfire;
        public CameraClippingAvoider cameraClippingAvoider;
        public CameraPositionReset cameraPositionReset;
        public bool fireEventCalled;
        Vector3 _startingLocalPosition;
        Quaternion _startingLocalRotation;
        Quaternion _startingParentLocalRotation;
        public float cameraPositionResetTimeout = 2;
        public float cameraTransitionSpeed = 20;
        public float cameraTransitionTime = 0.5f;
        public Vector3 fireLocalPosition;
        Vector3 _targetPosition;
        Vector3 _lastPosition;
        // Use this for initialization
        void Start()
        {
            _startingLocalPosition = myTransform.localPosition;
            _startingLocalRotation = myTransform.localRotation;
            _startingParentLocalRotation = myTransform.parent.localRotation;
            raycastfire.fireEvent += OnFireEvent;
        }
        float _tempTime;
        /// <summary>
        /// t times the move phase, _tempTime the hold and t1 the return; each advances against its
        /// own duration.
        /// </summary>
        float t;
        float t1;
        // Update is called once per frame
        void Update()
        {
            // CameraController sets playerDead during its death effect and clears it on restart or
            // respawn, so the sequence is frozen in between.
            if (cameraController.playerDead)
            {
                return;
            }
            if (fireEventCalled && cameraClippingAvoider.inTheWall == false && cameraPositionReset.resetCameraStarted == false)
            {
                // Example: with cameraTransitionTime 0.5 at 60 fps, t grows by about 0.033 per
                // frame, so the move phase lasts about 30 frames.
                t += Time.deltaTime / cameraTransitionTime;
                _targetPosition = FastImplementations.V3Lerp(myTransform.localPosition, fireLocalPosition, Time.deltaTime * cameraTransitionSpeed);
                if (t < 1f)
                {
                    _lastPosition = _targetPosition;
                    myTransform.localPosition = _lastPosition;
                }
                else
                {
                    // Hold time accumulates only after the move phase ends; with the defaults the
                    // camera waits 2 seconds before returning.
                    _tempTime += Time.deltaTime;
                }
                if (_tempTime > cameraPositionResetTimeout)
                {
                    // The return phase lasts four times the transition time, 2 seconds with the
                    // defaults, and eases at a quarter of the transition speed.
                    t1 += Time.deltaTime / (cameraTransitionTime * 4);
                    _targetPosition = FastImplementations.V3Lerp(myTransform.localPosition, _startingLocalPosition, Time.deltaTime * cameraTransitionSpeed * 0.25f);
                    myTransform.localRotation = Quaternion.Lerp(myTransform.localRotation, _startingLocalRotation, Time.deltaTime * cameraTransitionSpeed * 0.25f);
                    myTransform.parent.localRotation = Quaternion.Lerp(myTransform.parent.localRotation, _startingParentLocalRotation, Time.deltaTime * cameraTransitionSpeed * 0.25f);
                    if (t1 < 1f)
                    {
                        _lastPosition = _targetPosition;
                        myTransform.localPosition = _lastPosition;
                    }
                    else
                    {
                        DebugHelper.Log("reverted to starting position");
                        // Rotations snap exactly once the return ends; the position keeps whatever
                        // the last eased step left.
                        myTransform.localRotation = _startingLocalRotation;
                        myTransform.parent.localRotation = _startingParentLocalRotation;
                        // Clearing the flag ends the sequence until the next fire event.
                        fireEventCalled = false;
                    }
                }
            }
        }

        void OnDestroy()
        {
            raycastfire.fireEvent -= OnFireEvent;
        }

        void OnFireEvent()
        {
            t = 0;
            t1 = 0;
            _tempTime = 0;
            // Timers reset even when firing inside a wall, but the sequence arms only outside one.
            if (!cameraClippingAvoider.inTheWall)
            {
                fireEventCalled = true;
                // Rotations are zeroed at once; Update later eases them back to the stored
                // starting values.
                myTransform.localRotation = Quaternion.identity;
                myTransform.parent.localRotation = Quaternion.identity;
                // Clearing this stops CameraPositionReset's return; otherwise Update would stay
                // paused while the reset runs.
                cameraPositionReset.resetCameraStarted = false;
            }
        }
    }
}
