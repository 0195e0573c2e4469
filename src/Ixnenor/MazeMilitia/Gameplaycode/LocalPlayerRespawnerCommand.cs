/*
 * Respawns the local player when both the GameManager and a local player exist, and otherwise does
 * nothing.
 */
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class LocalPlayerRespawnerCommand : ICommand
    {
        public void Execute()
        {
            if (GameManager.Instance && GameManager.Instance.LocalPlayer != null)
            {
                GameManager.Instance.LocalPlayer.RespawnPlayer();
            }
        }
    }
}
