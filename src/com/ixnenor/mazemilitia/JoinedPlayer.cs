/*
 * A player-list row that writes the rank, formatted like " 3.", into its first child Text and the
 * name into its second.
 */
using UnityEngine;
using UnityEngine.UI;

namespace com.ixnenor.mazemilitia{
	public class JoinedPlayer : MonoBehaviour {

		public PhotonPlayer Player;
		public string rankNo;
		public string name;

		public void SetData(){
			transform.GetChild (0).GetComponent<Text> ().text = " "+rankNo+".";
			transform.GetChild (1).GetComponent<Text> ().text = name;
		}

		private void SetNumber( int number){
			rankNo = number.ToString();
		}
	}
}
