/*
 * Plays a level-up pop on a RectTransform and, if enabled, a fading copy that swells behind it.
 * After scriptStart seconds the image starts at imageLargeSize scale, fades in and eases to normal
 * scale. When glowAnimationEnable is set, AnimationStart then runs after glowAnimationStart
 * seconds.
 */
using UnityEngine;
using Ixnenor.MazeMilitia.Gameplaycode;

namespace torrelio.ui.mazemilitia
{
	/// <summary>
	/// This class is responsible for starting the Clone Animation (Random RadiantRay) for the Level UP UI.
	/// </summary>
	public class LevelUpAnimations : MonoBehaviour 
	{
		[Header ("Original Image Animation Variable")]
		public RectTransform image;

		public float imageLargeSize = 0;
		public float scriptStart = 0;
		public float cloneScallingTime = 0;
		public float cloneMaxScale = 0;
		public float alphaZeroToOne = 0.04f;
		public float imageScaleTime = 0.125f;

		public LeanTweenType tweenType = LeanTweenType.easeInOutBack;

		[Header ("Clone Glow Fade Effect Variables")]
		public bool glowAnimationEnable = true;
		public float glowAnimationStart = 1.5f;
		public float cloneDefualtAlpha = 1f;

		private RectTransform Duplicateimage;

		void OnEnable ()
		{
			this.InvokeAction (StartAnimations, scriptStart);
		}

		void OnDisable ()
		{
			image.gameObject.SetActive(false);
		}

		private void StartAnimations ()
		{
	        image.transform.localScale = Vector3.one * imageLargeSize;
			image.gameObject.SetActive(true);
			// The scale tween starts from the alpha tween's start callback, so the fade and the
			// shrink run together.
			LeanTween.alpha (image, 1f, alphaZeroToOne).setOnStart (() =>
			{
				LeanTween.scale (image.gameObject, Vector3.one, imageScaleTime).setEase(tweenType).setOnComplete(() =>
				{
					if(glowAnimationEnable)
						this.InvokeAction (AnimationStart, glowAnimationStart);
				});
			});
		}

		/// <summary>
		/// Needs AnimationStart to have run first, because it reads Duplicateimage.
		/// </summary>
		public void RepeatAnimation ()
		{
			LeanTween.alpha (Duplicateimage.GetComponent<RectTransform>(), 1f, 0.01f);
			AnimationStart();
		}

		/// <summary>
		/// Each call clones image as its first sibling so it draws behind. It scales the clone from
		/// 1 to cloneMaxScale while fading alpha to 0 over cloneScallingTime, then destroys it.
		/// Duplicateimage holds only the newest clone.
		/// </summary>
		public void AnimationStart ()
		{
			Duplicateimage = Instantiate (image, this.gameObject.transform) as RectTransform;
			Duplicateimage.SetAsFirstSibling ();
			LeanTween.alpha (Duplicateimage, cloneDefualtAlpha, 0.01f);
			Duplicateimage.gameObject.SetActive (false);
			Duplicateimage.transform.localScale = Vector3.one;
			Duplicateimage.gameObject.SetActive (true);

			LeanTween.scale (Duplicateimage.gameObject, Vector3.one * cloneMaxScale, cloneScallingTime).setEase(tweenType).setOnStart(() =>
			{
				LeanTween.alpha (Duplicateimage, 0f, cloneScallingTime);
			}).setOnComplete(() =>
			{
				Destroy (Duplicateimage.gameObject);
			});
		}
	}
}
