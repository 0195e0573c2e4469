/*
 * Selects first-person for a living local player; a dead player is moved on to the next camera
 * mode instead.
 */
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class FPSCameraModeCommand : ICommand
    {
        public void Execute()
        {

            if (GameManager.Instance.LocalPlayer.IsAlive())
            {
                GameManager.Instance.SetCameraMode(CameraMode.FPS, true);
            }
            else
            {
                CameraManager.Instance.GotoNextCameraMode();
            }
        }
    }
}
