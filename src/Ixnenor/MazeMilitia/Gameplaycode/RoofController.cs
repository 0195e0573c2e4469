/*
 * Hides this roof object when the camera switches to top view and shows it in any other mode, by
 * listening to GameManager camera mode changes.
 */
namespace Ixnenor.MazeMilitia.Gameplaycode
{
    using System.Collections;
    using UnityEngine;

    public class RoofController : MonoBehaviour
    {

        IEnumerator Start()
        {
            // The handler is added two seconds after Start, so mode changes before then are not
            // seen. Because the event is static, the handler still runs while the roof is
            // inactive, which lets it switch back on.
            yield return new WaitForSeconds(2.0f);
            GameManager.cameraModeChanged += OnCameraModeChanged;
        }

        private void OnDestroy()
        {
            GameManager.cameraModeChanged -= OnCameraModeChanged;
        }

        private void OnCameraModeChanged()
        {
            if (CameraManager.Instance != null)
            { 
             gameObject.SetActive(!(CameraManager.Instance.cameraMode == CameraMode.TopView));
            }
        }
    }
}
