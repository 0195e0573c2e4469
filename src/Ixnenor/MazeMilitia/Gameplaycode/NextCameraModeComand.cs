/*
 * Advances to the next camera mode on request. It then drops any stored undo command and stops the
 * local player's aimer when a local player exists.
 */
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class NextCameraModeComand : ICommand
    {
        public void Execute()
        {
            if (CameraManager.Instance != null)
            {
                CameraManager.Instance.GotoNextCameraMode();
                CameraManager.Instance.SetUndoCommand(null);
                if (GameManager.Instance && GameManager.Instance.LocalPlayer)
                {
                    GameManager.Instance.LocalPlayer.inputTrigger.StopAimer();
                }
            }
        }
    }
}
