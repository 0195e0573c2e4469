/*
 * Blends a character's hands and first-person camera onto a gun sight using Final IK. Holding the
 * right mouse button eases sightWeight toward 1 in Update. LateUpdate restores the camera's
 * default local position, records the camera's offset from the gun target and sets both hand
 * effector weights, then calls LookDownTheSight. With animatePhysics it does this only in frames
 * that follow a physics step. LookDownTheSight moves the gun target, solves the full-body IK by
 * hand so the hands keep their grip, and pulls the camera along.
 */
using RootMotion.FinalIK;
using UnityEngine;
using UnityStandardAssets.Utility;


namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class CharacterBodyControllerUsingIK : MonoBehaviour
    {
        /// <summary>
        /// SmoothDamp velocity for sightWeight; it must persist between frames.
        /// </summary>
        private float sVel;
        public bool animatePhysics;

        [Range(0f, 1f)]
        public float
            aimWeight = 1f,
            sightWeight = 1f;

        [Range(0f, 180f)]
        public float maxAngle = 80f;
        public Transform myTransform;
        public Transform currentGun, gunTarget;
        public FullBodyBipedIK fbbIk;
        public AimIK aimIk;
        public BipedIK bipedIk;
        public RootMotion.CameraControllerFPS currentCamera;
        public Transform aimTarget;
        private Vector3 gunTargetDefaultLocalPosition, camDefaultLocalPosition, camRelativeToGunTarget;
        private Quaternion gunTargetDefaultLocalRotation;
        /// <summary>
        /// Set by FixedUpdate so that, with animatePhysics, LateUpdate runs the IK at most once per
        /// frame and only after a physics step.
        /// </summary>
        private bool updateFrame;

        // Aim IK and the body rotation of the character
        private void Aiming()
        {
            if (aimWeight <= 0f) return;

            // Aiming
            Quaternion camRotation = currentCamera.transform.rotation;

            aimIk.solver.IKPosition = aimTarget.transform.position + (aimTarget.transform.forward * 10);
            aimIk.solver.IKPositionWeight = aimWeight;
            aimIk.solver.Update();

            currentCamera.transform.rotation = camRotation;
        }

        // Look down the gun sight
        private void LookDownTheSight()
        {
            // Example: aimWeight 1 and sightWeight 0.5 give a weight of 0.5, which puts the gun
            // target halfway between the gun and its default pose.
            float weight = aimWeight * sightWeight;

            if (weight <= 0f) return; // Not Looking down the sight

            // Position and rotate the gun target
            gunTarget.position = Vector3.Lerp(currentGun.position, gunTarget.parent.TransformPoint(gunTargetDefaultLocalPosition), weight);
            gunTarget.rotation = Quaternion.Lerp(currentGun.rotation, gunTarget.parent.rotation * gunTargetDefaultLocalRotation, weight);

            // Get the target poses
            Vector3 leftHandPos = currentGun.InverseTransformPoint(fbbIk.solver.leftHandEffector.bone.position);
            Vector3 rightHandPos = currentGun.InverseTransformPoint(fbbIk.solver.rightHandEffector.bone.position);

            DebugHelper.Log("LeftHandEffector : " + fbbIk.solver.leftHandEffector.bone.name);
            DebugHelper.Log("RightHandEffector : " + fbbIk.solver.rightHandEffector.bone.name);

            Quaternion leftHandLocalRotation = Quaternion.Inverse(currentGun.rotation) * fbbIk.solver.leftHandEffector.bone.rotation;
            Quaternion rightHandLocalRotation = Quaternion.Inverse(currentGun.rotation) * fbbIk.solver.rightHandEffector.bone.rotation;

            // Move IK effectors to the target poses
            fbbIk.solver.leftHandEffector.position = gunTarget.TransformPoint(leftHandPos);
            fbbIk.solver.rightHandEffector.position = gunTarget.TransformPoint(rightHandPos);

            // Update FBBIK once with the current weights
            fbbIk.solver.headMapping.maintainRotationWeight = 1f;
            // Solved here rather than by the disabled component, so the solve uses the effector
            // positions set just above.
            fbbIk.solver.Update();

            // Rotate bones to match the rotation of the targets
            fbbIk.references.leftHand.rotation = gunTarget.rotation * leftHandLocalRotation;
            fbbIk.references.rightHand.rotation = gunTarget.rotation * rightHandLocalRotation;

            // Pulls the camera toward the offset recorded in LateUpdate, transformed through the
            // gun, by the same weight.
            currentCamera.transform.position = Vector3.Lerp(currentCamera.transform.position, currentGun.transform.TransformPoint(camRelativeToGunTarget), weight);
        }

        private void RotateCharacter()
        {
            if (maxAngle >= 180) return;
            if (maxAngle <= 0)
            {
                transform.rotation = Quaternion.LookRotation(
                    new Vector3(currentCamera.transform.forward.x, 0, currentCamera.transform.forward.z));
                return;
            }

            Vector3 localInput = transform.InverseTransformDirection(currentCamera.transform.forward);
            float targetAngle = Mathf.Atan2(localInput.x,  localInput.z) * Mathf.Rad2Deg;
            DebugHelper.Log("angle" + targetAngle, GetType().Name);
            if (Mathf.Abs(targetAngle) > Mathf.Abs(maxAngle))
            {
                float newangle = targetAngle - maxAngle;
                if (targetAngle < 0)
                    newangle = targetAngle + maxAngle;
                DebugHelper.Log("Rotating Player", GetType().Name);
                transform.rotation = Quaternion.AngleAxis(newangle,
                    transform.up) * transform.rotation;
            }
        }
        void Awake()
        {
            myTransform = transform;
        }

        // Use this for initialization
        private void Start()
        {
            // Store the default gun target settings
            gunTargetDefaultLocalPosition = gunTarget.localPosition;
            gunTargetDefaultLocalRotation = gunTarget.localRotation;
            // LateUpdate restores this position every frame before it measures the camera offset.
            camDefaultLocalPosition = currentCamera.transform.localPosition;

            // With these disabled, the script runs the IK itself: fbbIk is solved by hand in
            // LookDownTheSight.
            currentCamera.enabled = false;
            fbbIk.enabled = false;
        }

        private void FixedUpdate()
        {
            updateFrame = true;
        }

        private void LateUpdate()
        {
            // Without physics animation, every LateUpdate runs the IK.
            if (!animatePhysics) updateFrame = true;

            if (!updateFrame) return;
            updateFrame = false;

            // Step back with the camera if aiming
            currentCamera.transform.localPosition = camDefaultLocalPosition;

            // The camera position relative to the gun target
            camRelativeToGunTarget = gunTarget.InverseTransformPoint(currentCamera.transform.position);

            // Both hand weights are zero unless aimWeight and sightWeight are both positive, so
            // the hands ignore the effectors when not sighting.
            fbbIk.solver.leftHandEffector.positionWeight = aimWeight > 0f && sightWeight > 0f ? aimWeight * sightWeight : 0f;
            fbbIk.solver.rightHandEffector.positionWeight = fbbIk.solver.leftHandEffector.positionWeight;

            LookDownTheSight();
        }
        void Update()
        {
            // Smoothing the activation and blending of the Sight IK
            sightWeight = Mathf.SmoothDamp(sightWeight, Input.GetMouseButton(1) ? 1f : 0f, ref sVel, .1f);
            // Snaps values near the limits so the weight settles at exactly 0 or 1 and
            // LookDownTheSight's early return takes effect.
            if (sightWeight < 0.001f) sightWeight = 0f;
            if (sightWeight > 0.999f) sightWeight = 1f;

        }
    }
}
