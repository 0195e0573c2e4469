/*
 * Runs up to two independent glow effects on this object's Image, chosen by GlowMoving and
 * Glowing. The sweep eases the image along local X to destinationValue and makes it transparent.
 * It then snaps back to startValue in 0.1 s, restores full alpha and repeats, waiting
 * glowMovementDelay before each leg. The pulse alternates alpha between minAlpha and maxAlpha and
 * pauses glowingDelay after every glowCount fades down. OnDisable cancels the tweens, clears the
 * start flags so pending delayed calls do nothing, and restores position and alpha.
 */
using UnityEngine;
using UnityEngine.UI;
using Ixnenor.MazeMilitia.Gameplaycode;

namespace torrelio.ui.mazemilitia
{
	/// <summary>
	/// This class is responsible for starting the Scaling , Shaking , Glow Animation of AssosiatedItems in simple word its a task.
	/// </summary>
	public class UIAnimations : MonoBehaviour 
	{
		public Image Glowimage;

		public float destinationValue = 195f;
		public float startValue = -195f;
		//Glow
		public float glowMovementSpeed = 1f;
		public float glowMovementDelay = 4;

		public bool looping = true;
		public bool GlowMoving = false;

		//Glowing
		public bool Glowing = false;

		public float maxAlpha = 1f;
		public float glowingSpeed;
		public float glowingDelay;

		public float minAlpha;

		public int glowCount;

		/// <summary>
		/// Counts fades to minAlpha in the current cycle; it is not reset on disable, so
		/// re-enabling continues the count.
		/// </summary>
		private int glowingcount = 1;
		private bool glowMovementStart;

		private LTDescr _moveglowdestinationLTDescr;
		private LTDescr _moveglowstartpointLTDescr;

		private bool glowingStart;

		private LTDescr _fadeInLtDescr;
		private LTDescr _fadeOutLtDescr;
		/// <summary>
		/// This method will be called when game object is active and it will initiate the animation.
		/// </summary>
		void OnEnable ()
		{
			Glowimage = GetComponent<Image> ();
			if (GlowMoving) 
			{
				glowMovementStart = true;
				MoveGlowDestination ();
			}
			if (Glowing) 
			{
				glowingStart = true;
				GlowUp ();
			}
		}

		/// <summary>
		/// This will call when game object is deactive.
		/// </summary>
		void OnDisable ()
		{
			if (GlowMoving) 
			{
				Glowimage.transform.localPosition = new Vector3 (startValue, 0, 0);
				glowMovementStart = false;
				if (_moveglowdestinationLTDescr != null)
				{
					LeanTween.cancel (_moveglowdestinationLTDescr.uniqueId);
					_moveglowdestinationLTDescr = null;
				}
				if (_moveglowstartpointLTDescr != null)
				{
					LeanTween.cancel (_moveglowstartpointLTDescr.uniqueId);
					_moveglowstartpointLTDescr = null;
				}
				// The sweep leaves the image transparent between passes, so alpha is set back to
				// 1.
				Color tempColor = Glowimage.color;
				tempColor.a = 1.0f;
				Glowimage.color= tempColor;
			}
			if (Glowing) 
			{
				Color tempColor = Glowimage.color;
				tempColor.a= minAlpha;
				Glowimage.color= tempColor;
				glowingStart = false;
				if (_fadeInLtDescr != null)
				{
					LeanTween.cancel (_fadeInLtDescr.uniqueId);
					_fadeInLtDescr = null;
				}
				if (_fadeOutLtDescr != null)
				{
					LeanTween.cancel (_fadeOutLtDescr.uniqueId);
					_fadeOutLtDescr = null;
				}
			}
		}

		/// <summary>
		/// This will move from start point to end point.
		/// </summary>
		void MoveGlowDestination ()
		{
			// Delayed calls scheduled before a disable still arrive here; the cleared flag stops
			// them from restarting the sweep.
			if (this.glowMovementStart && GlowMoving)
			{
				_moveglowdestinationLTDescr = LeanTween.moveLocalX (Glowimage.gameObject, destinationValue, glowMovementSpeed).setEase (LeanTweenType.easeInOutCubic).setOnComplete (() =>
				{
					_moveglowdestinationLTDescr = null;
					Color tempColor = Glowimage.color;
					tempColor.a = 0.0f;
					Glowimage.color = tempColor;
					this.InvokeAction (MoveGlowStartPoint, glowMovementDelay);
				});
			}
		}


		/// <summary>
		/// This will move from end point to start point.
		/// </summary>
		void MoveGlowStartPoint()
		{
			if (this.glowMovementStart && GlowMoving)
			{
				_moveglowstartpointLTDescr = LeanTween.moveLocalX (Glowimage.gameObject, startValue, 0.1f).setEase (LeanTweenType.easeInOutCubic).setOnComplete (() =>
				{
					if(looping)
					{
						_moveglowstartpointLTDescr = null;
						Color tempColor = Glowimage.color;
						tempColor.a = 1.0f;
						Glowimage.color = tempColor;
						this.InvokeAction (MoveGlowDestination, glowMovementDelay);
					}
					else
					{
						// With looping off, the sweep ends by deactivating the object, which runs
						// OnDisable.
						this.gameObject.SetActive(false);
					}
				});
			}
		}

		/// <summary>
		/// Fades alpha up to maxAlpha over glowingSpeed seconds, then calls GlowUp to fade it back
		/// down.
		/// </summary>
		private void Glowdown()
		{
			if (this.glowingStart && Glowing)
			{
				_fadeInLtDescr = LeanTween.alpha (Glowimage.rectTransform, maxAlpha, glowingSpeed).setOnComplete(()=>
				{
					_fadeInLtDescr = null;
					GlowUp ();
				});	
			}
		}
		private void GlowUp()
		{
			if (this.glowingStart && Glowing)
			{
				_fadeOutLtDescr = LeanTween.alpha (Glowimage.rectTransform,minAlpha, glowingSpeed).setOnComplete(()=>
				{
					_fadeOutLtDescr = null;
					// With glowCount 3, fades end with the count at 1, 2 and 3. The third one
					// matches, so the count resets to 1 and the pulse waits glowingDelay before
					// fading up. If glowCount is below 1 the count never matches, so the pulse
					// never pauses.
					if(glowingcount == glowCount)
					{
						glowingcount = 1;
						this.InvokeAction (Glowdown, glowingDelay);
					}
					else
					{
						Glowdown ();
						glowingcount++;
					}
				});
			}
		}
	}
}
