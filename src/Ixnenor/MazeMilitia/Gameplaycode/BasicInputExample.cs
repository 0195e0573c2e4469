/*
 * Polls the keyboard every frame and, for the local player only, maps F to firing the current
 * weapon, R to the reload animation and D, when enableDDead is on, to killing the player. F2 asks
 * the GameManager singleton to restart the game.
 */
using UnityEngine;
namespace Ixnenor.MazeMilitia.Gameplaycode
{
    /// <summary>
    /// A basic input example so that people can quickly understand how to use the asset
    /// </summary>
    public class BasicInputExample : MonoBehaviour
    {
        private LauncherWeaponBase _launcherWeapon;
        public PlayerManager playerManager;
        public bool enableDDead;

        private void Start()
        {
            _launcherWeapon = GetComponent<LauncherWeaponBase>();
        }

        private void Update()
        {
            //fire
            if (Input.GetKeyDown(KeyCode.F) && playerManager.IsLocalPlayer())
            {
                playerManager.weaponManager.TriggerWeaponFire();
            }
            if (Input.GetKeyDown(KeyCode.R) && playerManager.IsLocalPlayer())
            {
                DebugHelper.Log("Reloading", GetType().Name);

                playerManager.animationController.StartReloadingAnimation();
            }
            // The player is marked dead before the death animation starts.
            if (Input.GetKeyDown(KeyCode.D) && enableDDead && playerManager.IsLocalPlayer())
            {
                DebugHelper.Log("Reloading", GetType().Name);
                playerManager.MakePlayerDead();
                playerManager.animationController.StartDeadAnimation();
            }

            // F2 has no local-player check, so every instance that sees the key press calls the
            // restart RPC.
            if(Input.GetKeyDown(KeyCode.F2))
            {
                GameManager.Instance.RpcRestartGame();
            }
        }
    }
}
