/*
 * Moves a dead local player's spectator view to the next target. After CameraManager picks the
 * target, the active view is refreshed: the 2D camera in top view, otherwise the player's dead
 * camera.
 */
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class NextDeadCameraTargetCommand : ICommand
    {
        public void Execute()
        {

            if (GameManager.Instance.LocalPlayer.IsLocalPlayer() && !GameManager.Instance.LocalPlayer.IsAlive())
            {
                CameraManager.Instance.GotoNextSpectatorTarget();
                if (CameraManager.Instance.cameraMode == CameraMode.TopView)
                {
                    if (CameraManager.Instance.playerCamera2D != null)
                    {
                        CameraManager.Instance.playerCamera2D.ChangeSpectatorCameraTargetPlayer();
                    }
                }
                else
                {
                    GameManager.Instance.LocalPlayer.ChangeSpectatorTargetForDeadCamera();
                }
            }
        }
    }
}
