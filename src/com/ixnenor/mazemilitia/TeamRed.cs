/*
 * Same behavior as TeamBlue: membership comes from each player's team property matching Teamname,
 * and the score sums the members' score properties.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace com.ixnenor.mazemilitia{

	public class TeamRed : ITeam {

		private string _teamname;
		private int _score;
		private List<PhotonPlayer> _teamplayer = new List<PhotonPlayer> ();

		#region Porperties
		public string Teamname {
			get {
				return _teamname;
			}
			set {
				_teamname = value;
			}
		}
		
		public int Score {
			get {
				return _score;
			}
			set {
				_score = value;
			}
		}
		
		public List<PhotonPlayer> TeamPlayer {
			get {
				return _teamplayer;
			}
			set {
				_teamplayer = value;
			}
		}
		#endregion

		public TeamRed(string _teamname){
			Teamname = _teamname;	
			DebugHelper.Log ("TeamName Setup...@@#@#@"+Teamname);
		}

		#region Public Method
		/// <summary>
		/// Resets Score, then sums the members' score values parsed from their text, skipping
		/// players without the key; for example, scores 3, 4 and 10 give 17.
		/// </summary>
		public int GetTeamScore(){
			Score = 0;
			for (int i=0; i<TeamPlayer.Count; i++) {
				if (TeamPlayer[i].customProperties.ContainsKey ("score")) {
					string s = TeamPlayer [i].customProperties ["score"].ToString ();
					Score += int.Parse (s);
				}
			}

			return Score;
		}

		/// <summary>
		/// Scans NetworkManager's player list and appends matches not already present. It never
		/// removes anyone, so calling it again after players leave keeps them in the list.
		/// </summary>
		public void SetTeamPlayer(){
			PhotonPlayer[] _allPlayer = NetworkManager.Instance.GetPlayerList ();
			for (int i=0; i<_allPlayer.Length; i++) {
				ExitGames.Client.Photon.Hashtable _customProp = _allPlayer[i].customProperties;
				if (_customProp.ContainsKey("team")) {
					if (Teamname == _customProp["team"].ToString ()){
						if (!TeamPlayer.Contains(_allPlayer[i])){
							TeamPlayer.Add (_allPlayer[i]);
						}
					}
				}
			}
		}
		#endregion
	}
}
