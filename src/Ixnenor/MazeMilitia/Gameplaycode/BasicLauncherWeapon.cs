/*
 * The launcher that players' guns and the offline enemies use. On a root with a Shooter it builds
 * the basic fire and reload strategies, so Fire starts the shoot animation and the Shooter's
 * animation event (FireBullet / FillGunMagazine) calls FireAmmo or FillWeaponMagazine. Without a
 * Shooter (EnemyAI) it fires straight along its forward axis and reloads after ReloadTime.
 * Shots are spaced by FireRate.
 */
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class BasicLauncherWeapon : LauncherWeaponBase
    {
        private bool _hasShooter;

        public override void Start()
        {
            base.Start();
            _hasShooter = myTransform.root.GetComponent<Shooter>() != null;
            if (_hasShooter)
            {
                fireBehaviour = new BasicLauncherFireBehaviour(this);
                reloadBehaviour = new BasicLauncherReloadBehaviour(this);
            }
        }

        public override void Fire()
        {
            if (Reloading || Time.time < nextFireTime)
            {
                return;
            }
            nextFireTime = Time.time + FireRate;

            if (fireBehaviour != null)
            {
                fireBehaviour.Fire(this);
                return;
            }

            if (!HasEnoughAmmo())
            {
                Reload();
                return;
            }
            SetAmmoTarget(myTransform.position + myTransform.forward * MaxAimRange);
            SetBulletDirectionAndPosition();
            Shoot();
        }

        public override void Reload()
        {
            if (Reloading || Ammo >= AmmoMax)
            {
                return;
            }

            if (reloadBehaviour != null)
            {
                reloadBehaviour.Reload(this);
                return;
            }

            Reloading = true;
            PlayReloadSound();
            this.InvokeActionCancelEnabled(FillWeaponMagazine, ReloadTime);
        }

        /// <summary>
        /// Shooter animation event of a shot: aims from the laser, spawns the projectiles and makes
        /// the shooter ready again.
        /// </summary>
        public override void FireAmmo()
        {
            fireBehaviour.SetBulletDirection(this);
            Shoot();
            fireBehaviour.EnableFire(this, true);
        }

        /// <summary>
        /// End of a reload: a full magazine, and the shooter may fire again.
        /// </summary>
        public override void FillWeaponMagazine()
        {
            Ammo = AmmoMax;
            Reloading = false;
            if (fireBehaviour != null)
            {
                fireBehaviour.EnableFire(this, true);
            }
        }

        private void PlayReloadSound()
        {
            if (!string.IsNullOrEmpty(reloadSoundName) && AudioManager.Instance != null)
            {
                AudioManager.Instance.PlaySFX(reloadSoundName, myTransform);
            }
        }
    }
}
