/*
 * Puts the camera in third-person for the death effect and records how to return. Execute stores
 * an undo with CameraManager before switching, using the no-op command when third-person is
 * already active. The handler for the gameRestart event, subscribed when Execute runs, runs that undo and then unsubscribes.
 */
using UnityEngine;


namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class DeadEffectCameraModeCommand : ICommand
    {
        private ICommand _noEffectCommand = new NoEffectCommand();
        public DeadEffectCameraModeCommand()
        {
        }

        public void Execute()
        {
            GameManager.gameRestart -= OnGameRestart;
            GameManager.gameRestart += OnGameRestart;
            SetUndoCommand();
            GameManager.Instance.SetCameraMode(CameraMode.ThirdPerson,false);
        }

        private void SetUndoCommand()
        {
            if (CameraManager.Instance)
            {
                CameraManager.Instance.SetUndoCommand(CameraManager.Instance.cameraMode == CameraMode.ThirdPerson ? _noEffectCommand : CameraManager.Instance.cameraModeChangeCommands[CameraManager.Instance.cameraMode]);
            }
        }

        public void OnGameRestart()
        {
            GameManager.gameRestart -= OnGameRestart;
            CameraManager.Instance.UndoCameraMode();
        }

        /// <summary>
        /// Respawning restores the previous mode in the same way a restart does.
        /// </summary>
        public void OnPlayerRespawn()
        {
            OnGameRestart();
        }

        ~DeadEffectCameraModeCommand()
        {
            GameManager.gameRestart -= OnGameRestart;
        }
    }
}
