/*
 * Wires a player's components to one another and to the game's singletons through C# events, and
 * removes those links again. RegisterEvent picks a local or remote strategy object, lets it add
 * its own subscriptions, then adds the subscriptions shared by every player. UnRegisterEvent
 * reverses both through the same strategy object. GameManager subscriptions wait in a MEC
 * coroutine until that singleton exists, while deregistration removes them at once if it exists.
 * The strategy object is the only state carried between the two calls.
 */
using UnityEngine;
using System.Collections;
using torrelio.ui.mazemilitia;
using MovementEffects;
using System.Collections.Generic;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
	public class EventRegister : MonoBehaviour
	{
		#region Member Field
		/// <summary>
		/// Strategy chosen on the first RegisterEvent call; it is null until then, and
		/// UnRegisterEvent does nothing while it is null.
		/// </summary>
		IEventRegister eventRegisterBehaviour;
		public Transform myTransform;
		public PlayerManager playerManager;
		public TransformSync transformSync;

		#endregion
		public void RegisterEvent (bool isLocalPlayer)
		{
			if (isLocalPlayer) {
				// Created only once: a later call reuses the existing strategy even if
				// isLocalPlayer differs from the first call.
				if (eventRegisterBehaviour == null) {
					eventRegisterBehaviour = new LocalPlayerEventRegister ();
				}
			} else {
				if (eventRegisterBehaviour == null) {
					eventRegisterBehaviour = new ClientPlayerEventRegister ();
				}
			}
			// The strategy's subscriptions are added before the shared ones. Calling RegisterEvent
			// twice adds each handler twice, since delegate += does not check for duplicates.
			eventRegisterBehaviour.RegisterEvent (this);
			CommonRegistration ();
		}

		public void UnRegisterEvent ()
		{
			if (eventRegisterBehaviour!=null) {
				eventRegisterBehaviour.UnRegisterEvent (this);
				CommonDeregistration ();
			}
		}

		void CommonRegistration ()
		{
			playerManager.playerDied += playerManager.animationController.OnPlayerDied;
			playerManager.playerDied += playerManager.weaponManager.OnPlayerDied;
			playerManager.playerDied += playerManager.playerId.OnPlayerDied;
			playerManager.playerDied += playerManager.playerHealth.OnPlayerDied;
			playerManager.playerDied += playerManager.fpsController.OnPlayerDied;
			playerManager.playerDied += playerManager.playerBoneColliderManager.OnPlayerDied;
			playerManager.playerRespawned += playerManager.playerBoneColliderManager.OnPlayerRespawned;
			
			// The dead-entry panels are hooked only if the menu singleton exists when registration
			// runs.
			if (MainMenuManager.Instance) {
				playerManager.onePlayerDied += MainMenuManager.Instance.inGamePlayui.deadInformationPanel.AddDeadEntry;
				playerManager.onePlayerDied += MainMenuManager.Instance.inGameRespawn.deadInformationPanelRespawn.AddDeadEntry;
			}
			playerManager.playerViewManager.playerViewChanged += playerManager.weaponManager.OnPlayerViewChanged;

			playerManager.playerRespawned += playerManager.fpsController.OnPlayerRespawn;
			playerManager.playerRespawned += playerManager.animationController.OnPlayerSpawned;
			playerManager.playerRespawned += playerManager.playerHealth.OnPlayerSpawned;
			playerManager.playerRespawned += playerManager.playerId.OnPlayerSpawned;
			playerManager.playerRespawned += playerManager.weaponManager.OnPlayerSpawned;

			playerManager.playerId.fbIdSet += FBProfilePicture.GetProfilePicture;
			// GameManager may not exist yet, so its events are hooked from a coroutine; CancelWith
			// ties the coroutine to this GameObject.
			Timing.RunCoroutine (RegisterGameManagerEvents ().CancelWith (gameObject));
		}

		IEnumerator<float> RegisterGameManagerEvents () 
		{
			// Polls until the singleton appears, yielding twice per check.
			while (GameManager.Instance == null) {
				yield return 0f;
				yield return 0f;
			}
			if (GameManager.Instance) {
				GameManager.Instance.roundLimitReached += playerManager.OnRoundLimitReached;
				GameManager.Instance.roundLimitReached += playerManager.weaponManager.OnRoundLimitReached;
				GameManager.Instance.freezeTimeStart += GetComponent<PlayerHighlighter>().AddHighlighterToPlayer;
				// Only AI players receive freezeTimePassed here.
				if (playerManager.IsAI) {
					GameManager.Instance.freezeTimePassed += playerManager.OnFreezeTimePassed;
				}
			}
		}

		void CommonDeregistration ()
		{
			playerManager.playerDied -= playerManager.animationController.OnPlayerDied;
			playerManager.playerDied -= playerManager.weaponManager.OnPlayerDied;
			playerManager.playerDied -= playerManager.playerId.OnPlayerDied;
			playerManager.playerDied -= playerManager.playerHealth.OnPlayerDied;
			playerManager.playerDied -= playerManager.fpsController.OnPlayerDied;
			playerManager.playerDied -= playerManager.playerBoneColliderManager.OnPlayerDied;
			playerManager.playerRespawned -= playerManager.playerBoneColliderManager.OnPlayerRespawned;
			
			if (MainMenuManager.Instance) {
				playerManager.onePlayerDied -= MainMenuManager.Instance.inGamePlayui.deadInformationPanel.AddDeadEntry;
				playerManager.onePlayerDied -= MainMenuManager.Instance.inGameRespawn.deadInformationPanelRespawn.AddDeadEntry;
			}
			playerManager.playerViewManager.playerViewChanged -= playerManager.weaponManager.OnPlayerViewChanged;

			playerManager.playerRespawned -= playerManager.fpsController.OnPlayerRespawn;
			playerManager.playerRespawned -= playerManager.animationController.OnPlayerSpawned;
			playerManager.playerRespawned -= playerManager.playerHealth.OnPlayerSpawned;
			playerManager.playerRespawned -= playerManager.playerId.OnPlayerSpawned;
			playerManager.playerRespawned -= playerManager.weaponManager.OnPlayerSpawned;

			playerManager.playerId.fbIdSet -= FBProfilePicture.GetProfilePicture;
			if (GameManager.Instance) {
				GameManager.Instance.roundLimitReached -= playerManager.OnRoundLimitReached;
				GameManager.Instance.roundLimitReached -= playerManager.weaponManager.OnRoundLimitReached;
				GameManager.Instance.freezeTimeStart -= GetComponent<PlayerHighlighter>().AddHighlighterToPlayer;
				// Removed for every player; removing a handler that was never added is a no-op for
				// C# events.
				GameManager.Instance.freezeTimePassed -= playerManager.OnFreezeTimePassed;
			}
		}

		void Awake ()
		{
			// Caches this GameObject's Transform in the public field.
			myTransform = transform;
		}
	}
}
