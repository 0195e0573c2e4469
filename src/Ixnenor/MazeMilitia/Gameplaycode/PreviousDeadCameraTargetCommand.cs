/*
 * Moves a dead local player's spectator view back to the previous target, then refreshes the
 * active view. That is the 2D camera in top view, or the player's dead camera in any other mode.
 */
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class PreviousDeadCameraTargetCommand : ICommand
    {
        public void Execute()
        {

            if (GameManager.Instance.LocalPlayer.IsLocalPlayer() && !GameManager.Instance.LocalPlayer.IsAlive())
            {
                CameraManager.Instance.GotoPreviousSpectatorTarget();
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
