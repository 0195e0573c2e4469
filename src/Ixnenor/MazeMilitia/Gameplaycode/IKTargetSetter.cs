/*
 * Adjusts the AimIK solver found on this object or a parent: which transform aims, what it aims
 * at, and its aim and pole axes. Awake caches the component, and OnEnable applies the inspector's
 * aimTransform and aimTarget when isAutomaticSettingAllowed is set. The transform, target and axis
 * assignments write only when the value differs, and a changed transform or target is followed by
 * solver.Update.
 */
using RootMotion.FinalIK;
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class IKTargetSetter : MonoBehaviour
    {
        public Transform myTransform;
        public Transform aimTransform;
        public Transform aimTarget;
        public bool isAutomaticSettingAllowed = true;

        private AimIK aimIk;

        public Transform GetCurrentAimTransform()
        {
            return aimIk.solver.transform;
        }

        public Transform GetCurrentAImTarget()
        {
            return aimIk.solver.target;
        }

        public void SetAimIKParameters()
        {
            if (aimIk.solver.transform != aimTransform)
            {
                aimIk.solver.transform = aimTransform;
                aimIk.solver.Update();
            }
            if (aimIk.solver.target != aimTarget)
            {
                aimIk.solver.target = aimTarget;
                aimIk.solver.Update();
            }
        }

        public void SetAimTransform(Transform targetAimTransform)
        {
            if (aimIk.solver.transform != targetAimTransform)
            {
                aimIk.solver.transform = targetAimTransform;
                aimIk.solver.Update();
            }
        }

        public void SetAimTarget(Transform targetAimTarget)
        {
            if (aimIk.solver.target != targetAimTarget)
            {
                aimIk.solver.target = targetAimTarget;
                aimIk.solver.Update();
            }
        }

        /// <summary>
        /// Adds to the current axis, so repeated calls accumulate; AssignAimAxis replaces the axis
        /// instead.
        /// </summary>
        public void SetAimAxis(Vector3 deltaPosition)
        {
            aimIk.solver.axis += deltaPosition;
        }

        public void AssignAimAxis(Vector3 aimAxis)
        {
            if (aimIk.solver.axis != aimAxis) {
                aimIk.solver.axis = aimAxis;
            }
        }

        public void SetPoleWeight(float value)
        {
            aimIk.solver.poleWeight = value;
        }

        public void AssignPoleAxis(Vector3 poleAxis)
        {
            if (aimIk.solver.poleAxis != poleAxis) {
                aimIk.solver.poleAxis = poleAxis;
            }
        }

        private void Awake()
        {
            myTransform = transform;
            // Awake runs before OnEnable, so aimIk is already set when OnEnable uses it; every
            // other method also depends on it having been found.
            aimIk = GetComponentInParent<AimIK>();
        }

        private void OnEnable()
        {
            // With automatic setting off, enabling leaves the solver's transform and target
            // unchanged.
            if (isAutomaticSettingAllowed)
                SetAimIKParameters();
        }
    }
}
