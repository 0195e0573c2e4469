/*
 * Logs the end of the round time and asks GameManager to redirect into a game restart, but only
 * when a local player exists.
 */
using UnityEngine;
using Ixnenor.MazeMilitia.Gameplaycode;


namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class RoundTimeEndCommand : ICommand
    {
        public void Execute()
        {
            if (GameManager.Instance != null && GameManager.Instance.LocalPlayer != null)
            {
                DebugHelper.Log("Restart called when round time completed from server");
                GameManager.Instance.RpcRedirectToGameRestart();
            }
        }
    }
}
