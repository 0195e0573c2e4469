using UnityEngine;
using Ixnenor.MazeMilitia.Gameplaycode;
using UnityEngine.UI;

namespace torrelio.ui.mazemilitia
{
	/// <summary>
	/// This class is responsible for starting the Shaking Animation for the RectTransform.
	/// </summary>
	public class ShakingAnimation : MonoBehaviour
	{
		public RectTransform shakeObject;

		public float shakingSpeed = 0.5f;
		public int shakingDelay = 4;
		public int shakCount = 3;

		public Vector3 destinationValue;
		public Vector3 startValue;

		public LTDescr shakSLTDescr;
		public LTDescr shakRLTDescr;

		/// <summary>
		/// This method will be called when game object is active and it will initiate the animation.
		/// </summary>
		void OnEnable ()
		{
			StartShaking (0);
		}

		/// <summary>
		/// This will call when game object is deactive.
		/// </summary>
		void OnDisable ()
		{
			if (shakSLTDescr != null) 
			{
				LeanTween.cancel (shakSLTDescr.uniqueId);
				shakSLTDescr = null;
			}

			if (shakRLTDescr != null) 
			{
				LeanTween.cancel (shakRLTDescr.uniqueId);
				shakRLTDescr = null;
			}

			shakeObject.transform.localRotation = Quaternion.Euler (startValue);
		}

		/// <summary>
		/// This method will start the shaking its will give a shaking effect.
		/// </summary>
		public void StartShaking (int delay)
		{
			shakSLTDescr = LeanTween.rotateLocal (shakeObject.gameObject, destinationValue, shakingSpeed).setDelay(delay).setOnStart(()=>
			{
				shakeObject.transform.localRotation = Quaternion.Euler (startValue);
			}).setEase (LeanTweenType.easeInElastic).setLoopPingPong (shakCount).setOnComplete (() =>
			{
				shakSLTDescr = null;
				shakeObject.transform.localRotation = Quaternion.Euler (0, 0, 0);
				StartShaking (shakingDelay);
			});
		}
	}
}
