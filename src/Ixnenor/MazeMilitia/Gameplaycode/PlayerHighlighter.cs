/*
 * Shows a separate highlighter object over remote players when they die, and adds ObjectFader
 * components to the player's renderers after a respawn or restart. Start hides the highlighter and
 * hooks the player's died and respawned events. Two seconds later it subscribes to the game
 * restart event if a GameManager instance exists. OnDestroy removes these handlers.
 */
using Ixnenor.MazeMilitia.Gameplaycode;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
	public class PlayerHighlighter : MonoBehaviour
	{

		public GameObject highlighter;
		public Material meshHighlighter;
		public PlayerManager player;
		int _layerOfHighlighter;

		void OnPlayerDied ()
		{
			EnableHighlighter (true);
		}

		void OnPlayerRespawned ()
		{
			EnableHighlighter (false);
			// The highlighter is hidden at once, while the fader setup is scheduled through
			// InvokeActionCancelEnabled with 0.7 seconds.
			this.InvokeActionCancelEnabled (AddHighlighterToPlayer, 0.7f);
		}


		void OnGameRestart ()
		{
			EnableHighlighter (false);
			this.InvokeActionCancelEnabled (AddHighlighterToPlayer, 0.7f);
		}

		public void PlayerBuyTime ()
		{
			AddHighlighterToPlayer ();

		}

		private void EnableHighlighter (bool isEnable)
		{
			// Only non-local players get the highlighter, and a missing one is skipped; when it is
			// shown, it is moved to this player's current position.
			if (!player.playerId.IsLocalPlayer ()) {
				if (highlighter) {
					highlighter.gameObject.SetActive (isEnable);
					if (isEnable) {
						highlighter.transform.position = transform.position;
					}
				}
			}
		}

		public void AddHighlighterToPlayer ()
		{
			// Each call adds a new ObjectFader to every mesh and skinned mesh renderer below this
			// object, so every respawn, restart or buy-time call adds another set rather than
			// reusing the earlier ones.
			var _meshRenderers = GetComponentsInChildren<MeshRenderer> ();
			for (int i = 0; i < _meshRenderers.Length; i++) {
				ObjectFader _objectFader = _meshRenderers [i].gameObject.AddComponent<ObjectFader> ();
				_objectFader.highlighterMaterial = meshHighlighter;
				_objectFader.myRenderer = _meshRenderers [i];
				_objectFader.OnStart ();
			}
			
			var _skinnedMeshRenderers = GetComponentsInChildren<SkinnedMeshRenderer> ();
 
			for (int i = 0; i < _skinnedMeshRenderers.Length; i++) {
				ObjectFader _objectFader = _skinnedMeshRenderers [i].gameObject.AddComponent<ObjectFader> ();
				_objectFader.highlighterMaterial = meshHighlighter;
				_objectFader.myRenderer = _skinnedMeshRenderers [i];
				_objectFader.OnStart ();
			}

		}

		IEnumerator Start ()
		{
			if (highlighter) {
				highlighter.gameObject.SetLayer (_layerOfHighlighter, recursive: true);
				highlighter.gameObject.SetActive (false);
			}

			if (player) {
				player.playerDied += OnPlayerDied;

				player.playerRespawned += OnPlayerRespawned;

				player.playerId.startInitialization += RegisterOnGameRestart;

			}
			yield return new WaitForSeconds (2f);
			if (GameManager.Instance) {
				GameManager.gameRestart += OnGameRestart;

			}
		}

		void RegisterOnGameRestart ()
		{
		}

		void OnDestroy ()
		{
			GameManager.gameRestart -= OnGameRestart;

			if (player) {
				player.playerId.startInitialization -= RegisterOnGameRestart;
				player.playerDied -= OnPlayerDied;
				player.playerRespawned -= OnPlayerRespawned;
			}
		}

	}
}
