/*
 * Runs each LateUpdate in which player.autoFireRequired is set. For a local, living player with a
 * laser line, it casts a ray from the aim point and reports when a player's detector collider
 * enters or leaves the line of fire. A hit on the PlayerDetector layer calls player.PlayerPakdayo
 * for the new target and PlayerBhagiGayo for the previous one; any miss releases the previous
 * target. The current target goes to the player's rotation only when auto aim is on in
 * GameManager.
 */
namespace Ixnenor.MazeMilitia.Gameplaycode
{
    using UnityEngine;
    public class PlayerDetector : MonoBehaviour
    {

        public LayerMask mask;
        public PlayerManager player;
        public Ray ray;
        public bool isAutoAimEnabled = false;

        private int _detectorLayer;
        private LaserBeam _laser;
        private RaycastHit _hit;
        private RaycastHit _tempHit = new RaycastHit();
        private Transform _targetPlayer;
        private IPlayerObjectProvider _playerObjectProvider = new PlayerObjectProviderFromGameManager();

        private void Awake()
        {
            _laser = player.weaponManager.laserBeam;
            _detectorLayer = LayerMask.NameToLayer("PlayerDetector");
        }

        private System.Collections.IEnumerator Start()
        {
            // Waits for GameManager to exist, checking every second frame, then reads AutoAimOn
            // once.
            while (GameManager.Instance == null) {
                yield return null;
                yield return null;
            }
            isAutoAimEnabled = GameManager.Instance.AutoAimOn;
        }

        private Ray GetCorrectRay()
        {
            if (CameraManager.Instance)
            {
                // In FPS mode the ray follows the laser line; otherwise it runs from the raycast
                // camera through the crosshair's screen centre. Without a CameraManager, the FPS
                // controller camera is used.
                if (CameraManager.Instance.cameraMode == CameraMode.FPS)
                    ray = new Ray(_laser.Line.position, _laser.Line.forward);
                else
                    ray = _laser.raycastCamera.ScreenPointToRay(Utility.RectTransformToScreenSpace(_laser.crossHairRectTransform).center);
            }
            else
                ray = new Ray(player.fpsController.mycamera.position, player.fpsController.mycamera.forward);

            return ray;
        }

        private void ActionOnPlayerDetection(RaycastHit _hit)
        {
            if (_targetPlayer != null)
            {
                // Hitting the same collider again triggers no calls. The previous target is looked
                // up by its root's name, and the new one by the hit transform's name.
                if (_targetPlayer.GetHashCode() != _hit.collider.transform.GetHashCode())
                {
                    player.PlayerBhagiGayo(_playerObjectProvider.GetPlayer(_targetPlayer.root.name));
                    player.PlayerPakdayo(_playerObjectProvider.GetPlayer(_hit.transform.name));
                }
            }
            else player.PlayerPakdayo(_playerObjectProvider.GetPlayer(_hit.transform.name));
        }

        private void ActionOnPlayerNotDetected()
        {
            if (_targetPlayer != null)
            {
                player.PlayerBhagiGayo(_playerObjectProvider.GetPlayer(_targetPlayer.root.name));
                _targetPlayer = null;
            }
        }

        private void LateUpdate()
        {
            if (player.autoFireRequired)
            {
                if (player.IsLocalPlayer() && player.IsAlive() && _laser.Line != null)
                {
                    // The ray reaches 20 units beyond the laser range and includes trigger
                    // colliders.
                    if (Physics.Raycast(GetCorrectRay(), out _hit, _laser.range + 20f, mask.value, QueryTriggerInteraction.Collide))
                    {
                        if (_hit.collider != null)
                        {
                            if (_hit.collider.gameObject.layer == _detectorLayer)
                            {
                                ActionOnPlayerDetection(_hit);
                                _targetPlayer = _hit.collider.transform;
                            }
                            else ActionOnPlayerNotDetected();
                        }
                        else ActionOnPlayerNotDetected();

                        // Resets the stored hit to a default value after each successful cast.
                        _hit = _tempHit;
                    }
                    else ActionOnPlayerNotDetected();
                }
                else ActionOnPlayerNotDetected();
                player.playerRotation.SetTargetPlayer(isAutoAimEnabled ? _targetPlayer : null);
            }
         }
    }
}
