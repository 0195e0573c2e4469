// Stand-in for Final IK (RootMotion.FinalIK): solving is rendering-side, so the components and solvers only hold the values the game sets.
using UnityEngine;

namespace RootMotion
{
    // Stand-in for Final IK's demo FPS camera controller: a plain component on the camera.
    public class CameraControllerFPS : MonoBehaviour
    {
    }
}

namespace RootMotion.FinalIK
{
    public abstract class IKSolver
    {
        public Vector3 IKPosition;
        public float IKPositionWeight = 1f;

        public void Update()
        {
        }
    }

    public class IKSolverAim : IKSolver
    {
        public Transform transform;
        public Transform target;
        public Vector3 axis = Vector3.forward;
        public Vector3 poleAxis = Vector3.up;
        public float poleWeight;
    }

    public class IKEffector
    {
        public Transform bone;
        public Vector3 position;
        public float positionWeight;
    }

    public class IKMappingLimb
    {
        public float maintainRotationWeight;
    }

    public class IKSolverFullBodyBiped : IKSolver
    {
        public IKEffector leftHandEffector = new IKEffector();
        public IKEffector rightHandEffector = new IKEffector();
        public IKMappingLimb headMapping = new IKMappingLimb();
    }

    public class BipedReferences
    {
        public Transform leftHand;
        public Transform rightHand;
    }

    public abstract class IK : MonoBehaviour
    {
    }

    public class AimIK : IK
    {
        public IKSolverAim solver = new IKSolverAim();
    }

    public class FullBodyBipedIK : IK
    {
        public BipedReferences references = new BipedReferences();
        public IKSolverFullBodyBiped solver = new IKSolverFullBodyBiped();

        // The hand effectors act on the hand bones of the references.
        private void Start()
        {
            solver.leftHandEffector.bone = references.leftHand;
            solver.rightHandEffector.bone = references.rightHand;
        }
    }

    public class BipedIK : IK
    {
    }
}
