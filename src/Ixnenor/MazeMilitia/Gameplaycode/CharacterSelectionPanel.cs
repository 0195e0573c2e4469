/*
 * Drives a character-selection screen made of a grid of cells. Each cell's first child is the
 * highlight, its second the background and its third the thumbnail named after the cell. OnEnable
 * loads copies of two atlases and skins the panel, and Start restores the saved choice or applies
 * the inspector default. Selecting a cell moves the highlight and retextures the model, OK stores
 * the cell name as ClothColorName, and OnDisable destroys the atlas copies.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class CharacterSelectionPanel : MonoBehaviour
    {
        public Atlas panelAtlas;
        public TextureReferencesByName characterTextureAtlas;
        /// <summary>
        /// The grid cell whose name doubles as the sprite and texture key and as the stored
        /// ClothColorName.
        /// </summary>
        public GameObject currentlySelectedCharacter;
        public Renderer modelRenderer;
        public Image topbarImage;
        public Button okButton;
        public Button backButton;
        public Image bottomBarImage;
        public RectTransform centerRectTransform;


        Action backButtonAction;
        IButtonAnimation _buttonAnimationBehaviour = new ButtonUpDownAnimation();

        public void OnCharacterSelected(GameObject selectedObject)
        {
            // AnimateSelectedButton passes currentlySelectedCharacter by ref into
            // Utility.ToggleSliderSelection before ApplyConfigsOnModelPlayer reads that field, so
            // this order matters.
            AnimateSelectedButton(selectedObject);
            ApplyConfigsOnModelPlayer();
        }

        public void OnOkButtonClicked()
        {
            SetSelectedCharacterConfig();
        }

        public void OnBackButtonClicked()
        {
            backButtonAction();
        }

        void SetSelectedCharacterConfig()
        {
            CharacterConfigurationData.Instance.ClothColorName = currentlySelectedCharacter.name;
        }

        void ApplyConfigsOnModelPlayer()
        {
            // The texture is looked up by the selected cell's name, so cell names must match the
            // names in the PlayerTextureReferences asset.
            modelRenderer.material.mainTexture = characterTextureAtlas.GetTexture(currentlySelectedCharacter.name);
        }


        void LoadTextures()
        {
            Atlas atlasObject = Resources.Load<Atlas>("CharacterSelectionScreenAtlas");
            // Instantiated copies are what DestroyAtlas later frees, which keeps the loaded
            // Resources originals untouched.
            panelAtlas = Instantiate(atlasObject) as Atlas;

            TextureReferencesByName textureAtlasObject = Resources.Load<TextureReferencesByName>("PlayerTextureReferences");
            characterTextureAtlas = Instantiate(textureAtlasObject) as TextureReferencesByName;

            panelAtlas.AssignSprite(topbarImage, "topbar");
            panelAtlas.AssignSprite(okButton.image, "buttonbg");
            panelAtlas.AssignSprite(backButton.image, "buttonbg");
            panelAtlas.AssignSprite(bottomBarImage, "bottombar");

            Transform parentContainer = GetComponentInChildren<GridLayoutGroup>().transform;
            for (int i = 0; i < parentContainer.childCount; i++)
            {
                Transform child = parentContainer.GetChild(i);

                // Child order is fixed by this loop: 0 is the selection highlight toggled in
                // AnimateSelectedButton, 1 the background, and 2 a sprite named after the cell
                // itself.
                panelAtlas.AssignSprite(child.GetChild(0).GetComponent<Image>(), "thumbnailselected");
                panelAtlas.AssignSprite(child.GetChild(1).GetComponent<Image>(), "thumbnailbg");
                panelAtlas.AssignSprite(child.GetChild(2).GetComponent<Image>(), child.name);
            }

            // Dropping the local references to the loaded originals before UnloadUnusedAssets lets
            // Unity free those originals, since only the copies are kept.
            atlasObject = null;
            textureAtlasObject = null;
            Resources.UnloadUnusedAssets();
        }


        void UnLoadTextures()
        {
            if (panelAtlas != null)
            {
                panelAtlas.DestroyAtlas();
            }

            if (characterTextureAtlas != null)
            {
                characterTextureAtlas.DestroyAtlas();
            }
        }
        bool IsDataSaved()
        {
            return CharacterConfigurationData.Instance.IsDataSaved();
        }

        void AnimateSelectedButton(GameObject nextSelection)
        {
            // The first callback hides the old cell's highlight, skipping it when nothing was
            // selected yet, and the second shows the highlight on the new cell.
            Utility.ToggleSliderSelection(nextSelection, ref currentlySelectedCharacter, _buttonAnimationBehaviour, () =>
            {
                if (currentlySelectedCharacter != null)
                {
                    currentlySelectedCharacter.transform.GetChild(0).gameObject.SetActive(false);
                }
            }, () =>
            {
                nextSelection.transform.GetChild(0).gameObject.SetActive(true);
            });
        }

        GameObject GetGameObjectHavingName(string playerName)
        {
            Transform parentContainer = GetComponentInChildren<GridLayoutGroup>().transform;
            return Utility.GetChildOfName(parentContainer, playerName);
        }

        void CenterOnItem(RectTransform target)
        {
            ScrollRect scrollRectComponent = GetComponentInChildren<ScrollRect>();
            Utility.GetItemInMaskAreaInScrollRect(target, scrollRectComponent);
        }


        void RestoreData()
        {
            // If no cell matches the saved name, the selection already held, for example one set
            // in the inspector, is kept and re-highlighted.
            GameObject characterObject = GetGameObjectHavingName(CharacterConfigurationData.Instance.ClothColorName);

            if (characterObject != null)
            {
                currentlySelectedCharacter = characterObject;
            }
            AnimateSelectedButton(currentlySelectedCharacter);
            ApplyConfigsOnModelPlayer();
            // Scrolls the grid's ScrollRect so the restored cell lies within the masked view area.
            CenterOnItem(currentlySelectedCharacter.GetComponent<RectTransform>());
        }

        void OnEnable()
        {
            LoadTextures();
        }


        void Start()
        {
            // OnEnable has already loaded the atlases by now, because Unity calls OnEnable before
            // Start.
            if (IsDataSaved())
            {
                RestoreData();
            }
            else
            {
                if (currentlySelectedCharacter != null)
                {
                    AnimateSelectedButton(currentlySelectedCharacter);
                    ApplyConfigsOnModelPlayer();
                    // Unlike RestoreData, this branch also writes the default choice into
                    // CharacterConfigurationData so that a value exists before OK is pressed.
                    SetSelectedCharacterConfig();
                }
            }
        }

        void OnDisable()
        {
            UnLoadTextures();
        }
    }
}
