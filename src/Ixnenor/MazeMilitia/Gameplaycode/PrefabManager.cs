/*
 * Loads the single player prefab from Resources under "PlayerPrefab" and reshapes its components
 * for the requested play mode before handing it out. Each Get*PlayerPrefab call loads the prefab
 * if needed, strips every listed LAN, online and offline component, adds the chosen mode's set and
 * sets IsAI on the participant components. Four mode flags record which setup the prefab has now,
 * so asking for the same mode again returns at once. Preparing another mode resets them. All
 * callers share the one _player object, so preparing a new mode changes the prefab that earlier
 * callers received.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using Photon;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
public class PrefabManager : MonoBehaviour {

	public static PrefabManager Instance;
	public LobbyPlayerInGame lobbyPlayerInGame;
	[HideInInspector]
	public PlayerManager _player;
	private bool _lanPrefabLoaded = false;
	private bool _onlinePrefabLoaded = false;
	public bool playerPrefabLoaded = false;
	private bool _offlinePrefabLoaded = false;
	private bool _aiPrefabLoaded=false;
	private bool playerLoadingAsync = false;

	/// <summary>
	/// NetworkIdentity comes first, so it is present before the UNet behaviours are added and
	/// before AttachLanScripts reads it.
	/// </summary>
	public List<Type> lanAttachableScripts = new List<Type> {
		typeof(NetworkIdentity),
		typeof (PlayerManagerUnet), typeof (TransformSyncUnet), typeof (BasicLauncherShooterUnet), typeof (WeaponManagerUnet),
		typeof (PlayerAnimationControllerUnet), typeof (PlayerHealthUnet), typeof (PlayerIdUnet),
		typeof (PropackEffectorUnet), typeof(PlayerConfigUnet) };
	/// <summary>
	/// GetComponents with a base type also returns derived components, so NetworkBehaviour covers
	/// every UNet behaviour on the prefab. It is listed before NetworkIdentity, which those
	/// behaviours require, so they are destroyed first.
	/// </summary>
	public List<Type> lanRemovableScripts = new List<Type> {
		typeof (NetworkBehaviour),
		typeof(NetworkIdentity) };
	public List<Type> onlineAttachableScripts = new List<Type> {
		typeof (PhotonView),
		typeof (PlayerManagerPhoton), typeof (TransformSyncPhoton), typeof (BasicLauncherShooterPhoton), typeof (WeaponManagerPhoton),
		typeof (PlayerAnimationControllerPhoton), typeof (PlayerHealthPhoton), typeof (PlayerIdPhoton),
		typeof (PropackEffectorPhoton), typeof(PlayerConfigPhoton) };
	/// <summary>
	/// Same pattern for Photon: PunBehaviour matches its subclasses and is removed ahead of
	/// PhotonView.
	/// </summary>
	public List<Type> onlineRemovableScripts = new List<Type> {
		typeof (PunBehaviour),
		typeof (PhotonView) };
	public List<Type> offlineScripts = new List<Type> {
		typeof (PlayerInitializer), typeof (LaserEnabler) };



	public PlayerManager GetAIPlayerPrefab()
	{
		LoadPlayerPrefab ();
		GetAIPlayerReady ();
		return _player;
	}

	public PlayerManager GetLanPlayerPrefab()
	{
		LoadPlayerPrefab ();
		GetLanPlayerReady ();
		return _player;
	}

	public PlayerManager GetOnlinePlayerPrefab()
	{
		LoadPlayerPrefab ();
		GetOnlinePlayerReady ();
		return _player;
	}

	public PlayerManager GetOfflinePlayerPrefab()
	{
		LoadPlayerPrefab ();
		GetOfflinePlayerReady ();
		return _player;
	}

	/// <summary>
	/// Does nothing while an async load is running, so a getter called in that window can get a
	/// null _player; the attach, remove and IsAI steps all skip a null player.
	/// </summary>
	public void LoadPlayerPrefab()
	{
		if (!playerPrefabLoaded && !playerLoadingAsync) 
		{
			_player = (PlayerManager)Resources.Load ("PlayerPrefab", typeof(PlayerManager));
			playerPrefabLoaded = true;
		}
	}

	public void LoadPlayerPrefabAsync()
	{
		if (!playerPrefabLoaded && !playerLoadingAsync) 
		{
			StartCoroutine(PrefabLoader("PlayerPrefab"));
		}
	}

	private void RunAction(Action<PlayerManager> action, PlayerManager player)
	{
		if (action != null)
		{
			action(player);
		}
	}

	#region AttachScriptsFuncs
	private void AttachLanScripts()
	{
		if (_player != null) 
		{
			for (int i = 0; i < lanAttachableScripts.Count; i++) {
				_player.gameObject.AddComponent (lanAttachableScripts [i]);
			}

			// Relies on NetworkIdentity being in lanAttachableScripts; otherwise GetComponent
			// returns null here.
			_player.GetComponent<NetworkIdentity> ().localPlayerAuthority = true;
		}
	}

	private void AttachOnlineScripts()
	{
		if (_player != null) 
		{
			for (int i = 0; i < onlineAttachableScripts.Count; i++) {
				_player.gameObject.AddComponent (onlineAttachableScripts [i]);
			}

			PhotonView currPhotView = _player.GetComponent<PhotonView> ();
			if (currPhotView) {
				// The view sends unreliably and observes TransformSyncPhoton, which the loop above
				// has just added.
				currPhotView.synchronization = ViewSynchronization.Unreliable;
				currPhotView.ObservedComponents.Add (_player.GetComponent<TransformSyncPhoton> ());

			}
		}
	}

	private void AttachOfflineScripts()
	{
		if (_player != null)
		{
			for (int i = 0; i < offlineScripts.Count; i++) {
				_player.gameObject.AddComponent (offlineScripts [i]);
			}
			PlayerInitializer currPlayerInit = _player.GetComponent<PlayerInitializer> ();
			if (currPlayerInit != null) {
				currPlayerInit.player = _player;
			}
		}
	}

	private void SetAIVariablesInScripts(bool isAi = false)
	{
		if (_player != null)
		{
			// The result is cast with as, so anything other than a List leaves IsAI untouched.
			List<IPlayerParticipant> playerParticipants = InterfaceHelper.GetInterfaceComponents<IPlayerParticipant> (_player, false) as List<IPlayerParticipant>;
			if (playerParticipants != null) {
				for (int i = 0; i < playerParticipants.Count; i++) {
					if (playerParticipants [i] != null) {
						playerParticipants [i].IsAI = isAi;
					}
				}
			}


		}
	}
	#endregion

	#region Remove Script Funcs
	private void RemoveLanScripts()
	{
		if (_player != null) 
		{
			for (int i = 0; i < lanRemovableScripts.Count; i++) 
			{
				Component[] tempScripts = _player.gameObject.GetComponents (lanRemovableScripts [i]);
				for (int k = 0; k < tempScripts.Length; k++) {
					// The second argument allows destroying assets, which is needed because
					// _player is the loaded prefab asset rather than a scene instance.
					DestroyImmediate (tempScripts[k] , true);
				}
			}
		}
	}

	private void RemoveOnlineScripts()
	{
		if (_player != null) 
		{
			for (int i = 0; i < onlineRemovableScripts.Count; i++) 
			{
				Component[] tempScripts = _player.gameObject.GetComponents (onlineRemovableScripts [i]);
				for (int k = 0; k < tempScripts.Length; k++) {
					DestroyImmediate (tempScripts[k] , true);
				}
			}
		}
	}

	private void RemoveOfflineScripts()
	{
		if (_player != null) 
		{
			for (int i = 0; i < offlineScripts.Count; i++) 
			{
				Component[] tempScripts = _player.gameObject.GetComponents (offlineScripts [i]);
				for (int k = 0; k < tempScripts.Length; k++) {
					DestroyImmediate (tempScripts[k] , true);
				}
			}
		}
	}

	#endregion

	private void GetLanPlayerReady()
	{
		if (_player == null || _lanPrefabLoaded)
			return;

		// Components of every mode are removed first, whichever mode was active, so two modes'
		// components never sit on the prefab together.
		RemoveLanScripts ();
		RemoveOnlineScripts ();
		RemoveOfflineScripts ();
		AttachLanScripts ();
		SetAIVariablesInScripts (false);

		_lanPrefabLoaded = true;
		_onlinePrefabLoaded = false;
		_offlinePrefabLoaded = false;
		_aiPrefabLoaded = false;
	}

	private void GetOnlinePlayerReady()
	{
		if (_player == null || _onlinePrefabLoaded)
			return;

		RemoveLanScripts ();
		RemoveOnlineScripts ();
		RemoveOfflineScripts ();
		AttachOnlineScripts ();
		SetAIVariablesInScripts (false);

		_lanPrefabLoaded = false;
		_onlinePrefabLoaded = true;
		_offlinePrefabLoaded = false;
		_aiPrefabLoaded = false;
	}

	private void GetOfflinePlayerReady()
	{
		if (_player == null || _offlinePrefabLoaded)
			return;

		RemoveLanScripts ();
		RemoveOnlineScripts ();
		RemoveOfflineScripts ();
		AttachOfflineScripts ();
		SetAIVariablesInScripts (false);

		_lanPrefabLoaded = false;
		_onlinePrefabLoaded = false;
		_offlinePrefabLoaded = true;
		_aiPrefabLoaded = false;
	}

	private void GetAIPlayerReady()
	{
		if (_player == null || _aiPrefabLoaded)
			return;
		// AI play builds on the offline setup, which clears IsAI, and then turns IsAI on; the
		// offline flag is cleared so a later offline request rebuilds the offline setup.
		GetOfflinePlayerReady ();
		SetAIVariablesInScripts (true);
		_lanPrefabLoaded = false;
		_onlinePrefabLoaded = false;
		_offlinePrefabLoaded = false;
		_aiPrefabLoaded = true;
	}


	void Awake()
	{
		Utility.InitializeSingleton<PrefabManager> (ref Instance, this, true);
	}

	void Start () {
	}

	private IEnumerator PrefabLoader( string name, Action<PlayerManager> action = null)
	{
		playerLoadingAsync = true;
		PlayerManager player = null;
		ResourceRequest request = Resources.LoadAsync<PlayerManager> (name);
		// Yields twice per check, so completion is noticed up to two frames late.
		while (!request.isDone) 
		{
			yield return null;
			yield return null;
		}
		_player = request.asset as PlayerManager;
		playerPrefabLoaded = true;
		playerLoadingAsync = false;
		RunAction( action,  player);
	}
}
}
