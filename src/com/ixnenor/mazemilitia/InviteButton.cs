/*
 * Shows the pending request count in a label, refreshed every second after a half-second delay,
 * and shakes the label while the count is above zero.
 */
using UnityEngine;
using UnityEngine.UI;

namespace com.ixnenor.mazemilitia{
	public class InviteButton : MonoBehaviour {
	
		public Text requestText;

		void OnEnable () {		
			if(this.gameObject.activeInHierarchy)
			{
				InvokeRepeating("SetRequestText", 0.5f, 1.0f);
			}
		}
		
		void SetRequestText()
		{
			requestText.text = "" + FBAppRequestReader.Instance.TotalRequestCounter;

			if (FBAppRequestReader.Instance.TotalRequestCounter > 0)
			{
				requestText.GetComponent<torrelio.ui.mazemilitia.ShakingAnimation>().enabled = true;
			}
			else
			{
				requestText.GetComponent<torrelio.ui.mazemilitia.ShakingAnimation>().enabled = false;
			}
		}
	}
}
