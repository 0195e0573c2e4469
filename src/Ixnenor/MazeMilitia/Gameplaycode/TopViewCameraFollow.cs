/*
 * Moves an overhead camera in LateUpdate in one of three ways. With navigation on, the CnCamNav
 * axes pan it freely. Otherwise, while the local player is alive or the camera is spectating, it
 * follows a target's x and z at a fixed height and, in TopView mode only, turns its yaw toward the
 * target's facing. When the local player is dead outside spectator mode, the CnHorizontal,
 * CnVertical and CnHorizontal1 axes move and turn it. Spectator targets come from CameraManager,
 * and a restart or respawn returns the camera to the local player.
 */
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class TopViewCameraFollow : MonobehaviorBase
    {
        public Transform target = null;
        public AudioListener audioListener;
        public Camera camera2D;
        public float positionSmoothTime = 0.3f;
        public float rotationSpeed = 1;
        public float topViewCameraHeight = 25;
        [SerializeField] private float navigationSpeed = 2;
        Vector3 _velocity = Vector3.zero;

        private bool _isNavigationTurnedOn;
        private bool _isSpectatorMode = false;

        private Vector3 _targetPos;
        private Vector3 _targetEulerAngles;
        private Quaternion _targetRotation;

        public void SetOrthographicSize(float value)
        {
            camera2D.orthographicSize = value;
        }

        public void EnableCamera(bool isEnable)
        {
            camera2D.enabled = isEnable;
            enabled = isEnable;
            // Turns off the camera, this component and the whole GameObject together, so
            // LateUpdate stops while it is off.
            gameObject.SetActive(isEnable);
        }

        public void AddLayerMaskToCamera(string layerName)
        {
            camera2D.cullingMask = Utility.AddLayerToMask(camera2D.cullingMask, layerName);
        }

        public void RemoveLayerMaskFromCamera(string layerName)
        {
            camera2D.cullingMask = Utility.RemoveLayerFromMask(camera2D.cullingMask, layerName);
        }

        public void EnableNavigation(bool isEnable)
        {
            _isNavigationTurnedOn = isEnable;
        }

        public bool IsCameraInNavigationMode()
        {
            return _isNavigationTurnedOn;
        }

        public void ChangeSpectatorCameraTargetPlayer()
        {
            var spectatorTarget = CameraManager.Instance.GetSpectatorTarget();
            // With no spectator target the camera stays as it is.
            if (spectatorTarget)
            {
                _isSpectatorMode = true;
                target = spectatorTarget.transform;
                _targetPos = spectatorTarget.transform.position;
                // Jumps straight to the target's x and z, keeping the camera's height, instead of
                // smoothing.
                _targetPos.y = myTransform.position.y;
                myTransform.position = _targetPos;
            }
        }

        private void GameRestart()
        {
            _isSpectatorMode = false;
            // Leaves spectator mode and follows the local player again, which must exist at that
            // moment.
            target = GameManager.Instance.LocalPlayer.transform;
        }

        public void OnPlayerRespawn()
        {
            GameRestart();
        }

        private void LerpCameraPosition(string horizontalInputAxisName, string verticalInputAxisString, float speed)
        {
            // Builds an offset against the camera's right and up vectors from the axis value, a
            // shared input factor and the speed, then smooths toward the current position plus
            // that offset.
            _targetPos = Constants.vector3Zero;
            var cnControInput = CnControls.CnInputManager.GetAxis(horizontalInputAxisName);
            _targetPos -= myTransform.right * (cnControInput * Constants.InputScaleFactor * speed);
            cnControInput = CnControls.CnInputManager.GetAxis(verticalInputAxisString);
            _targetPos -= myTransform.up * (cnControInput * Constants.InputScaleFactor * speed);

            _targetPos = myTransform.position + _targetPos;

            // Smoothing time is 2.5 × positionSmoothTime, e.g. 0.75 s at the default 0.3.
            myTransform.position = FastImplementations.SmoothDamp(myTransform.position, _targetPos, ref _velocity, positionSmoothTime * 2.5f);
        }

        private System.Collections.IEnumerator Start()
        {
            _targetPos = myTransform.position;
            _targetEulerAngles = myTransform.eulerAngles;
            if (CameraManager.Instance)
            {
                SetOrthographicSize(CameraManager.Instance.orthographicSizeOf2DCam);
            }

            // With two yields per loop, the check runs every other frame until a GameManager
            // exists, and only then is the restart handler subscribed.
            while (!GameManager.Instance)
            {
                yield return null; //wait for gamemanager to be spawned.
                yield return null;
            }

            GameManager.gameRestart += GameRestart;
        }

        private void LateUpdate()
        {
            if (_isNavigationTurnedOn)
            {
                // Navigation mode overrides following and spectating.
                LerpCameraPosition("CnCamNavHorizontal", "CnCamNavVertical", navigationSpeed);
            }
            else
            {
                if (!GameManager.Instance)
                {
                    return;
                }
                // Following applies while the player is alive or spectating; a dead local player
                // outside spectator mode gets the manual branch below.
                if (GameManager.Instance.LocalPlayer.IsAlive() || _isSpectatorMode)
                {
                    if (target != null)
                    {
                        if (CameraManager.Instance.cameraMode == CameraMode.TopView)
                        {
                            // _targetPos keeps the camera's own y, so only x and z follow the
                            // target; the smoothing runs whenever the target is not level with the
                            // camera.
                            if (Mathf.Abs(target.position.y - myTransform.position.y) > 0.01f)
                            {
                                _targetPos = target.position;
                                _targetRotation = target.rotation;
                                _targetPos.y = myTransform.position.y;
                                myTransform.position = Vector3.SmoothDamp(myTransform.position, _targetPos, ref _velocity, positionSmoothTime);
                            }
                            // FromToRotation turns the camera's up vector onto the target's
                            // forward, combined with the current rotation. Only the yaw of a
                            // partial Slerp is kept, so pitch and roll stay fixed while the view
                            // turns with the target's heading.
                            _targetRotation = Quaternion.FromToRotation(myTransform.up, target.forward);
                            _targetRotation = _targetRotation * myTransform.rotation;
                            _targetEulerAngles = myTransform.eulerAngles;
                            // The Slerp factor is deltaTime × rotationSpeed, about 0.017 per frame
                            // at 60 fps with the default of 1.
                            _targetEulerAngles.y = Quaternion.Slerp(myTransform.rotation, _targetRotation, Time.deltaTime * rotationSpeed).eulerAngles.y;
                            myTransform.eulerAngles = _targetEulerAngles;
                        }
                    }
                }
                else
                {
                    // The negative speed, -12 at the default navigationSpeed of 2, reverses the
                    // offset direction used in navigation mode and moves six times as fast.
                    LerpCameraPosition("CnHorizontal", "CnVertical", -navigationSpeed * 6);
                    _targetEulerAngles = myTransform.eulerAngles;
                    // Adds yaw from the CnHorizontal1 axis, then eases toward it at the same rate
                    // as following.
                    _targetEulerAngles.y += CnControls.CnInputManager.GetAxis("CnHorizontal1") * Constants.InputScaleFactor;
                    myTransform.rotation = Quaternion.Slerp(myTransform.rotation, Quaternion.Euler(_targetEulerAngles), Time.deltaTime * rotationSpeed);
                }
            }
        }

        private void OnDestroy()
        {
            GameManager.gameRestart -= GameRestart;
        }
    }
}
