using Ixnenor.MazeMilitia.Gameplaycode;
using UnityEngine;

namespace torrelio.ui.mazemilitia
{
	/// <summary>
	/// This class is responsible for starting the Scaling Animation of AssosiatedItems in simple word its a task.
	/// </summary>
	public class ScaliingAnimation : MonoBehaviour 
	{
		public GameObject objects;

		public bool isLoopScalling = true;
		public bool isMinToMax = true;

		public float maxScalValue = 0;
		public float minScaleValue = 0;
		public float scallingTime = 0;
		public float delayScalling = 0;

		public LeanTweenType tweenType = LeanTweenType.easeOutSine;

		private bool scalingAllowed;

		private LTDescr _scallingLTDescri;
		private LTDescr _scalling1LTDescri;


		/// <summary>
		/// This method will be called when game object is active and it will initiate the animation.
		/// </summary>
		void OnEnable ()
		{
			objects = this.gameObject;
			scalingAllowed = true;

			if (isMinToMax)
			{
				this.objects.transform.localScale = Vector3.one * minScaleValue;
				MinToMaxScale ();
			}
			else
			{
				this.objects.transform.localScale = Vector3.one * maxScalValue;
				MaxToMinScale ();
			}
		}

		/// <summary>
		/// This will call when game object is deactive.
		/// </summary>
		void OnDisable ()
		{
			if (isMinToMax)
			{
				this.objects.transform.localScale = Vector3.one * minScaleValue;
			}
			else
			{
				this.objects.transform.localScale = Vector3.one * maxScalValue;
			}

			scalingAllowed = false;

			if (_scallingLTDescri != null)
			{
				LeanTween.cancel (_scallingLTDescri.uniqueId);
				_scallingLTDescri = null;
			}
			if (_scalling1LTDescri != null)
			{
				LeanTween.cancel (_scalling1LTDescri.uniqueId);
				_scalling1LTDescri = null;
			}
		}

		/// <summary>
		/// This is the scaling from min to Max
		/// </summary>
		public void MinToMaxScale ()
		{
			_scallingLTDescri = LeanTween.scale (this.objects, Vector3.one * maxScalValue, scallingTime).setEase (tweenType).setOnComplete (() =>
			{
				if (scalingAllowed && isLoopScalling)
				{
					this.InvokeAction (MaxToMinScale, delayScalling);
				}
				_scallingLTDescri = null;
			});								
		}

		/// <summary>
		/// This is the scaling from Max to Min.
		/// </summary>
		public void MaxToMinScale ()
		{
			_scalling1LTDescri = LeanTween.scale (this.objects, Vector3.one * minScaleValue, scallingTime).setEase (tweenType).setOnComplete (() =>
			{
				if (scalingAllowed && isLoopScalling)
				{
					this.InvokeAction (MinToMaxScale, delayScalling);
				}
				_scalling1LTDescri = null;
			});
		}
	}
}
