/*
 * Owns the player's view camera. Awake stores its starting local pose, and a restart or respawn
 * restores it. The camera switches between a death sequence, free roaming and spectator following.
 * StartDeadEffect runs DeadEffect under the "deadCam" tag; when it finishes, it starts FreeRoaming
 * and raises deadCameraEffectCompleted. Spectator following adds a SmoothFollow component at
 * runtime. OnGameRestart destroys that component and kills both coroutines, then puts the camera
 * back to the stored pose.
 */
using UnityEngine;
using MovementEffects;
using System.Collections;
using System.Collections.Generic;
using System;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class CameraController : MonobehaviorBase
    {
        #region VariableDeclaration
        public GameObject crosshair;
        public GameObject crosshairCamera;
        public AudioListener audioListener;
        public Camera playerCamera;
        public Camera weaponCamera;

        public CameraMode cameraType;
        public bool isParentInvolved;
        public bool playerDead;
        /// <summary>
        /// Handle for the single free-roaming coroutine; StartFreeRoaming kills the previous one
        /// through it before starting another.
        /// </summary>
        CoroutineHandle _freeRoamingCoroutine;
        Vector3 _startingLocalPosition;
        Quaternion _startingLocalRotation;
        /// <summary>
        /// Captured and restored only when isParentInvolved is true.
        /// </summary>
        Vector3 _startingParentLocalPosition;
        Quaternion _startingParentLocalRotation;
        public Action deadCameraEffectCompleted;
        PlayerManager _lastSpectatorTarget;
        #endregion
        
        void OnDeadCameraEffectCompleted()
        {
            if (deadCameraEffectCompleted != null)
                deadCameraEffectCompleted();
        }

        #region Reset
        public void OnGameRestart()
        {
            playerDead = false;
            if (gameObject.GetComponent<UnityStandardAssets.Utility.SmoothFollow>() != null)
                Destroy(gameObject.GetComponent<UnityStandardAssets.Utility.SmoothFollow>());
            StopFreeRoaming();
            // DeadEffect is not tracked by a handle, so it is stopped through its tag.
            Timing.KillCoroutines("deadCam");
            // Restored after the coroutines are killed, so neither can run again and move the
            // camera away from this pose.
            myTransform.localPosition = _startingLocalPosition;
            myTransform.localRotation = _startingLocalRotation;
            if (isParentInvolved)
            {
                myTransform.parent.localPosition = _startingParentLocalPosition;
                myTransform.parent.localRotation = _startingParentLocalRotation;
            }
            _lastSpectatorTarget = null;
        }
        public void OnPlayerRespawn()
        {
            OnGameRestart();
        }
        #endregion
        #region CameraFunctions

        public void EnableCrossHair(bool isEnable)
        {
            crosshair.SetActive(isEnable);
            crosshairCamera.SetActive(isEnable);
        }
        public void EnableCamera(bool isEnable)
        {
            playerCamera.enabled = isEnable;
            weaponCamera.enabled = isEnable;
            EnableAudioListener(isEnable);
        }
        public void EnableAudioListener(bool isEnable)
        {
        }

        public void StopFreeRoaming()
        {
            Timing.KillCoroutines(_freeRoamingCoroutine);
        }
        public void StartFreeRoaming()
        {
            StopFreeRoaming();
            _freeRoamingCoroutine = Timing.RunCoroutine(FreeRoaming());
        }
        public void StartDeadEffect(Transform target, float time)
        {
            Timing.RunCoroutine(DeadEffect(target, time), "deadCam");
        }

        /// <summary>
        /// Asks CameraManager for a spectator target and follows it with SmoothFollow, adding the
        /// component on first use and only retargeting it afterwards. A null target leaves the
        /// camera untouched.
        /// </summary>
        public void ChangeSpectatorCameraTargetPlayer()
        {
            PlayerManager target = CameraManager.Instance.GetSpectatorTarget();
            if (target && gameObject.GetComponent<UnityStandardAssets.Utility.SmoothFollow>() == null)
            {
                UnityStandardAssets.Utility.SmoothFollow smoothFollow = gameObject.AddComponent<UnityStandardAssets.Utility.SmoothFollow>();
                smoothFollow.target = target.transform;
                smoothFollow.height = 20;
                smoothFollow.heightDamping = .5f;
                smoothFollow.rotationDamping = .8f;
            }
            else if (target)
                gameObject.GetComponent<UnityStandardAssets.Utility.SmoothFollow>().target = target.transform;

            if (target)
            {
                // Places the camera 3 units above the target and 1.5 units behind it, facing the
                // same way, so SmoothFollow starts nearby. For example, a target at (0,0,0) facing
                // +Z puts the camera at (0,3,-1.5).
                myTransform.position = target.transform.position + Constants.vector3Up * 3;
                myTransform.position -= target.transform.forward * 1.5f;
                myTransform.forward = target.transform.forward;
            }
        }
        #endregion
        #region UnityFunctions
        public void Awake()
        {
            _startingLocalPosition = myTransform.localPosition;
            _startingLocalRotation = myTransform.localRotation;
            if (isParentInvolved)
            {
                _startingParentLocalPosition = myTransform.parent.localPosition;
                _startingParentLocalRotation = myTransform.parent.localRotation;
            }
        }


        IEnumerator Start()
        {
            yield return new WaitForSeconds(2);
            GameManager.gameRestart += OnGameRestart;
        }


        /// <summary>
        /// Removing a handler that was never added is harmless, so this is fine even if Start's
        /// two-second wait never finished.
        /// </summary>
        void OnDestroy()
        {
            GameManager.gameRestart -= OnGameRestart;
        }
        /// <summary>
        /// Tweens the camera 4 units back and 4 units up over 2 seconds, both computed from the
        /// same starting local position. It then keeps moving and looking at a point 3 units above
        /// the target until totaltime seconds have passed.
        /// </summary>
        IEnumerator<float> DeadEffect(Transform target, float totaltime)
        {
            // ThirdPersonCameraFireBehaviour reads this flag and stops adjusting the camera while
            // it is set. Only OnGameRestart clears it.
            playerDead = true;
            float time = Time.time;
            LeanTween.moveLocal(myTransform.gameObject, myTransform.localPosition - FastImplementations.GetNormalize(myTransform.forward) * 4, 2).setEase(LeanTweenType.easeOutQuad);
            LeanTween.moveLocal(myTransform.gameObject, myTransform.localPosition + FastImplementations.GetNormalize(myTransform.up) * 4, 2).setEase(LeanTweenType.easeOutQuad);
            // Elapsed time is measured against Time.time taken at the start. A totaltime of zero
            // or less skips the loop and goes straight to free roaming.
            while (totaltime > Time.time - time)
            {
                // Moves one unit per second along the right vector while LookAt keeps turning
                // toward the target, which gives a circling drift.
                myTransform.Translate(myTransform.right * Time.deltaTime);
                myTransform.LookAt(target.position + Constants.vector3Up * 3);
                yield return 0;
            }
            yield return 0;
            DebugHelper.Log("DeadEffectCoroutine Completed", GetType().Name);
            StartFreeRoaming();
            // Listeners are notified only after free roaming has already started.
            OnDeadCameraEffectCompleted();
        }
        /// <summary>
        /// Resets the rig to identity with the camera 1.5 units up, then loops forever. Only
        /// StopFreeRoaming or a kill ends it.
        /// </summary>
        IEnumerator<float> FreeRoaming()
        {
            if (isParentInvolved)
            {
                myTransform.parent.localRotation = Constants.quaternionIdentity;
                myTransform.parent.localPosition = Constants.vector3Zero;
            }
            myTransform.localRotation = Constants.quaternionIdentity;
            myTransform.localPosition = Constants.vector3Up * 1.5f;

            while (true)
            {
                // Input is ignored in Player mode, but the loop keeps running, so control resumes
                // as soon as the mode changes.
                if (CameraManager.Instance.cameraMode != CameraMode.Player)
                {
                    float horizontal = CnControls.CnInputManager.GetAxis("CnHorizontal");
                    float vertical = CnControls.CnInputManager.GetAxis("CnVertical");
                    // The third axis is scaled by 0.3 and applied as yaw each frame without
                    // deltaTime, so turn speed follows frame rate.
                    float yRot = CnControls.CnInputManager.GetAxis("CnHorizontal1") * 0.3f;
                    var movement = myTransform.forward * vertical + myTransform.right * horizontal;
                    // Example: full forward input at 10 units per second and 60 fps moves the
                    // camera about 0.17 units per frame.
                    myTransform.position += movement * Time.deltaTime * 10f;
                    myTransform.Rotate(myTransform.up * yRot);
                }
                yield return 0;
            }
        }
        #endregion
    }
}
