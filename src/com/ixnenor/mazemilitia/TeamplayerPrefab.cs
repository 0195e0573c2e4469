/*
 * Copies playername into playerNameText when SetData is called, so the field must be set first.
 */
using UnityEngine;
using UnityEngine.UI;

namespace com.ixnenor.mazemilitia{
	public class TeamplayerPrefab : MonoBehaviour {
		
		public Text playerNameText;
		public string playername;
		public void SetData(){
			playerNameText.text = playername;
		}
	}
}
