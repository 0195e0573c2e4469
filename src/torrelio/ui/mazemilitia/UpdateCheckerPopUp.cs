/*
 * Backs an update prompt: one button opens the configured store page, the other quits the
 * application.
 */
using UnityEngine;
using UnityEngine.UI;
using Ixnenor.MazeMilitia.Gameplaycode;
using com.ixnenor.mazemilitia;

namespace torrelio.ui.mazemilitia
{
    public class UpdateCheckerPopUp : MonoBehaviour 
    {
        public string playStoreURL, appStoreURL;

        public void OnUpdateButtonClicked()
        {
            UnityEngine.Application.OpenURL(playStoreURL);
        }

        public void OnExitButtonClicked()
        {
            // Quit has no effect in the Unity editor.
            UnityEngine.Application.Quit();
        }
    }
}
