/*
 * First-person movement controller on the player root. Each frame it reads the movement stick
 * (CnHorizontal, CnVertical; only the local player reads it, other players' copies and AI players
 * get 0), raises movementInputDetected with the two values, and moves the CharacterController
 * relative to the player's facing, reaching full speed over speedIncreaseTime and falling under
 * gravity. canclimb lets the controller step up over ledges
 * (weapons clear it while reloading). mycamera and recoilCamera are the active view's camera,
 * and headAnimator/weaponAnimator its animators, all set by PlayerViewManager. Movement stops on
 * death and resumes on respawn.
 */
using CnControls;
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class playercontroller : MonobehaviorBase
    {
        public delegate void MovementInputDetected(float x, float y);

        public CharacterController controller;
        public Transform mycamera;
        public Transform recoilCamera;
        public Animator headAnimator;
        public Animator weaponAnimator;

        public float speed = 6f;
        public float speedIncreaseTime = 0.3f;
        public float gravity = 20f;
        public bool canclimb = true;

        public MovementInputDetected movementInputDetected;

        [SerializeField]
        private string _horizontalAxis = "CnHorizontal";
        [SerializeField]
        private string _verticalAxis = "CnVertical";

        private float _climbStepOffset;
        private float _currentSpeed;
        private float _verticalVelocity;
        private bool _isDead;
        private Vector3 _motion;
        private PlayerManager _player;

        void Awake()
        {
            _player = GetComponent<PlayerManager>();
            if (controller == null)
            {
                controller = GetComponent<CharacterController>();
            }
            if (controller != null)
            {
                _climbStepOffset = controller.stepOffset;
            }
        }

        void Update()
        {
            if (_isDead || controller == null || !controller.enabled)
            {
                return;
            }

            bool isLocal = _player.Mediator.IsLocalPlayer();
            float x = isLocal ? CnInputManager.GetAxis(_horizontalAxis) : 0f;
            float y = isLocal ? CnInputManager.GetAxis(_verticalAxis) : 0f;
            OnMovementInputDetected(x, y);

            Vector3 input = myTransform.right * x + myTransform.forward * y;
            input.y = 0f;
            if (input.sqrMagnitude > 1f)
            {
                input.Normalize();
            }

            float targetSpeed = input.sqrMagnitude > 0f ? speed : 0f;
            float acceleration = speedIncreaseTime > 0f ? speed / speedIncreaseTime : float.MaxValue;
            _currentSpeed = Mathf.MoveTowards(_currentSpeed, targetSpeed, acceleration * Time.deltaTime);

            if (controller.isGrounded)
            {
                _verticalVelocity = -1f;
            }
            else
            {
                _verticalVelocity -= gravity * Time.deltaTime;
            }

            controller.stepOffset = canclimb ? _climbStepOffset : 0f;
            _motion = input * _currentSpeed;
            _motion.y = _verticalVelocity;
            controller.Move(_motion * Time.deltaTime);
        }

        public void OnPlayerDied()
        {
            _isDead = true;
            _currentSpeed = 0f;
            _verticalVelocity = 0f;
            OnMovementInputDetected(0f, 0f);
        }

        public void OnPlayerRespawn()
        {
            _isDead = false;
            _currentSpeed = 0f;
            _verticalVelocity = 0f;
            canclimb = true;
        }

        private void OnMovementInputDetected(float x, float y)
        {
            if (movementInputDetected != null)
            {
                movementInputDetected(x, y);
            }
        }
    }
}
