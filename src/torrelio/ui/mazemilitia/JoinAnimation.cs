using Ixnenor.MazeMilitia.Gameplaycode;
using UnityEngine;
using UnityEngine.UI;

namespace torrelio.ui.mazemilitia
{
	/// <summary>
	/// This class is responsible for starting the Glow Animation of AssosiatedItems in simple word its a task.
	/// </summary>
	public class JoinAnimation : MonoBehaviour
	{
		public Image Glowimage;

		public string spritePath = "UI/Glow";

		public float destinationValue = 195f;
		public float startValue = -195f;
		public float glowMovementDelay = 0;
		public float glowMovementTime = 5f;

		public bool looping = true;


		private bool glowMovementStart;

		private LTDescr _moveglowdestinationLTDescr;
		private LTDescr _moveglowstartpointLTDescr;

		/// <summary>
		/// This method will be called when game object is active and it will initiate the animation.
		/// </summary>
		void OnEnable ()
		{
			Glowimage = GetComponent<Image>();
			MainMenuManager.Instance.LoadSprite(Glowimage, ""+ spritePath);
			Glowimage.rectTransform.pivot = new Vector2 (0.5f, 0.5f);
			glowMovementStart = true;
			MoveGlowDestination ();
		}
		/// <summary>
		/// This will call when game object is deactive.
		/// </summary>
		void OnDisable ()
		{
			Glowimage.transform.localPosition = new Vector3 (destinationValue, -28.5f, 0);

			glowMovementStart = false;
			if (_moveglowdestinationLTDescr != null)
				LeanTween.cancel (_moveglowdestinationLTDescr.uniqueId);

			if (_moveglowstartpointLTDescr != null)
				LeanTween.cancel (_moveglowstartpointLTDescr.uniqueId);

			MainMenuManager.Instance.UnloadResourceImage(Glowimage);
				
		}

		/// <summary>
		/// This will move from start point to end point.
		/// </summary>
		void MoveGlowDestination ()
		{
			if (glowMovementStart)
			{
				_moveglowdestinationLTDescr = LeanTween.moveLocalX (Glowimage.gameObject, destinationValue, glowMovementTime).setEase (LeanTweenType.linear).setOnComplete (() =>
				{
					Glowimage.transform.localScale = new Vector3(-1, 1, 1);
					this.InvokeAction (MoveGlowStartPoint, glowMovementDelay);
					_moveglowdestinationLTDescr = null;
				});
			}
		}

		/// <summary>
		/// This will move from end point to start point.
		/// </summary>
		void MoveGlowStartPoint ()
		{
			if (glowMovementStart)
			{
				_moveglowstartpointLTDescr = LeanTween.moveLocalX (Glowimage.gameObject, startValue, glowMovementTime).setEase (LeanTweenType.linear).setOnComplete (() =>
				{
					if (looping)
					{
						Glowimage.transform.localScale = new Vector3(1, 1, 1);
						this.InvokeAction (MoveGlowDestination, glowMovementDelay);
						_moveglowstartpointLTDescr = null;
					}
				});
			}
		}
	}
}
