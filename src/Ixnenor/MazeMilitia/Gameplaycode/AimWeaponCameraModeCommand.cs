/*
 * Switches the camera to first-person when aiming and remembers how to switch back. Execute
 * records an undo command with CameraManager before changing the mode. The handler for the static
 * gameRestart event, subscribed when Execute runs, runs that undo and then unsubscribes.
 */
using UnityEngine;


namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class AimWeaponCameraModeCommand : ICommand
    {
        private ICommand _noEffectCommand = new NoEffectCommand();

        public AimWeaponCameraModeCommand()
        {
        }

        public void Execute()
        {
            GameManager.gameRestart -= OnGameRestart;
            GameManager.gameRestart += OnGameRestart;
            // This must run before the switch so that the undo captures the mode in use
            // beforehand. If that mode is already FPS, the undo is the no-op command.
            SetUndoCommand();
            if (GameManager.Instance)
            {
                GameManager.Instance.SetCameraMode(CameraMode.FPS,false);
            }
            
        }

        private void SetUndoCommand()
        {
            if (CameraManager.Instance)
            {
                CameraManager.Instance.SetUndoCommand(CameraManager.Instance.cameraMode == CameraMode.FPS ? _noEffectCommand : CameraManager.Instance.cameraModeChangeCommands[CameraManager.Instance.cameraMode]);
            }
        }

        public void OnGameRestart()
        {
            GameManager.gameRestart -= OnGameRestart;
            if (CameraManager.Instance)
            {
                CameraManager.Instance.UndoCameraMode();
            }
            

        }

        public void OnPlayerRespawn()
        {
            OnGameRestart();
        }

        ~AimWeaponCameraModeCommand()
        {
            GameManager.gameRestart -= OnGameRestart;
        }
    }
}
