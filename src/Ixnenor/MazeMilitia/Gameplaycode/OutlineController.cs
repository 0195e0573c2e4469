/*
 * Shows an object's outline only after it has been hit, sized for the current camera mode. The
 * width is zero on enable and while off-screen. It is set from DataManager's orthographic top-down
 * or perspective size on a collision, on returning to view after a hit, and on a camera mode
 * change while hit.
 */
using UnityEngine;
using torrelio.ui.mazemilitia;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class OutlineController : MonoBehaviour
    {
        public Material outlineMaterial;

        private bool isCollided = false;

        void OnCameraModeChanged()
        {
            if (!isCollided)
                return;
            SetOutlineWidth(CameraManager.Instance.cameraMode == CameraMode.TopView ? torrelio.ui.mazemilitia.DataManager.Instance.remoterOutlineOrhoSize : torrelio.ui.mazemilitia.DataManager.Instance.remoterOutlinePerspecSize);

        }

        void SetOutlineWidth(float width)
        {
            outlineMaterial.SetFloat("_Outline", width);
        }

        void OnEnable()
        {
            isCollided = false;
            SetOutlineWidth(0.0f);
        }


        void Awake()
        {
            // Falls back to the renderer's second material slot.
            if (outlineMaterial == null)
                outlineMaterial = GetComponent<Renderer>().materials[1];
        }

        void Start()
        {
            // cameraModeChanged is static, so OnDestroy removes this handler to keep the event
            // from holding a destroyed object.
            GameManager.cameraModeChanged += OnCameraModeChanged;
        }

        void OnDestroy()
        {
            GameManager.cameraModeChanged -= OnCameraModeChanged;
        }

        void OnBecameInvisible()
        {
            SetOutlineWidth(0.0f);
        }

        void OnBecameVisible()
        {
            if (isCollided)
                OnCameraModeChanged();
        }

        void OnCollisionEnter(Collision collision)
        {
            isCollided = true;

            OnCameraModeChanged();
        }
    }
}
