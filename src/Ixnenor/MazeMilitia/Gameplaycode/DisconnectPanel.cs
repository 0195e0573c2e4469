/*
 * Shows and hides a disconnect prompt. Disconnect calls MainMenuManager.BackButtonPressed(false,
 * true) and then hides the prompt, and Continue only hides it.
 */
using UnityEngine;
using UnityEngine.UI;
using torrelio.ui.mazemilitia;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class DisconnectPanel : MonoBehaviour
    {
        public Transform myTransform;

        public void EnableUI()
        {
            gameObject.SetActive(true);
        }

        public void DisableUI()
        {
            gameObject.SetActive(false);
        }

        public void OnDisconnectButtonClicked()
        {
            MainMenuManager.Instance.BackButtonPressed(false, true);
            DisableUI();
        }

        public void OnContinueButtonClicked()
        {
            DisableUI();
        }

        void Awake()
        {
            myTransform = transform;
        }
    }
}
