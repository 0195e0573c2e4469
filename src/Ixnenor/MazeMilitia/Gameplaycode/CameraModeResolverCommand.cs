/*
 * Keeps the camera mode compatible with the local player's current weapon. When a living player's
 * weapon does not support the active mode, it walks through CameraManager's mode order until it
 * finds a mode the weapon supports. It then switches to that mode, clears any stored undo and
 * stops aiming. Finally it shows the camera-change button only when the weapon allows a choice of
 * modes.
 */
using UnityEngine;
using Ixnenor.MazeMilitia.Gameplaycode;
using torrelio.ui.mazemilitia;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class CameraModeResolverCommand : ICommand
    {
        public void Execute()
        {
            if (GameManager.Instance != null && GameManager.Instance.LocalPlayer != null && CameraManager.Instance!=null && GameManager.Instance.LocalPlayer.IsAlive())
            {
                string currentWeaponName = GameManager.Instance.LocalPlayer.weaponManager.currentWeaponName;
                if (string.IsNullOrEmpty(currentWeaponName))
                {
                    return;
                }
                byte currentWeaponId = GameManager.Instance.LocalPlayer.weaponManager.weapons[currentWeaponName].weaponId;
                if (!string.IsNullOrEmpty(currentWeaponName) && !GameManager.Instance.LocalPlayer.weaponManager.SupportsCameraMode(currentWeaponId, CameraManager.Instance.cameraMode))
                {
                    CameraMode defaultBackupCameraMode = CameraManager.Instance.GetNextPossibleCameraMode(CameraManager.Instance.cameraMode);

                    // Each step asks CameraManager for the mode after the last one tried, and the
                    // loop stops at the first mode the weapon supports.
                    while (!GameManager.Instance.LocalPlayer.weaponManager.SupportsCameraMode(currentWeaponId, defaultBackupCameraMode))
                    {
                        defaultBackupCameraMode = CameraManager.Instance.GetNextPossibleCameraMode(defaultBackupCameraMode);
                    }

                    GameManager.Instance.SetCameraMode(defaultBackupCameraMode,false,currentWeaponId);
                    CameraManager.Instance.SetUndoCommand(null);
                    if (GameManager.Instance&&GameManager.Instance.LocalPlayer)
                    {
                        GameManager.Instance.LocalPlayer.inputTrigger.StopAimer();
                    }
                    
                }

                if (MainMenuManager.Instance!=null)
                {
                    int noOfCamModes = GameManager.Instance.LocalPlayer.weaponManager.NoOfSupportedCameraModes(currentWeaponId);
                    // A count of 1 leaves nothing to switch to, so the button is disabled; a count
                    // of -1 disables it too, and 2 or more enables it.
                    MainMenuManager.Instance.inGamePlayui.EnableCameraChangeButton(noOfCamModes != -1 && noOfCamModes != 1);
                }

                
                 
                
            }
        }
    }
}
