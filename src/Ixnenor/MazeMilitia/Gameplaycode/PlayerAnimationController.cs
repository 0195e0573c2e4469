/*
 * Drives the player's animator from movement input and mirrors it across the network.
 * CurrentAnimator always resolves to playerManager.fpsController.headAnimator, not to the
 * serialized _currentAnimator field. On the local player, SetAnimation picks the Idle or
 * Locomotion state of layer 0, fires that trigger once per change and relays it through Mediator.
 * It then sends the axis values only when they move past differenceThreshold and applies them
 * locally. On remote copies, received axis values go straight to the animator and received
 * triggers go to the weapon manager. Start subscribes to GameManager.gameRestart two seconds after
 * it runs, and OnDestroy unsubscribes.
 */
using System.Collections.Generic;
using Ixnenor.MazeMilitia.Gameplaycode;
using System.Collections;
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    /// <summary>
    /// This class manages the behaviour of player regarding animations.
    /// </summary>
    public class PlayerAnimationController : MonoBehaviour, IPlayerAnimationControllerParticipant
    {
        [SerializeField]
        bool _isAi;

        /// <summary>
        /// Horizontal axis value
        /// </summary>
        private float _lastHorizontalValue;

        /// <summary>
        /// vertical axis value
        /// </summary>
        private float _lastVerticalValue;

        /// <summary>
        /// The weapon animator attached to hands 
        /// </summary>
        [SerializeField]
        private Animator _currentAnimator;

        public PlayerManager playerManager;

        void Awake()
        {
            PlayerAnimationControllerMediator.CreateInstance(this);

            // Replaces any inspector-assigned playerManager with the component on this object;
            // CurrentAnimator reads through it.
            playerManager = GetComponent<PlayerManager>();
        }

        IEnumerator Start()
        {
            #region Locomotion Hash Setting

            // Full-path hashes of the form Layer.State, matching the fullPathHash values
            // SetAnimation compares; renaming a layer or state in the controller makes those
            // comparisons fail without any error.
            _locomotionHash = Animator.StringToHash("LegsLayer.Locomotion");
            _idleHash = Animator.StringToHash("LegsLayer.Idle");
            _shootingHash = Animator.StringToHash("RifleActions.assault_combat_shoot_burst");

            #endregion

            // A restart raised within these two seconds is not received by this component.
            yield return new WaitForSeconds(2);

            GameManager.gameRestart += OnGameRestart;
        }

        private AnimatorStateInfo _currentLegsLayerAnimatorState;
        private AnimatorStateInfo _currentRifleActionsLayerAnimatorState;

        private int _horizontalLocomotionHash;
        private int _verticalLocomotionHash;
        private int _locomotionHash;
        private int _idleHash;
        private int _shootingHash;

        private bool _isAnimationBeingTransited = false;

        /// <summary>
        /// Guards that let SetLocomotionAnimationState and SetIdleAnimationState fire each trigger
        /// once per change of state; ResetAnimations clears both.
        /// </summary>
        private bool _isLocomotionAnimationSet;
        private bool _isIdleAnimationSet;

        void OnDestroy()
        {
            GameManager.gameRestart -= OnGameRestart;
        }

        private RuntimeAnimatorController _currentRuntimeAnimatorController;

        private float _tempHorizontalDifference;
        private float _tempVerticalDifference;

        /// <summary>
        /// Minimum change in either axis before new values are sent: with 0.1, a move from 0 to
        /// 0.05 is not sent, while 0 to 0.15 is.
        /// </summary>
        public float differenceThreshold = 0.1f;

        public PlayerAnimationControllerMediator Mediator { get; set; }

        public Animator CurrentAnimator
        {
            get
            {
                return playerManager.fpsController.headAnimator;
            }
        }

        public bool IsAI
        {
            get
            {
                return _isAi;
            }
            set
            {
                _isAi = value;
            }
        }

        public void OnPlayerDied()
        {
        }

        public void OnGameRestart()
        {
        }

        public void OnPlayerSpawned()
        {
            OnGameRestart();
        }

        public bool IsLocalPlayer()
        {
            return Mediator.IsLocalPlayer();
        }

        /// <summary>
        /// Only stores the controller in a field; the animator itself is reset by the
        /// ResetAnimations call.
        /// </summary>
        public void SetRunTimeAnimatorController(RuntimeAnimatorController runtimeAnimatorController)
        {
            _currentRuntimeAnimatorController = runtimeAnimatorController;

            ResetAnimations();
        }

        public void StartJumpAnimation(string jumpTrigger)
        {
            CurrentAnimator.SetTrigger(jumpTrigger);
        }

        public void StopAnimation()
        {
            // Speed 0 freezes the animator on its current frame until ResetAnimations sets it back
            // to 1; the stored controller is replaced with the animator's current one.
            CurrentAnimator.speed = 0;
            _currentRuntimeAnimatorController = CurrentAnimator.runtimeAnimatorController;
        }

        public void StartAnimation()
        {

        }

        public void ResetAnimations()
        {
            // Does nothing without an animator. Clearing both guards makes the next SetAnimation
            // call fire Idle or Locomotion again, and Rebind returns the animator to its default
            // state.
            if (CurrentAnimator != null)
            {
                CurrentAnimator.speed = 1;
                SetAnimationLayerWeight(1, 1);
                _isLocomotionAnimationSet = false;
                _isIdleAnimationSet = false;
                CurrentAnimator.Rebind();
            }
        }

        public void SetAnimationLayerWeight(int layerNum, float weight)
        {
            CurrentAnimator.SetLayerWeight(layerNum, weight);
        }

        /// <summary>
        /// Only relays the trigger through Mediator; SetTrigger is not called on the local animator
        /// here.
        /// </summary>
        public void TriggerAnimation(string trigger)
        {
            ChangeAnimationClientMethod(trigger);
        }

        public void StartDeadAnimation()
        {
            // Drops layer 1 to zero weight while the Dead trigger fires; ResetAnimations restores
            // it to 1.
            SetAnimationLayerWeight(1, 0);
            DebugHelper.Log("Animating to death", GetType().Name);
            CurrentAnimator.SetTrigger("Dead");
        }

        public void StartReloadingAnimation()
        {
            if (CurrentAnimator != null)
            {
                TriggerAnimation("Reload");
            }
        }

        public void StartShootAnimation()
        {
            CurrentAnimator.SetTrigger("Shoot");
        }

        public void StartWinningCelebration()
        {
            TriggerAnimation("Win");
        }

        /// <summary>
        /// Runs only on the local player. Idle is chosen only when both axes are exactly 0; any
        /// nonzero value, however small, selects Locomotion.
        /// </summary>
        public void SetAnimation(float horizontal, float vertical)
        {
            if (IsLocalPlayer())
            {
                _currentLegsLayerAnimatorState = CurrentAnimator.GetCurrentAnimatorStateInfo(0);

                if (horizontal == 0 && vertical == 0)
                {
                    // While layer 0 is mid-transition, the destination state is tested rather than
                    // the current one, so a transition already heading to Idle is left alone and
                    // one heading elsewhere is redirected.
                    if (CurrentAnimator.IsInTransition(0)) //To reverse in transition so while shooting
                    {
                        if (CurrentAnimator.GetNextAnimatorStateInfo(0).fullPathHash != _idleHash)
                        {
                            SetIdleAnimationState();
                        }
                    }
                    else
                    {
                        if (_currentLegsLayerAnimatorState.fullPathHash != _idleHash)
                        {
                            SetIdleAnimationState();
                        }
                    }
                }
                else
                {
                    if (CurrentAnimator.IsInTransition(0)) //To reverse in transition so while shooting
                    {
                        if (CurrentAnimator.GetNextAnimatorStateInfo(0).fullPathHash != _locomotionHash)
                        {
                            SetLocomotionAnimationState();
                        }
                    }
                    else
                    {
                        if (_currentLegsLayerAnimatorState.fullPathHash != _locomotionHash)
                        {
                            SetLocomotionAnimationState();
                        }
                    }
                }
                // Sending is throttled, but applying locally happens on every call.
                SendAnimationParametersClientMethod(horizontal, vertical);
                SetAnimationParameters(horizontal, vertical);
            }
        }

        public void SetReceivedAnimationParameterValues(float horizontal, float vertical)
        {
            // Remote copies only; the local player drives its animator through SetAnimation.
            if (!IsLocalPlayer())
                SetAnimationParameters(horizontal, vertical);
        }

        public void ChangeAnimation(string trigger)
        {
            // Remote copies route the trigger to the weapon manager's TriggerStateChange rather
            // than to CurrentAnimator.
            if (!IsLocalPlayer())
            {
                playerManager.weaponManager.TriggerStateChange(trigger);
            }
        }

        public void ChangeAnimationClientMethod(string trigger)
        {
            Mediator.ChangeAnimationClientMethod(trigger);
        }

        public void SendAnimationParametersClientMethod(float horizontal, float vertical)
        {
            // The last values change only when a send happens, so a slow drift is measured from
            // the last sent value. With a threshold of 0.1 and a start at 0, input 0.06 sends
            // nothing, and a following 0.12 is sent.
            _tempHorizontalDifference = Mathf.Abs(horizontal - _lastHorizontalValue);
            _tempVerticalDifference = Mathf.Abs(vertical - _lastVerticalValue);
            if (_tempHorizontalDifference > differenceThreshold || _tempVerticalDifference > differenceThreshold)
            {
                _lastHorizontalValue = horizontal;
                _lastVerticalValue = vertical;
                Mediator.SendAnimationParametersClientMethod(horizontal, vertical);
            }
        }

        /// <summary>
        /// Sets the runtime parameters to the animators so that they can segregate what type of animation they have to play.
        /// </summary>
        /// <param name="horizontal"></param>
        /// <param name="vertical"></param>
        private void SetAnimationParameters(float horizontal, float vertical)
        {
            // The names "ver" and "hor" must match the float parameters in the animator
            // controller.
            CurrentAnimator.SetFloat("ver", vertical);
            CurrentAnimator.SetFloat("hor", horizontal);
        }

        /// <summary>
        /// restricts the angle to vary between -90 to 90. Added for the sake of cavalry animation.
        /// </summary>
        /// <param name="angle"></param>
        /// <returns></returns>
        private float NormalizeAngle0To90(float angle)
        {
            // Folds an angle in -180 to 180 into 0 to 90: 120 gives 60, -120 gives 60, -45 gives
            // 45, and 45 stays 45.
            if (angle > 90)
            {
                angle = 180 - angle;
            }
            else if (angle < -90)
            {
                angle = 180 + angle;
            }
            else if ((angle >= -90) && (angle < 0))
            {
                angle *= -1;
            }

            return angle;
        }




        private void SetLocomotionAnimationState()
        {
            // Sets this guard and clears the other, so alternating between idle and movement fires
            // each trigger once per switch; the same trigger is relayed through Mediator.
            if (!_isLocomotionAnimationSet)
            {
                _isLocomotionAnimationSet = true;
                _isIdleAnimationSet = false;

                CurrentAnimator.SetTrigger("Locomotion");

                ChangeAnimationClientMethod("Locomotion");
            }
        }

        private void SetIdleAnimationState()
        {
            if (!_isIdleAnimationSet)
            {
                _isIdleAnimationSet = true;
                _isLocomotionAnimationSet = false;

                CurrentAnimator.SetTrigger("Idle");

                ChangeAnimationClientMethod("Idle");
            }
        }
    }
}
