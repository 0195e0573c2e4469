/*
 * An ICommand whose Execute only tests whether a CameraManager instance exists.
 */
using Ixnenor.MazeMilitia.Gameplaycode;

namespace torrelio.ui.mazemilitia
{
    public class TopViewCameraNavigationUIToggleCommand : ICommand
    {
        public void Execute()
        {
            if (CameraManager.Instance)
            {
            }
        }
    }
}
