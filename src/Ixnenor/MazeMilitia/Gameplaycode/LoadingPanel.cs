/*
 * Shows a loading screen while the object is active. On enable it picks a loading set, fills the
 * caption, shows or hides the logos, loads a background sprite, starts a looping three-ring
 * rotation and plays loading music; on disable it undoes all of that. loadingSetNo is the shared
 * state: SetLoaderImages chooses it first and LoadTextures reads it afterwards, so the order of
 * calls in OnEnable matters. Sets 1 to 6 use the rotating caption list and a background image.
 * Sets 7 and above can only be set by a caller before enabling, and they use the fixed caption and
 * logo at index set minus 7.
 */
using System.Collections;
using System.Collections.Generic;
using torrelio.ui.mazemilitia;
using UnityEngine;
using UnityEngine.UI;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class LoadingPanel : MonoBehaviour
    {
        /// <summary>
        /// Use the loading screen
        /// </summary>
        public bool useLoadingScreen = true;

		public Image loadingBackgroundImage;
		public LoadingImages lowerLoaderImages=new LoadingImages();
		public Text upperVersionText;
		public Text serverText;
		public List<Image> loadingScreenLogo=new List<Image>();
		//set the loading set no if we want it to be fixed set from inspector PERMANENTLY else calculation will be done by code
		[HideInInspector] public int loadingSetNo = -1;
        /// <summary>
        /// Angle each ring turns per half cycle; with the defaults of 180 and 1 second, a ring
        /// turns 180 degrees one way for a second, then 180 degrees back.
        /// </summary>
        public float maxRotationAngle = 180f;
        public float timeToRotateCycle = 1f;
        public bool outerLoaderRotationClockwise = true;//middle and inner will opposite to the outer loader rotation
        public bool playMusicOnDisable;
        private Image outerImage;
        private Image middleImage;
        private Image innerImage;
        private Text textToShowText;
        /// <summary>
        /// Indexed by the counter stored in PlayerPrefs. The counter is 0 until it is first saved,
        /// then runs 1 to 13 in a loop, so all 14 entries are in range but entry 0 only shows
        /// before the first save.
        /// </summary>
        private List<string> permanentTextToShow=new List<string>(){"MOD By Sample Author -mods.example-"
	        ,"MOD By Sample Author -mods.example-"
	        ,"MOD By Sample Author -mods.example-"
	        ,"MOD By Sample Author -mods.example-"
	        ,"MOD By Sample Author -mods.example-"
	        ,"MOD By Sample Author -mods.example-"
	        ,"MOD By Sample Author -mods.example-"
	        ,"MOD By Sample Author -mods.example-"
	        ,"MOD By Sample Author -mods.example-"
	        ,"MOD By Sample Author -mods.example-"
	        ,"MOD By Sample Author -mods.example-"
	        ,"MOD By Sample Author -mods.example-"
	        ,"MOD By Sample Author -mods.example-"
	        ,"MOD By Sample Author -mods.example-"};

        /// <summary>
        /// Indexed by loadingSetNo minus 7, so its six entries cover sets 7 to 12.
        /// </summary>
        private List<string> tempTextToShow=new List<string>(){"MOD By Sample Author -mods.example-"
	    ,"MOD By Sample Author -mods.example-"
	    ,"MOD By Sample Author -mods.example-"
	    ,"MOD By Sample Author -mods.example-"
	    ,"MOD By Sample Author -mods.example-"
	    ,"MOD By Sample Author -mods.example-"};
		public List<string> onDisableSoundAllowedScenes = new List<string>() { "Mainmenu", "LobbyScene"};
		/// <summary>
		/// When not empty, replaces the chosen caption for one showing, since OnDisable clears it.
		/// </summary>
		public string customText=string.Empty;
        /// <summary>
        /// Handle of the running rotation loop, kept so it can be stopped before a new one starts.
        /// </summary>
        private IEnumerator _loadingEffect;

        #region PRIVATE_METHODS
        /// <summary>
        /// Stops any earlier loop first so two loops never drive the same rings at once.
        /// </summary>
        private void StartLoadingEffect()
        {
            StopLoadingEffect();
            _loadingEffect = LoadingEffect();
            StartCoroutine(_loadingEffect);
        }

        private void StopLoadingEffect()
        {
            if (_loadingEffect != null)
                StopCoroutine(_loadingEffect);
        }

        /// <summary>
        /// Copies the ring images and caption text out of the serialized group. LoadingEffect and
        /// the caption code use these fields, so this must run before either; passing false leaves
        /// them as they are.
        /// </summary>
        private void SetLowerLoaderImages(bool isEnable)
        {
            if (isEnable)
            {
                outerImage = lowerLoaderImages.outerImage;
                middleImage = lowerLoaderImages.middelImage;
                innerImage = lowerLoaderImages.innerImage;
                textToShowText = lowerLoaderImages.text;
            }
        }

	    /// <summary>
	    /// Reads the caption counter, which is 0 when nothing has been saved yet.
	    /// </summary>
	    private int GetPermanentLoadingScreen()
	    {
		    return PlayerPrefs.GetInt("PermanentLoadingScreen", 0);
	    }

	    /// <summary>
	    /// Stores the counter for the next showing, advanced by one and wrapped past 13 back to 1:
	    /// 12 becomes 13, and 13 becomes 1.
	    /// </summary>
	    private void SetPermanentLoadingScreenNo(int _No)
	    {
		    _No++;
		    if (_No > 13) _No = 1;
		    PlayerPrefs.SetInt("PermanentLoadingScreen",_No);
	    }

	    private void SetLoaderImages(bool isEnable)
        {
            if (isEnable)
            {
                if (loadingSetNo == -1)
                {
	                // Random.Range with integer bounds excludes the upper bound, so this yields 1
	                // to 6.
	                loadingSetNo = Random.Range(1, 7);
                }
                else
                {
                    loadingSetNo = loadingSetNo;
                }

                SetLowerLoaderImages(isEnable);

	            // With no custom text, sets 7 and above use their fixed caption. Sets 1 to 6 show
	            // the caption at the stored counter and then advance it, so each showing moves to
	            // the next entry.
	            if (string.IsNullOrEmpty(customText))
	            {
		            if (loadingSetNo >= 7)
		            {
				        textToShowText.text = tempTextToShow[loadingSetNo - 7];
			        }
		            else
		            {
						textToShowText.text = permanentTextToShow[GetPermanentLoadingScreen()];
						SetPermanentLoadingScreenNo( GetPermanentLoadingScreen());
			        }
		        }
	            else
		            textToShowText.text = customText;
	            


	            // Sets 7 and above show their single logo, loading its sprite from the Logo
	            // resources folder by the Image object's name; lower sets hide every logo.
	            if (loadingSetNo >= 7)
	            {
		            loadingScreenLogo[loadingSetNo - 7].gameObject.SetActive(true);
		            var tempValue = Resources.Load<Sprite>("Logo/" + loadingScreenLogo[loadingSetNo - 7].name);
		            loadingScreenLogo[loadingSetNo - 7].sprite = tempValue;
		            tempValue = null;

				}
	            else
	            {
		            for (var i = 0; i < loadingScreenLogo.Count; i++)
			            loadingScreenLogo[i].gameObject.SetActive(false);
				}
            }
            else
            {   
                //hide lower loader images
                SetLowerLoaderImages(false);

            }
        }
        #endregion
        #region PUBLIC_METHODS

        /// <summary>
        /// Chooses the set and caption before starting the rings, because the rotation loop needs
        /// the ring images that SetLoaderImages assigns.
        /// </summary>
        private void StartLoader()
        {
            SetLoaderImages(true);
            StartLoadingEffect();
        }

        private void StopLoader()
        {
            StopLoadingEffect();
            SetLoaderImages(false);
        }
        #region Textures_Memory_Management

        /// <summary>
        /// Sets 1 to 6 show a sprite loaded by the set number on a white tint; for example, set 3
        /// loads loadinScreenBg3. Any other set turns the background black and leaves its sprite as
        /// it is.
        /// </summary>
        private void LoadTextures()
        {
	        if (loadingSetNo >= 1 && loadingSetNo <= 6)
	        {
		        loadingBackgroundImage.color = Color.white;
				loadingBackgroundImage.sprite =Resources.Load<Sprite>("loadinScreenBg" + loadingSetNo);
	        }
	        else
	        {
		        loadingBackgroundImage.color = Color.black;
			}
        }

        /// <summary>
        /// Detaches the background sprite before unloading its texture, then clears and hides every
        /// logo, so the assets are released while the panel is hidden.
        /// </summary>
        private void UnLoadTextures()
        {
            if (loadingBackgroundImage.sprite != null)
            {
                var tempTexture = loadingBackgroundImage.sprite;
                loadingBackgroundImage.sprite = null;
                Resources.UnloadAsset(tempTexture.texture);
            }

            for (var i = 0; i < loadingScreenLogo.Count; i++)
            {
                loadingScreenLogo[i].sprite = null;
                loadingScreenLogo[i].gameObject.SetActive(false);
            }
        }
        #endregion
        #endregion
        /// <summary>
        /// Does nothing when useLoadingScreen is false. StartLoader must come before LoadTextures
        /// because it fixes loadingSetNo. The server line shows only when a MainMenuManager
        /// instance exists, and it names the region from the saved game settings.
        /// </summary>
        private void OnEnable()
        {
	        if (useLoadingScreen)
	        {
		        StartLoader();
		        LoadTextures();
		        DebugHelper.Log("LoadingMusic",GetType().Name);
		        AudioManager.Instance.PlayMusic("Loading Music");
				upperVersionText.text = "VERSION : " +Application.version;
				if (MainMenuManager.Instance != null)
		        {
					serverText.gameObject.SetActive(true);
					MainMenuManager.Instance.CheckRegionCodeInUI(torrelio.ui.mazemilitia.DataManager.Instance.Gamedata.gameSettings.regionCode,serverText);
					serverText.text ="SERVER : "+ MainMenuManager.Instance.mainMenuHeading.settingsPanel.GetRegionName(torrelio.ui.mazemilitia.DataManager.Instance.Gamedata.gameSettings.regionCode);

				}
		        else
		        {
			        serverText.gameObject.SetActive(false);
				}
			}
        }

        /// <summary>
        /// Resets the set to -1 so the next enable picks again, blanks the caption, stops the
        /// rotation loop, releases the textures and drops any custom text.
        /// </summary>
        private void OnDisable()
        {
            loadingSetNo = -1;
			if (textToShowText != null) textToShowText.text=string.Empty;
            StopLoader();
	        UnLoadTextures();
	        customText = string.Empty;
	    }
        #region Coroutines

        /// <summary>
        /// It triggers the lean tweens for the loader
        /// </summary>
        /// <returns></returns>
        private IEnumerator LoadingEffect()
        {
            // The outer and inner rings use this sign and the middle ring uses the opposite one,
            // so setting the clockwise flag to false flips every direction.
            float angle = outerLoaderRotationClockwise ? maxRotationAngle : -maxRotationAngle;

            // Each pass turns the rings by the angle and then back by the same amount, with each
            // tween lasting timeToRotateCycle and matched by an equal wait. The rings swing back
            // and forth and return to their start angle, and the loop ends only through
            // StopCoroutine.
            while (true)
            {
                LeanTween.rotateAround(outerImage.rectTransform, Constants.vector3Forward, angle, timeToRotateCycle).setEase(LeanTweenType.easeOutQuad);
                LeanTween.rotateAround(middleImage.rectTransform, Constants.vector3Forward, -angle, timeToRotateCycle).setEase(LeanTweenType.easeOutQuad);
                LeanTween.rotateAround(innerImage.rectTransform, Constants.vector3Forward, angle, timeToRotateCycle).setEase(LeanTweenType.easeOutQuad);

                yield return new WaitForSeconds(timeToRotateCycle);

                LeanTween.rotateAround(outerImage.rectTransform, Constants.vector3Forward, -angle, timeToRotateCycle).setEase(LeanTweenType.easeOutQuad);
                LeanTween.rotateAround(middleImage.rectTransform, Constants.vector3Forward, angle, timeToRotateCycle).setEase(LeanTweenType.easeOutQuad);
                LeanTween.rotateAround(innerImage.rectTransform, Constants.vector3Forward, -angle, timeToRotateCycle).setEase(LeanTweenType.easeOutQuad);
                yield return new WaitForSeconds(timeToRotateCycle);
            }
        }

        #endregion
        /// <summary>
        /// Serializable so the inspector can assign the three ring images and the caption text as
        /// one group.
        /// </summary>
        [System.Serializable]
        public class LoadingImages
        {
            public Image outerImage;
            public Image middelImage;
            public Image innerImage;
            public Text text;
        }
    }
}
