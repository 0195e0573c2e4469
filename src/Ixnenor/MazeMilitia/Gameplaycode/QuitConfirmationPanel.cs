using com.ixnenor.mazemilitia;
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class QuitConfirmationPanel : MonoBehaviour
    {
        public Transform myTransform;

        #region UnityCallBacks

        private void Awake()
        {
            myTransform = transform;
        }

        #region UI

        /// <summary>
        /// This method is used to enable or disable the UI of this panel.
        /// </summary>
        /// <param name="isEnable"></param>
        public void EnableUi(bool isEnable)

        {
            gameObject.SetActive(isEnable);
        }

        /// <summary>
        /// When Yes Button is Clicked, quit the application.
        /// </summary>
        public void OnYesButtonClicked()
        {
            UnityEngine.Application.Quit();
        }

        /// <summary>
        /// When No Button is Clicked, disable this panel.
        /// </summary>
        public void OnNoButtonClicked()
        {
            torrelio.ui.mazemilitia.ScreenFader.Instance.StartFadeInOut(0.5f,0.5f,null,()=>EnableUi(false));
        }
        #endregion
        #endregion
    }
}
