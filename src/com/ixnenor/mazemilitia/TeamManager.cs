/*
 * Holds the current team and forwards score and membership calls to it, returning 0 for the score
 * when no team is set.
 */
using UnityEngine;

namespace com.ixnenor.mazemilitia{
	public class TeamManager : MonoBehaviour {

		public static TeamManager Instance;
		private ITeam _team;
	
		#region Properties
		public ITeam Team {
			get {
				return _team;
			}
			set {
				_team = value;
			}
		}
		#endregion

		void Awake()
		{
			if (Instance == null) {
				Instance = this;
			}
		}
		
		public int GetTeamScore(){
			if (Team!=null) {
				return Team.GetTeamScore ();
			} else {
				return 0;
			}
		}
		
		public void SetTeamPlayers(){
			if (Team!=null) {
				Team.SetTeamPlayer ();
			}
		}
	}
}
