/*
 * Pans the minimap camera, found among this object's children, by an offset requested through
 * SetDeltaPosition. LateUpdate turns the pending offset into a target using deltaTime and
 * transitionSpeed, eases toward it with SmoothDamp, then clears the offset. A call therefore
 * affects only the next LateUpdate. Disabling the component puts the camera back at the local
 * position it had in Awake.
 */
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class MinimapCameraController : MonoBehaviour
    {
        Transform _myTransform;

        public float smoothTime = 0.5f;
        public float transitionSpeed = 125f;

        Vector3 targetPosition = Vector3.zero;
        Vector3 deltaPosition = Vector3.zero;



        Vector3 _velocity = Vector3.zero;

        Vector3 _startingLocalRotation;

        float _deltTime;

        public void SetDeltaPosition(float x, float z)
        {
            deltaPosition.x = x;
            deltaPosition.y = z;
        }
        // Use this for initialization
        void Awake()
        {
            // Throws if no child Camera exists, because the camera's transform is read
            // immediately.
            _myTransform = GetComponentInChildren<Camera>().transform;
            targetPosition = _myTransform.localPosition;
            _startingLocalRotation = targetPosition;
        }

        // Update is called once per frame
        void LateUpdate()
        {
            _deltTime = Time.deltaTime;
            targetPosition = _myTransform.localPosition;
            // Example: an x offset of 1 at 60 fps with transitionSpeed 125 adds about 2.08 units
            // to the target x.
            targetPosition.x += deltaPosition.x * _deltTime * transitionSpeed;
            targetPosition.y += deltaPosition.y * _deltTime * transitionSpeed;
            _myTransform.localPosition = FastImplementations.SmoothDamp(_myTransform.localPosition, targetPosition, ref _velocity, smoothTime, _deltTime);
            deltaPosition = Constants.vector3Zero;
        }

        void OnDisable()
        {
            _myTransform.localPosition = _startingLocalRotation;
        }
    }
}
