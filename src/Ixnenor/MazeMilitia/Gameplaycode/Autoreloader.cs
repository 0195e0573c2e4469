/*
 * Component that keeps a reference to a launcher weapon and wraps that weapon's Reload call in a
 * private method.
 */
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class Autoreloader : MonoBehaviour
    {
        public BasicLauncherWeapon gun;
        
        private void ReloadGun()
        {
            gun.Reload();
        }

        private void OnEnable()
        {
        }

        private void OnDisable()
        {
        }
    }
}
