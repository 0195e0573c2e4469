/*
 * Selects the top-down view. When the local player is dead, it also retargets the 2D camera to a
 * spectator player, provided that camera exists.
 */
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class TopViewCameraModeCommand : ICommand
    {
        public void Execute()
        {
            GameManager.Instance.SetCameraMode(CameraMode.TopView, true);
            if (!GameManager.Instance.LocalPlayer.IsAlive())
            {
                if (CameraManager.Instance.playerCamera2D != null)
                {
                    CameraManager.Instance.playerCamera2D.ChangeSpectatorCameraTargetPlayer();
                }
            }
        }
    }
}
