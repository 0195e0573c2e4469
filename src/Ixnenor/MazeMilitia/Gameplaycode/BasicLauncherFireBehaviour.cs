/*
 * Fire strategy for launcher weapons that routes shots through the Shooter component on the
 * weapon's root object. Fire only starts an animation and leaves the real work to a callback. With
 * an empty magazine it starts a reload whose callback is FillWeaponMagazine; otherwise it starts a
 * shot whose callback is FireAmmo. SetBulletDirection raycasts from the shooter's laser to find
 * the target point and fixes the spawn pose on the weapon. For the local player, it also passes
 * that pose on through BasicLauncherShooter.
 */
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class BasicLauncherFireBehaviour : IFireBehaviour
    {
        Shooter shooter;
        private RaycastHit _tempHit = new RaycastHit();
        private RaycastHit _crosshairHit;
        private Vector3 _bulletTarget;
        private Vector3 origin;
        private Vector3 direction;

        public BasicLauncherFireBehaviour(LauncherWeaponBase weapon)
        {
            shooter = GetShooter(weapon);
            SetInfinityAmmo(weapon);
        }

        public void Fire(LauncherWeaponBase weapon)
        {
            CheckShooter(weapon);

            // Only the local player's copy acts on Fire; remote copies do nothing here.
            if (shooter.IsReadyToShoot() && shooter.IsLocalPlayer())
            {
                if (!weapon.HasEnoughAmmo())
                {
                    shooter.ReloadGun();
                    shooter.animationEventCallback = weapon.FillWeaponMagazine;
                }
                else
                {
                    shooter.StartShoot();
                    shooter.animationEventCallback = weapon.FireAmmo;
                }
            }
        }

        public void EnableFire(LauncherWeaponBase weapon, bool isEnabled)
        {
            CheckShooter(weapon);
            shooter.EnableFire(isEnabled);
        }

        public Shooter GetShooter(WeaponBase weapon)
        {
            return weapon.myTransform.root.GetComponent<Shooter>();
        }

        public void SetBulletDirection(LauncherWeaponBase weapon)
        {
            origin = shooter.GetBulletDirection().laserPosition;
            direction = shooter.GetBulletDirection().laserForward;

            if (Physics.Raycast(
                        origin,
                        direction,
                        out _crosshairHit,
                        weapon.MaxAimRange,
                        weapon.maskForOpponentDetectingRaycast,
                        QueryTriggerInteraction.Ignore))
            {
                if (_crosshairHit.collider != null)
                {
                    _bulletTarget = _crosshairHit.point;
                }
            }
            else
            {
                // With no hit, aim at a point 5 units from the laser origin along the current
                // barrel's forward axis. This needs at least one MissileOuter entry.
                _bulletTarget = origin + FastImplementations.GetNormalize(weapon.MissileOuter[weapon.currentOuter].forward) * 5;
            }

            weapon.SetAmmoTarget(_bulletTarget);
            weapon.SetBulletDirectionAndPosition();

            if (shooter.IsLocalPlayer())
            {
                BasicLauncherShooter tempShooter = weapon.myTransform.root.GetComponent<BasicLauncherShooter>();

                if (tempShooter != null)
                {
                    tempShooter.SendBulletDirectionAndPosition(weapon.missileposition, weapon.missileRotation);
                }
            }

            // Resets the cached hit to an empty RaycastHit so that a later call does not reuse
            // this one.
            _crosshairHit = _tempHit;

        }

        private void SetInfinityAmmo(LauncherWeaponBase weapon)
        {
            CheckShooter(weapon);

            // Copies that are not the local player never run out of ammo, because InfinityAmmo is
            // turned on for them here.
            if (!shooter.IsLocalPlayer())
            {
                DebugHelper.Log("Setting Infinity Ammo", GetType().Name);
                weapon.InfinityAmmo = true;
            }
        }

        private void CheckShooter(LauncherWeaponBase weapon)
        {
            if (shooter == null)
                shooter = GetShooter(weapon);
        }           
    }
}
