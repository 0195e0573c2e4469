/*
 * Reload strategy for launchers. When the root object's Shooter is ready, it starts the reload and
 * stores FillWeaponMagazine as the Shooter's animation-event callback.
 */
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class BasicLauncherReloadBehaviour : IReloadBehaviour
    {
        private Shooter shooter;

        public BasicLauncherReloadBehaviour(LauncherWeaponBase weapon)
        {
            shooter = GetShooter(weapon);
        }

        public void Reload(LauncherWeaponBase weapon)
        {
            // The Shooter is looked up again if the constructor found none.
            if (shooter == null)
                shooter = GetShooter(weapon);

            if (shooter.IsReadyToShoot())
            {
                shooter.ReloadGun();
                shooter.animationEventCallback = weapon.FillWeaponMagazine;
            }
        }

        private Shooter GetShooter(WeaponBase weapon)
        {
            return weapon.myTransform.root.GetComponent<Shooter>();
        }
    }
}
