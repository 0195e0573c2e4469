/*
 * Shows the ammo left in the clip by rotating transformsToRotate, and hides itself after
 * disableTimeOut seconds without being re-enabled. OnWeaponChanged sets the per-shot step from the
 * clip size, FireEvent turns by one step and ReloadEvent resets the rotation. EnableGunClip shows
 * the indicator only for weapon types allowed by the PlayerUiManager passed to Initialize.
 */
namespace Ixnenor.MazeMilitia.Gameplaycode
{
    using UnityEngine;
    using UnityEngine.UI;

    public class GunClipIndicator : MonoBehaviour
    {
        public Transform[] transformsToRotate;
        public float maxAngle = 40f;
        public float angleForEachFire = 1f;
        public float disableTimeOut = 2f;

        private float _tempTime;
        private PlayerUiManager _playerUiManager;

        private void OnEnable()
        {
            _tempTime = Time.time;
        }

        private void Update()
        {
            if (Time.time - _tempTime > disableTimeOut)
                if (gameObject.activeInHierarchy)
                    gameObject.SetActive(false);
        }

        public void EnableGunClip(WeaponType weaponType, bool enableClip)
        {
            // Restarts the hide timer; Initialize must have run first, because the allowed weapon
            // types are read next.
            OnEnable();
            if (enableClip && !_playerUiManager.allowedWeaponTypes.Contains(weaponType))
                enableClip = false;
            if (gameObject.activeInHierarchy != enableClip) gameObject.SetActive(enableClip);
        }

        public void FireEvent()
        {
            if (gameObject.activeInHierarchy)
                RotateTransforms(angleForEachFire);
        }

        public void OnWeaponChanged(int clipsize, int currentAmmo)
        {
            // A maxAngle of 40 and a clip of 20 give 2 degrees per shot; with 15 rounds left the
            // start angle is 2 * 5 = 10 degrees.
            angleForEachFire = maxAngle / clipsize;
            ResetTransforms();
            RotateTransforms(angleForEachFire * (clipsize - currentAmmo));
        }

        public void ReloadEvent()
        {
            ResetTransforms();
        }

        public void Initialize(PlayerUiManager playerUiManager)
        {
            _playerUiManager = playerUiManager;
        }

        private void RotateTransforms(float angle)
        {
            for (var index = 0; index < transformsToRotate.Length; index++)
            {
                transformsToRotate[index].rotation *= Quaternion.Euler(0, 0, angle);
                // With a 2 degree step, the indicator hides once the first transform passes 39
                // degrees, which happens on the shot that empties the clip.
                if (index == transformsToRotate.Length - 1)
                    if (transformsToRotate[0].eulerAngles.z > maxAngle - angleForEachFire * 0.5f)
                        gameObject.SetActive(false);
            }
        }

        private void ResetTransforms()
        {
            for (var index = 0; index < transformsToRotate.Length; index++) transformsToRotate[index].rotation = Quaternion.identity;
        }
    }
}
