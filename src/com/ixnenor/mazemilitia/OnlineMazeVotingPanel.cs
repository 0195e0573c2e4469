/*
 * Holds the per-maze vote labels. Through MazeName, it turns a chosen maze name into the game's
 * maze key and pushes it to the room properties.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Photon;
using Ixnenor.MazeMilitia.Gameplaycode;

namespace com.ixnenor.mazemilitia
{
public class OnlineMazeVotingPanel : PunBehaviour {

	[Header("VotingText")]
	public Text canyonVoteText;
	public Text forestVoteText;
	public Text desertVoteText;
	public Text industryVoteText;
	public Text snowVoteText;
	public Text militaryText;
	public Text arabicText;
	public Text warehouseText;

    public RectTransform scrollrect;

    string _mazeName;

	/// <summary>
	/// Lower-cases the name, capitalises the first letter and appends "Maze": "DESERT" becomes
	/// "DesertMaze". A null or empty value is stored but changes nothing else.
	/// </summary>
	public string MazeName
	{
		get { return _mazeName; }
		set {
			_mazeName = value;
			if (!string.IsNullOrEmpty(_mazeName))
			{
				string testVariable = string.Empty;

				var charArray = _mazeName.ToLower ().ToCharArray();
				charArray[0] = char.ToUpper(charArray[0]);

				testVariable = new string(charArray);
				testVariable = testVariable + "Maze";

				GameManager.Instance.Mazename = testVariable;
				NetworkManager.Instance.SetRoomProperties();
			}

		}
	}
}
}
