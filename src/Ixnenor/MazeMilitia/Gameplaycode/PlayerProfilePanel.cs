/*
 * Lets the player type a name and pick an avatar from a grid of buttons, and writes the name into
 * the shared game data. OnEnable loads each grid button's sprite by its object name and gives each
 * button's first child a shared stock sprite; OnDisable releases them. Start then either restores
 * the saved name and reselects and scrolls to the current avatar, or, with no saved data, marks
 * the inspector-assigned avatar and saves. A selection is shown by turning on the first child of
 * the chosen avatar and turning off that of the previous one.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class PlayerProfilePanel : MonoBehaviour
    {
        public InputField playerNameInputField;
        /// <summary>
        /// The avatar currently marked as selected; RestoreData reads its RectTransform, so it must
        /// be set when saved data exists.
        /// </summary>
        public GameObject currentlySelectedPlayerAvatar;
        public Image borderImage;

        /// <summary>
        /// Created here because Unity does not serialize interface-typed fields, so the inspector
        /// cannot supply it.
        /// </summary>
        private IButtonAnimation _buttonAnimationBehaviour = new ButtonUpDownAnimation();

        #region UI_METHODS
        public void EnableUi(bool isEnable)
        {
            if (isEnable)
            {
                EnableInUI();
            }
            else
            {
                DisableFromUI();
            }
        }
        /// <summary>
        /// It is called when a new avatar is selected
        /// </summary>
        /// <param name="selectedPlayerAvatar">SelectedAvatar</param>
        public void OnProfileSelected(GameObject selectedPlayerAvatar)
        {
            AnimateSelectedButton(selectedPlayerAvatar);
        }

        public bool IsDataSaved()
        {
            return PlayerProfileData.Instance.IsDataSaved();
        }

        /// <summary>
        /// An empty name puts a prompt into the placeholder and keeps the panel open; otherwise the
        /// name is saved and the panel closes.
        /// </summary>
        public void OnSaveButtonClicked()
        {
            if (string.IsNullOrEmpty(playerNameInputField.text))
            {
                playerNameInputField.placeholder.GetComponent<Text>().text ="Enter Name";
                return;
            }
            SetPlayerProfileData();
            DisableFromUI();
        }

        public Sprite GetSpriteForName(string playerAvatarName)
        {
			return Resources.Load<Sprite>( playerAvatarName);
        }

        #endregion

        #region UI_HELPER_METHODS
        /// <summary>
        /// Enable panel in user interface with transition effect
        /// </summary>
        /// <param name="action">Action to be invoked when transition effect is completed</param>
        private void EnableInUI(System.Action action = null)
        {
            // Opening scales in over 0.5 seconds with an overshooting ease, while DisableFromUI
            // closes the panel in 0.1 seconds.
            Utility.EnablePanelInUiByScale(gameObject, onCompleteAction:action,time: 0.5f,easeType: LeanTweenType.easeOutBack);
        }

        /// <summary>
        /// Disable panel in user interface with transition effect
        /// </summary>
        /// <param name="action">Action to be invoked when transition effect is completed</param>
        private void DisableFromUI(System.Action action = null)
        {
            Utility.DisablePanelFromUIByScale(gameObject,onCompleteAction :action,time: 0.1f,easeType: LeanTweenType.easeOutBack);
        }


        /// <summary>
        /// Animate the last selected button and current selected button
        /// </summary>
        /// <param name="nextSelection">Newly selected Button</param>
        private void AnimateSelectedButton(GameObject nextSelection)
        {
            // The first callback hides the marker child of the old selection and the second shows
            // it on the new one. The field is passed by reference so the helper can change which
            // avatar is current.
            Utility.ToggleSliderSelection(nextSelection, ref currentlySelectedPlayerAvatar, _buttonAnimationBehaviour, () =>
             {
                 if (currentlySelectedPlayerAvatar != null)
                 {
                     currentlySelectedPlayerAvatar.transform.GetChild(0).gameObject.SetActive(false);
                 }
             }, () =>
             {
                 nextSelection.transform.GetChild(0).gameObject.SetActive(true);
             });
        }
        #endregion

        #region Data_Helper_Methods

        private void SetPlayerProfileData()
        {
            torrelio.ui.mazemilitia.DataManager.Instance.Gamedata.playerProfile.playerName = playerNameInputField.text;
            DebugHelper.Log("save"); 
            torrelio.ui.mazemilitia.DataManager.Instance.SaveGameData();
        }

        /// <summary>
        /// Sets no field itself; it saves the game data as it currently stands.
        /// </summary>
        private void SetSelectedAvatar()
        {
            DebugHelper.Log("save");
            torrelio.ui.mazemilitia.DataManager.Instance.SaveGameData();
        }

        #endregion
        /// <summary>
        /// Finds a grid button by its object name.
        /// </summary>
        private GameObject GetGameObjectHavingAvatarName(string playerAvatarName)
        {
             var parent = GetComponentInChildren<GridLayoutGroup>().transform;
             return Utility.GetChildOfName(parent, playerAvatarName);
        }
        /// <summary>
        /// Asks the helper to bring the target into the visible area of the scroll view.
        /// </summary>
        private void CenterOnItem(RectTransform target)
        {
            var scrollRect = GetComponentInChildren<ScrollRect>();
            Utility.GetItemInMaskAreaInScrollRect(target, scrollRect);
        }

        /// <summary>
        /// Reset the panel based on the last saved data
        /// </summary>
        private void RestoreData()
        {
            playerNameInputField.text = torrelio.ui.mazemilitia.DataManager.Instance.Gamedata.playerProfile.playerName;

            // Passing the current avatar as the next selection marks it again; it is then centered
            // in the scroll view.
            AnimateSelectedButton(currentlySelectedPlayerAvatar);
            CenterOnItem(currentlySelectedPlayerAvatar.GetComponent<RectTransform>());
        }

        #region Textures_Memory_Management
        private void LoadTextures()
        {
			// The stock sprite is loaded once and shared by the marker child of every grid button.
			var boxStock =SpriteManager.Instance.LoadSpriteAtPath("stock");
			var rootTransform = GetComponentInChildren<GridLayoutGroup>().transform;
            for (var i = 0; i < rootTransform.childCount; i++)
            {
                var child = rootTransform.GetChild(i);
				// Each button's sprite is loaded by the button object's name, so renaming a button
				// changes which sprite it shows.
				torrelio.ui.mazemilitia.MainMenuManager.Instance.LoadSprite(child.GetComponent<Image>(), child.name);
				child.GetChild(0).GetComponent<Image>().sprite = boxStock;

            }

			torrelio.ui.mazemilitia.MainMenuManager.Instance.LoadSprite(borderImage,"boxstock");

		}

        /// <summary>
        /// Clears each button's sprite and marker and drops the stock sprite and border, then
        /// UnloadUnusedAssets frees whatever is no longer referenced.
        /// </summary>
        private void UnLoadTextures()
        {
            var rootTransform = GetComponentInChildren<GridLayoutGroup>().transform;
            for (var i = 0; i < rootTransform.childCount; i++)
            {
                var child = rootTransform.GetChild(i);
                torrelio.ui.mazemilitia.MainMenuManager.Instance.UnloadResourceImage(child.GetComponent<Image>());
                child.GetChild(0).GetComponent<Image>().sprite = null;
                SpriteManager.Instance.RemoveSprite("stock");
            }
            torrelio.ui.mazemilitia.MainMenuManager.Instance.UnloadResourceImage(borderImage);
            Resources.UnloadUnusedAssets();
        }
        #endregion
        private void OnEnable()
        {
            LoadTextures();
        }

        //  Evaluation Order : OnEnabled -> Start -> OnDisabled

        private void Start()
        {
            //if user has saved data before, restore the panel with that data
            if (IsDataSaved())
            {
                RestoreData();
            }
            else if (currentlySelectedPlayerAvatar != null)
            {
                AnimateSelectedButton(currentlySelectedPlayerAvatar);

                SetSelectedAvatar();
            }
        }

        private void OnDisable()
        {
            UnLoadTextures();
        }
    }
}
