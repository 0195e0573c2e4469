using System;
using System.Collections.Generic;
using UnityEngine;
using MovementEffects;
using UnityEngine.UI;

namespace torrelio.ui.mazemilitia
{
	/// <summary>
	/// This class is responsible for starting the animating of the flash sprite for the Level UP UI.
	/// </summary>
	public class FlashAnimation : MonoBehaviour
	{
		public RectTransform obj;
		public Image flashImage;		// Flash Image refereance
		public Action afterAnimation;	// Actions called after animation completion

		public List<Sprite> flashSprite = new List<Sprite>();	// Flash sprite Animation list

		public float animationStartTime = 0.5f; // Start Animation wait time after game object is active
		public float scallingOutTime = 0.25f;   // RectTransform scalling out time
		public float scallingInTime = 0.3f;		// RectTransform scalling in time

		public bool callOnEnable = true;

		private Atlas flashAtlas, flashAtlas1;

		private LTDescr _scaleInLtDescr;
		private LTDescr _scaleOutLtDescr;

		private CoroutineHandle _flashAnimation;


		/// <summary>
		/// This method will be called when game object is active and it will initiate the animation.
		/// </summary>
		void OnEnable()
		{
			if (callOnEnable) 
				StartAnimation();
		}

		/// <summary>
		/// This will start the flash animation.
		/// </summary>
		public void StartAnimation()
		{
			if(obj != null)
			{
				obj.transform.localScale = Ixnenor.MazeMilitia.Gameplaycode.Constants.vector3Zero;
			}

			if(flashAtlas == null)
			{
				flashAtlas = 
					AtlasManager.Instance.LoadAtlasAtPath ("GUI/FlashAnimation");
				flashAtlas1 = 
					AtlasManager.Instance.LoadAtlasAtPath ("GUI/FlashAnimation1");

				for (int count = 0; count <= 11; ++count)
				{
					if(count < 6)
						flashSprite.Add(flashAtlas.GetSpriteImageRegistrationNotRequired("f" + count));
					else
						flashSprite.Add(flashAtlas1.GetSpriteImageRegistrationNotRequired("f" + count));
				}
			}

			// Initalize first flash sprite.
			flashImage.sprite = flashSprite[0];

			// Start flash animation coroutine 
			Timing.KillCoroutines (_flashAnimation);
			_flashAnimation = Timing.RunCoroutine (StartFlashAnimation ());
		}

		/// <summary>
		/// This will call when game object is deactive.
		/// </summary>
		void OnDisable ()
		{
			flashImage.sprite = null;
			flashSprite.Clear ();

			AtlasManager.Instance.RemoveAtlas ("GUI/FlashAnimation");
			AtlasManager.Instance.RemoveAtlas ("GUI/FlashAnimation1");

			flashAtlas = null;
			flashAtlas1 = null;

			if (obj != null)
			{
				if (_scaleInLtDescr != null)
				{
					LeanTween.cancel (_scaleInLtDescr.uniqueId);
					_scaleInLtDescr = null;
				}
				if (_scaleOutLtDescr != null)
				{
					LeanTween.cancel (_scaleOutLtDescr.uniqueId);
					_scaleOutLtDescr = null;
				}

				obj.transform.localScale = Ixnenor.MazeMilitia.Gameplaycode.Constants.vector3One;
			}
		}

		/// <summary>
		/// This will initialize the flash animation.
		/// </summary>
		IEnumerator<float> StartFlashAnimation ()
		{
			yield return Timing.WaitForSeconds (animationStartTime);
			flashImage.gameObject.SetActive (true);

			if (obj != null)
				ObjectScaliingAnimation ();

			for(int flashSpriteIndex = 0; flashSpriteIndex < flashSprite.Count; ++flashSpriteIndex)
			{
				flashImage.sprite = flashSprite[flashSpriteIndex];
				yield return Timing.WaitForSeconds (0.075f);
			}

			// Call after action this action will call when animation is completed.
			if(afterAnimation != null)
			{
				afterAnimation.Invoke ();
				afterAnimation = null;
			}
			
			if (flashImage != null)
				flashImage.gameObject.SetActive (false);
		}

		/// <summary>
		/// This will initialize the RectTransform scaling animation.
		/// </summary>
		void ObjectScaliingAnimation ()
		{
			_scaleInLtDescr = LeanTween.scale (obj, Ixnenor.MazeMilitia.Gameplaycode.Constants.vector3One * 1.2f, scallingOutTime).setOnComplete (() =>
			{
				_scaleOutLtDescr = LeanTween.scale (obj, Ixnenor.MazeMilitia.Gameplaycode.Constants.vector3One, scallingInTime).setOnComplete (() =>
				{
					_scaleOutLtDescr = null;
				});	

				_scaleInLtDescr = null;
			});
		}
	}
}
