/*
 * The connect button raises the static OnConnect event. While this panel is enabled, ConnectToFB
 * is subscribed to it and starts Facebook initialisation through MyFB, unless PlayerPrefs already
 * holds isFBLogin.
 */
using com.ixnenor.mazemilitia;
using UnityEngine;
using UnityEngine.UI;

namespace com.clans.UI
{
    public class StartPanel : MonoBehaviour
    {
        public Button Button_Connect;
        public delegate void StartPanelDelegate();
        public static event StartPanelDelegate OnConnect;
        private void OnEnable()
        {
            // Subscribing here and unsubscribing in OnDisable keeps the static event from
            // referencing a disabled or destroyed panel.
            OnConnect += ConnectToFB;
        }
        private void OnDisable()
        {
            OnConnect -= ConnectToFB;
        }

        public void OnConnectButtonClicked()
        {
            OnConnect.Invoke();
        }

        private void ConnectToFB()
        {
            if (!PlayerPrefs.HasKey("isFBLogin"))
            {
                MyFB.Instance.FbInit(true);
            }
        }
    }
}
