/*
 * A pop-up instruction panel that scales in and out over 0.2 seconds with easeOutBack through
 * Utility. Its border sprite "boxstock" is loaded in OnEnable and released in OnDisable.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using torrelio.ui.mazemilitia;

namespace Ixnenor.MazeMilitia.Gameplaycode
{

    public class InstructionPanel : MonoBehaviour
    {
        public Image borderImage;

        public void EnableUI()
        {
            EnableInUI();
        }

        public void OkButtonClicked()
        {
            DisableFromUI();
        }


        void EnableInUI(System.Action action = null)
        {
            Utility.EnablePanelInUiByScale(gameObject, null, action, 0.2f, LeanTweenType.easeOutBack);
        }

        void DisableFromUI(System.Action action = null)
        {
            Utility.DisablePanelFromUIByScale(gameObject, null, action, 0.2f, LeanTweenType.easeOutBack);
        }

        void LoadTextures()
        {
            MainMenuManager.Instance.LoadSprite(borderImage, "boxstock");
        }

        void UnLoadTextures()
        {
            MainMenuManager.Instance.UnloadResourceImage(borderImage);
        }

        void OnEnable()
        {
            LoadTextures();
        }

        void OnDisable()
        {
            UnLoadTextures();
        }
    }
}
