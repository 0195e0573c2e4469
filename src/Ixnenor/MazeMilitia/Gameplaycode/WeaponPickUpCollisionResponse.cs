/*
 * Handles a local player touching a dead enemy. When the dead player's current weapon is active
 * and its category is switchable, it opens a pickup prompt and, with a pro pack, supplies a
 * callback that moves the weapon over. The matched pair is kept in fields, so leaving the body or
 * the body respawning closes the prompt and drops the respawn subscription. OnWeaponPickedUpOf
 * notifies the owner of a picked-up weapon by id.
 */
using UnityEngine;
using Ixnenor.MazeMilitia.Gameplaycode;
using torrelio.ui.mazemilitia;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
public class WeaponPickUpCollisionResponse : IPlayerCollisionResponse
{
	/// <summary>
	/// True while a prompt opened by this object is showing; CollisionExited uses it to decide
	/// whether to close.
	/// </summary>
	bool _enablePickupGun;
	PlayerManager _owner;
	PlayerManager _partner;

	IPlayerObjectProvider _playerObjectProvider = new PlayerObjectProviderFromGameManager ();

    public WeaponPickUpCollisionResponse()
    {

    }

	#region IPlayerCollisionResponse implementation
	public void CollisionOccured (Transform owner, Transform collisionPartner)
	{
		// Players are resolved by the name of their Transform.
		PlayerManager ownerPlayer = _playerObjectProvider.GetPlayer (owner.name);
		PlayerManager collisionPartnerPlayer = _playerObjectProvider.GetPlayer (collisionPartner.name);
		if (ownerPlayer!=null && collisionPartnerPlayer!=null &&
			ownerPlayer.playerId.IsLocalPlayer () && collisionPartner.CompareTag ("Enemy") &&	!collisionPartnerPlayer.IsAlive () &&
			collisionPartnerPlayer.weaponManager.currentWeapon.gameObject.activeInHierarchy && 
			IsWeaponSwitchable (collisionPartnerPlayer.weaponManager.currentWeapon.weaponName)) 
		{
			// Closes the prompt if the dead player respawns.
			collisionPartnerPlayer.playerRespawned += CloseGunPickupUi;
			_enablePickupGun = true;
			_owner = ownerPlayer;
			_partner = collisionPartnerPlayer;
			if (ownerPlayer.propackEffector.IsProPackAvailable()) {
				MainMenuManager.Instance.inGamePlayui.WeaponPickupCollision (true, collisionPartnerPlayer.playerId.PlayerName, collisionPartnerPlayer.weaponManager.currentWeapon.weaponName, delegate {
					collisionPartnerPlayer.playerRespawned -= CloseGunPickupUi;
					_enablePickupGun = false;
					_owner = null;
					_partner = null;

					// Rechecked at confirm time, because the dead player may have respawned after
					// the prompt opened.
					if (!collisionPartnerPlayer.IsAlive ()) {
						ownerPlayer.weaponManager.PickUpGun (collisionPartnerPlayer.weaponManager.currentWeapon,
							collisionPartnerPlayer.playerId.Id);
						if (MainMenuManager.Instance) {
							MainMenuManager.Instance.inGamePlayui.gunStatus.ChangeGunOption (collisionPartnerPlayer.weaponManager.currentWeapon.weaponName,
								WeaponUpgradeDataHolder.Instance.GetWeaponUpgradeDataOf (collisionPartnerPlayer.weaponManager.currentWeapon.weaponName).weaponCategory);
						}
						collisionPartnerPlayer.weaponManager.YourWeaponPickedUp ();
						ownerPlayer.weaponManager.weaponselector.SetAmmoTextInGamePlayUi();
					}

				}, false);
			} else {
				// Without a pro pack, the prompt opens with no callback and the final flag set to
				// true.
				MainMenuManager.Instance.inGamePlayui.WeaponPickupCollision (true, collisionPartnerPlayer.playerId.PlayerName, collisionPartnerPlayer.weaponManager.currentWeapon.weaponName, null, true);
			}
		}
	}

	void CloseGunPickupUi ()
	{
		if (_owner!=null && _partner!=null && _owner.playerId.IsLocalPlayer () && _partner.CompareTag ("Enemy")) {
			MainMenuManager.Instance.inGamePlayui.WeaponPickupCollision (false, null, null, null, false);
			_partner.playerRespawned -= CloseGunPickupUi;
			_enablePickupGun = false;
			_owner = null;
			_partner = null;
		}
	}

	public void CollisionExited (Transform owner, Transform collisionPartner)
	{
		// The fields are overwritten with the exiting pair before the close, so CloseGunPickupUi
		// checks and unsubscribes these players.
		_owner = _playerObjectProvider.GetPlayer (owner.name);
		_partner = _playerObjectProvider.GetPlayer (collisionPartner.name);
		if (_enablePickupGun) {
			CloseGunPickupUi ();
		}
	}

	public void OnWeaponPickedUpOf (int uniqueId)
	{
		PlayerManager picker = null;
		if (GameManager.Instance) {
			picker = GameManager.Instance.GetPlayerOfId (uniqueId);
		}
		if (picker == null) {
			PlayerManager[] players = GameObject.FindObjectsOfType<PlayerManager> ();
			for (int i = 0; i < players.Length; i++) {
				// No break: if several players share the id, the last one in the array is used.
				if (players [i].playerId.Id == uniqueId) {
					picker = players [i];
				}
			}
		}
		if (picker != null) {
			picker.weaponManager.YourWeaponPickedUp ();
		}
	}

	bool IsWeaponSwitchable (string weaponName)
	{
		bool canSwitch = false;
		WeaponCategory weaponCategory = WeaponUpgradeDataHolder.Instance.GetWeaponUpgradeDataOf(weaponName).weaponCategory;
		// False when there is no GameManager or the category is not listed.
		if (GameManager.Instance && GameManager.Instance.switchableWeaponCategories.Contains(weaponCategory)) {
				canSwitch = true;
		}
		return canSwitch;
	}

	#endregion
}
}
