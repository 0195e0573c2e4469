/*
 * Rotates the local player about the vertical axis from horizontal look input and, once a target
 * player is set, keeps drawing that rotation toward the target. Each LateUpdate adds the input yaw
 * to a target rotation, then lerps it toward a look rotation built by GetDirectionOfRotation. It
 * then lerps the applied rotation toward that target and writes it to the transform. In
 * first-person style modes the direction aims from the weapon or camera toward the target. In
 * third person it corrects the body's forward by the camera's angle to the target.
 */
using Ixnenor.MazeMilitia.Gameplaycode; 
using UnityEngine;
using CnControls;
using torrelio.ui.mazemilitia;

public class PlayerRotation : MonobehaviorBase
{
    public float speed = 10;
    public float speedOfAttraction = 10;
    public float rotationMultiplier = 1;
    float _yRot;
    float _deltaTime;
    Quaternion _targetLocalRotation;
    public PlayerManager playerManager;
    Quaternion _currentLocalRotation;
    Vector3 _targetPosition;
    Vector3 _localPlayerPosition;
    Transform _targetPlayer;

    void OnEnable()
    {
        // OnEnable runs before Start, so the current rotation comes from the transform here and
        // the target is taken in Start.
        _currentLocalRotation = myTransform.localRotation;
    }

    private void Start()
    {
        _targetLocalRotation = myTransform.localRotation;
    }

    void LateUpdate()
    {
        if(playerManager.IsLocalPlayer () &&playerManager.IsAlive ()){
            _deltaTime = Time.deltaTime;
            _yRot = CnInputManager.GetAxis("CnHorizontal1") * torrelio.ui.mazemilitia.DataManager.Instance.Gamedata.gameSettings.mouseSensitivity * Constants.InputScaleFactor * _deltaTime* rotationMultiplier;
            _targetLocalRotation *= Quaternion.Euler (0, _yRot, 0);

            if(_targetPlayer!=null){
                // At speedOfAttraction 10 and 0.016 s, the target closes 16% of its gap to the
                // look direction each frame, so input still turns the player but is pulled back.
                _targetLocalRotation = Quaternion.Lerp (_targetLocalRotation,  Quaternion.LookRotation(GetDirectionOfRotation ()) ,speedOfAttraction*_deltaTime );
            }

            _currentLocalRotation = Quaternion.Lerp (_currentLocalRotation, _targetLocalRotation, speed * _deltaTime);
            myTransform.localRotation = _currentLocalRotation;
        }
    }

    Vector3 GetDirectionOfRotation(){
        Vector3 direction = Constants.vector2Zero;
        if(CameraManager.Instance!=null){
            if(CameraManager.Instance.cameraMode != CameraMode.ThirdPerson){
                if(CameraManager.Instance.cameraMode ==CameraMode.FPS ){
                    _localPlayerPosition = playerManager.weaponManager.laserBeam.raycastCamera.transform.position ;
                }else{
                    _localPlayerPosition = playerManager.weaponManager.currentWeapon.transform.position ;
                }

                _targetPosition = _targetPlayer.position;
                _targetPosition.y = _localPlayerPosition .y;
                direction = _targetPosition - _localPlayerPosition;
            }else{
                // The camera sits apart from the body, so the body's forward is turned by the
                // angle between the camera's forward and the camera-to-target line, which puts the
                // camera's view on the target.
                direction = transform.forward;
                _localPlayerPosition =  myTransform.position;


                Debug.DrawRay(  _localPlayerPosition, direction,Color.magenta);

                Vector3 dir = _targetPlayer.position;
                dir.y  = _localPlayerPosition.y;

                Vector3 cameraPosition = playerManager.weaponManager.laserBeam.raycastCamera.transform.position;
                // Flattening both points keeps the measured angle in the horizontal plane.
                cameraPosition.y = _localPlayerPosition.y;
                dir.x  -= cameraPosition.x;
                dir.y  -= cameraPosition.y;
                dir.z  -= cameraPosition.z;
                var angle = Utility.AngleAroundAxis(playerManager.weaponManager.laserBeam.raycastCamera.transform.forward, dir,Constants.vector3Up );
                // Tiny angles are skipped, which leaves the forward untouched.
                if(FastImplementations .Abs (angle) >.001f){
                    direction = Quaternion.Euler (0, angle, 0)*direction;
                }
                 
                Debug.DrawRay(playerManager.weaponManager.laserBeam.raycastCamera.transform.position, dir ,Color.green);
            }
        }else{
            // Without a camera manager, the aim runs from the current weapon toward the target at
            // the weapon's height.
            _localPlayerPosition = playerManager.weaponManager.currentWeapon.transform.position ; 
            _targetPosition = _targetPlayer.position;
            _targetPosition.y = _localPlayerPosition .y;
            direction = _targetPosition - _localPlayerPosition;
        }
        return direction;
    }

    public void SetTargetPlayer(Transform targetPlayer){
        _targetPlayer = targetPlayer;
    }
}
