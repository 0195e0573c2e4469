/*
 * Collects each game player created from the lobby together with its lobby name, then copies the
 * names onto the players' PlayerId in one pass. The pass starts when the number of arrivals equals
 * totalReadyplayer, or after the first arrival's timeout coroutine waits LobbyManager's configured
 * number of seconds. Loading LobbyScene clears the lists and counters for the next match.
 */
using System;
using System.Collections.Generic;
using MovementEffects;
using Prototype.NetworkLobby;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using Ixnenor.MazeMilitia.Gameplaycode;

public class PlayerLobbyHook : LobbyHook
{
	public int count;
	bool _initializationCalled;
	CoroutineHandle timeOutCoroutine;
	List<PlayerId> players = new List<PlayerId> ();
	List<string> playerNames = new List<string> ();

	void Start ()
	{
		SceneManager.sceneLoaded += SceneLoaded;
	}

	void OnDestroy ()
	{
		SceneManager.sceneLoaded -= SceneLoaded;
	}

	void SceneLoaded (Scene scene , LoadSceneMode mode)
	{
		if (scene.name == "LobbyScene") {
			players.Clear ();
			playerNames.Clear ();
			count = 0;
			totalReadyplayer = 0;
			_initializationCalled = false;
		}
	}

	/// <summary>
	/// Kills the timeout first so the pass cannot start twice, waits two seconds, then assigns the
	/// names one per yield. players and playerNames line up index for index because they are only
	/// appended together.
	/// </summary>
	IEnumerator<float> CallInitialization ()
	{
		Timing.KillCoroutines(timeOutCoroutine);
		_initializationCalled = true;
		yield return Timing.WaitForSeconds (2f);
		for (int i = 0; i < players.Count; i++) {
			players[i].PlayerName = playerNames[i];
			yield return 0;
		}
		_initializationCalled = false;
	}

	IEnumerator<float> InitializationTimeout ()
	{
		for (int i = 0; i < LobbyManager.s_Singleton.timeOutForInitializationMessage; i++) {
			yield return Timing.WaitForSeconds (1f);
		}
		// The flag is true only while CallInitialization runs, so a pass already under way is not
		// started again.
		if (!_initializationCalled) {
			DebugHelper.Log ("Calling initialization after timeout");
			Timing.RunCoroutine (CallInitialization ());
		}
	}

	public override void OnLobbyServerSceneLoadedForPlayer (NetworkManager manager , GameObject lobbyPlayer , GameObject gamePlayer)
	{
		DebugHelper.Log ("New Player in lobbyHook");
		if (lobbyPlayer == null) {
			return;
		}
		if (count == 0) {
			timeOutCoroutine = Timing.RunCoroutine(InitializationTimeout());
		}
		count++;

		var lobbyPlayerScript = lobbyPlayer.GetComponent<LobbyPlayer> ();
		var gamePlayerScript = gamePlayer.GetComponent<PlayerManager> ();
		players.Add (gamePlayerScript.playerId);
		playerNames.Add (lobbyPlayerScript.playerName);
		gamePlayerScript.name = gamePlayerScript.playerId.PlayerName;
		DebugHelper.Log ("List Of Players in lobbyHook :" + players.Count);

		if (count == totalReadyplayer) {
			Timing.RunCoroutine (CallInitialization ());
		}
	}
}
