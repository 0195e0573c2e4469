/*
 * Wires strategy objects into a PlayerManager at Start. It sets a camera mode resolver and chooses
 * game-mode ability parameters when GameModeManager reports a game mode, or simple ones otherwise.
 * It stores a deferred action that builds the dead-effect and aim camera commands and hooks them
 * to the respawn and aimer-stopped events. It also gives the collision response a weapon pick-up
 * handler. Shooter masks are set two seconds later.
 */
using UnityEngine;
using Ixnenor.MazeMilitia.Gameplaycode;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
	public class PlayerInjector : MonoBehaviour
	{
		public Transform myTransform;
		public raycastfire[] raycastfirer;
		public PlayerManager player;
		public PlayerCollisionResponse playerCollisionResponse;

		void SetMaskOfShooterScript ()
		{
			if (raycastfirer != null) {
				for (int i = 0; i < raycastfirer.Length; i++) {
					if (raycastfirer [i] != null) {
						raycastfirer [i].SetMask (player.playerId.IsLocalPlayer ());
					}
				}
				// Clearing the array makes any later call do nothing.
				raycastfirer = null;
			}
		}

		void Start ()
		{
			player.weaponManager.cameraModeResolverCommand = new CameraModeResolverCommand ();
			player.playerAbilityParameters = (GameModeManager.Instance.gameMode != GameMode.None) ? (IPlayerAbilityParameters)new GameModePlayerAbilityParameters () : new SimplePlayerAbilityParameters ();
			// This runs only when PlayerManager invokes it, and the aim command is created only if
			// the player has an input trigger.
			player.actionToPerformFromInjector = () => {
				DeadEffectCameraModeCommand deadEffectCameraModeCommand = new DeadEffectCameraModeCommand ();
				player.playerRespawned += deadEffectCameraModeCommand.OnPlayerRespawn;
				player.setDeadEffectCameraCommand = deadEffectCameraModeCommand;
				if (player.inputTrigger != null) {
					AimWeaponCameraModeCommand aimWeaponCameraModeCommand = new AimWeaponCameraModeCommand ();
					player.playerRespawned += aimWeaponCameraModeCommand.OnPlayerRespawn;
					player.inputTrigger.aimerStoppedEvent += aimWeaponCameraModeCommand.OnPlayerRespawn;
					player.inputTrigger.aimWeaponCameraCommand = aimWeaponCameraModeCommand;
				}
			};
			if (playerCollisionResponse != null) {
				WeaponPickUpCollisionResponse weaponPickUpCollisionResponse = new WeaponPickUpCollisionResponse ();
				player.weaponManager.onYouPickedUpWeaponOf += weaponPickUpCollisionResponse.OnWeaponPickedUpOf;
				playerCollisionResponse.collisionResponse = weaponPickUpCollisionResponse;
				playerCollisionResponse = null;
			}
			this.InvokeActionCancelEnabled (SetMaskOfShooterScript, 2f);
		}
	}
}
