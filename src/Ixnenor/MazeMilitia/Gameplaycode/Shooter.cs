/*
 * Gates a player's firing and reloading with two flags and drives the matching animations.
 * StartShoot and StartAttack clear readiness and start an animation. Animation events then call
 * FireBullet or FillGunMagazine, which run the animationEventCallback the caller set after
 * starting. For the local, living player the laser line is switched along with these states.
 */
#region Header
namespace Ixnenor.MazeMilitia.Gameplaycode {
    using UnityEngine;
    using System; 
#endregion
    public class Shooter : MonoBehaviour {
        [SerializeField]
        private PlayerManager _playerManager;
        public Action animationEventCallback;
        private bool _isReloading = false;
        private bool _isReadyToShoot = true;
        private BulletTargetDeciderData _bulletTargetDeciderData = new BulletTargetDeciderData();

        public void Reset() {
            _isReadyToShoot = true;
            _isReloading = false;
        }

       
        public void EnableFire(bool isEnable) {
            // Once the player has won the round, fire stays in whatever state it had.
            if (_playerManager.HasWonRound()) {
                return;
            }
            
            ReloadCompleted(isEnable);
            MakeReadyToShoot(isEnable);
        }

        public void ReloadGun() {
            ReloadCompleted(false);
            animationEventCallback = null;
            _playerManager.animationController.StartReloadingAnimation();
        }

        public bool IsLocalPlayer() {
            return _playerManager.IsLocalPlayer();
        }

        public void ReloadCompleted(bool isEnabled) {
            // Reloading is the inverse of the flag. ReloadGun passes false, so IsReadyToShoot
            // stays false until ReloadCompleted(true).
            _isReloading = !isEnabled; 
            if (IsLocalPlayer() == true && _playerManager.IsAlive()) {
                _playerManager.weaponManager.EnableLaserBeamLine(isEnabled);                 
            }
        }

        public void MakePlayerReadyToShootAgain() {
            MakeReadyToShoot(true);
        }

        private void MakeReadyToShoot(bool isReady) {
            _isReadyToShoot = isReady;

            // While reloading, the laser is left as ReloadCompleted set it, even when readiness
            // changes.
            if (_playerManager.IsLocalPlayer() == true && _isReloading == false && _playerManager.IsAlive()) {
                _playerManager.weaponManager.EnableLaserBeamLine(isReady);
            }
        }

        public bool IsReadyToShoot() {
            return _isReadyToShoot && _isReloading == false;
        }

        public void StartShoot() {
            ExecuteShoot();
        }

        public void FillGunMagazine() {
            // Here the callback runs only for the local player, while FireBullet runs it for any
            // player.
            if (animationEventCallback != null && IsLocalPlayer()) {
                animationEventCallback();
            }
        }

        public void FireBullet() {
            if (animationEventCallback != null) {
                animationEventCallback();
            }
        }

        public void StartAttack(string attackType) {
            ExecuteShoot(attackType);
        }

        private void ExecuteShoot(string trigger = "") {

            MakeReadyToShoot(false);             
            // Clearing first stops a callback left over from an earlier animation from firing, so
            // callers must set animationEventCallback after StartShoot or StartAttack.
            animationEventCallback = null;

            // An empty trigger plays the default shoot animation; a named trigger fires that
            // animator trigger instead.
            if (trigger == string.Empty) {
                _playerManager.animationController.StartShootAnimation();
            }
            else {
                _playerManager.animationController.TriggerAnimation(trigger);
            }
        }

        private void StoreLineDrawerPosition() {
            _bulletTargetDeciderData.laserPosition = _playerManager.weaponManager.laserBeam.Line.position;
            _bulletTargetDeciderData.laserForward = _playerManager.weaponManager.laserBeam.Line.forward;
        }

        /// <summary>
        /// Returns the same instance each time, so callers see later updates made by
        /// StoreLineDrawerPosition.
        /// </summary>
        public BulletTargetDeciderData GetBulletDirection() {
            return _bulletTargetDeciderData;
        }
    }
}
