/*
 * Selects third-person view when a local player exists. If that player is dead, it also points the
 * dead camera at a spectator target.
 */
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class TPSCameraModeCommand : ICommand
    {
        public void Execute()
        {

            if (GameManager.Instance.LocalPlayer != null)
            {
                GameManager.Instance.SetCameraMode(CameraMode.ThirdPerson, true);
                if (!GameManager.Instance.LocalPlayer.IsAlive())
                {
                    GameManager.Instance.LocalPlayer.ChangeSpectatorTargetForDeadCamera();
                }
            }
        }
    }
}
