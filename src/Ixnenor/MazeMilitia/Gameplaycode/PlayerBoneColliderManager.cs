/*
 * Moves a player's bone colliders between physics layers as the player dies, respawns or the game
 * restarts. Initialization puts every bone collider on the Player layer, and death moves them to
 * DeadBody at once. Respawn and restart schedule a restore through InvokeActionCancelEnabled with
 * a one-second argument: the local player goes back to Player and any other player to Body. The
 * restart handler is subscribed two seconds after Start and removed in OnDestroy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
	public class PlayerBoneColliderManager : MonoBehaviour
	{
		public PlayerManager player;
		public List<Collider> boneColliders = new List<Collider> ();

		public void Initialization ()
		{
			int _localPlayerBodyLayer = LayerMask.NameToLayer ("Player");
			
			for (int i = 0; i < boneColliders.Count; i++) {
				boneColliders [i].gameObject.SetLayer (_localPlayerBodyLayer);
			}
		}

		public void OnPlayerDied ()
		{
			DisableColldiers ();
		}

		public void OnPlayerRespawned ()
		{
			this.InvokeActionCancelEnabled (EnableColliders, 1f);
		} 

		public void OnGameRestart ()
		{
			this.InvokeActionCancelEnabled (EnableColliders, 1f);
		} 

		void EnableColliders ()
		{
			int _localPlayerBodyLayer = LayerMask.NameToLayer (player.playerId.IsLocalPlayer () ? "Player" : "Body");
			for (int i = 0; i < boneColliders.Count; i++) {
				boneColliders [i].gameObject.SetLayer (_localPlayerBodyLayer);
			}
		}

		void DisableColldiers ()
		{
			int deadBodyLayer = LayerMask.NameToLayer ("DeadBody");
			for (int i = 0; i < boneColliders.Count; i++) {
				boneColliders [i].gameObject.SetLayer (deadBodyLayer);
			}
		}

		IEnumerator Start ()
		{
			yield return new WaitForSeconds (2f);
			GameManager.gameRestart += OnGameRestart;
		}

		void OnDestroy ()
		{
			GameManager.gameRestart -= OnGameRestart;
		}
	}
}
