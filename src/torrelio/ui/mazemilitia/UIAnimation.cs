/*
 * Moves and rotates listed UI elements each time this object is enabled, each after its own start
 * delay, and puts them back when it is disabled. Position entries stay hidden until their move
 * tween starts and are hidden again on reset. Rotation entries only have their angles restored.
 */
using System.Collections.Generic;
using UnityEngine;
using Ixnenor.MazeMilitia.Gameplaycode;

namespace torrelio.ui.mazemilitia
{
	/// <summary>
	/// This class is responsible for starting the UI Animation for the RectTransform.
	/// </summary>
	public class UIAnimation : MonoBehaviour 
	{
		/// <summary>
		/// Each entry names its target element, destination, duration, ease and start delay, plus
		/// the resting value that ResetObjects restores.
		/// </summary>
		public List<PositionAnimationParameters> positionParameters = new List<PositionAnimationParameters>();
		public List<RotationAnimationParameters> rotationParameters = new List<RotationAnimationParameters>();

		/// <summary>
		/// This method will be called when game object is active and it will initiate the animation.
		/// </summary>
		void OnEnable ()
		{
			StartAnimations ();
		}

		/// <summary>
		/// This will call when game object is deactive.
		/// </summary>
		void OnDisable ()
		{
			ResetObjects ();
		}

		private void StartAnimations ()
		{
			for (int count = 0; count < positionParameters.Count; count++)
			{
				// Copies the loop counter so each scheduled lambda reads its own entry; a for-loop
				// variable is shared across iterations in C#.
				int index = count;
				this.InvokeActionCancelEnabled (() =>
				{
					StartPositionAnimation (positionParameters [index]);
				}, positionParameters[index].pAnimationStartDelay);	
			}

			for (int count = 0; count < rotationParameters.Count; count++)
			{
				int index = count;
				this.InvokeActionCancelEnabled (() =>
				{
					StartRotationAnimation (rotationParameters [index]);
				}, rotationParameters[index].rAnimationStartDelay);
			}
		}


		private void ResetObjects ()
		{
			for (int count = 0; count < positionParameters.Count; count++)
			{
				int index = count;
				// LeanTween.cancel on the element stops any running tween before the resting value
				// is written, so the tween cannot move the element afterwards.
				LeanTween.cancel (positionParameters [index].uiElement);
				ResetPosition (positionParameters [index]);
			}

			for (int count = 0; count < rotationParameters.Count; count++)
			{
				int index = count;
				LeanTween.cancel (rotationParameters [index].uiElement);
				ResetRotation (rotationParameters [index]);
			}
		}

		/// <summary>
		/// The element is shown only when the tween starts, after the delay, which matches the hide
		/// in ResetPosition.
		/// </summary>
		private void StartPositionAnimation (PositionAnimationParameters uiAnimationsParameter)
		{
			 LeanTween.moveLocal (uiAnimationsParameter.uiElement, uiAnimationsParameter.destinationPosition,uiAnimationsParameter.positionAnimationTime).setEase (uiAnimationsParameter.positionTweenType).setOnStart(()=>
			{
				uiAnimationsParameter.uiElement.SetActive(true);
			});
		}

		private void ResetPosition (PositionAnimationParameters uiAnimationsParameter)
		{
			uiAnimationsParameter.uiElement.transform.localPosition = uiAnimationsParameter.currentPosition;
			uiAnimationsParameter.uiElement.SetActive (false);
		}

		/// <summary>
		/// It is public and has no gate, so calling it directly starts the rotation at once.
		/// </summary>
		public void StartRotationAnimation (RotationAnimationParameters uiAnimationsParameter)
		{			
			LeanTween.rotateLocal (uiAnimationsParameter.uiElement, uiAnimationsParameter.destinationRotation, uiAnimationsParameter.rotationAnimationTime).setEase (uiAnimationsParameter.rotationTweenType);
		}

		public void ResetRotation (RotationAnimationParameters uiAnimationsParameter)
		{
			uiAnimationsParameter.uiElement.transform.localEulerAngles = uiAnimationsParameter.currentRotation;
		}
	}
}
