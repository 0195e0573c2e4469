/*
 * Filters incoming damage and applies it to a PlayerManager's health. The takeDamage flag is
 * cleared on death, and on restart or respawn it is cleared and then scheduled to turn back on
 * after DataManager's playerHighlightTime. Every call records its parameters on the health
 * component, but health drops only for the local or AI player while the flag is set.
 */
using UnityEngine;
using Ixnenor.MazeMilitia.Gameplaycode;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
	public class PlayerDamageHandler
	{
		PlayerManager _player;
		public bool takeDamage = false;
		public PlayerDamageHandler (PlayerManager playerManager)
		{
			_player = playerManager;
		}

		public void OnGameRestart ()
		{
			DisableTakeDamage();
			_player.InvokeActionCancelEnabled(EnableTakeDamage,torrelio.ui.mazemilitia.DataManager.Instance.playerHighlightTime);
		}  

		public void OnPlayerRespawned ()
		{
			OnGameRestart ();
		}

		public void OnPlayerDied ()
		{
			DisableTakeDamage();
		}

		public void EnableTakeDamage()
		{
			takeDamage = true;
		}

		public void DisableTakeDamage()
		{
			takeDamage = false;
		}

		public void Damage (DamageParameters damageParameters)
		{
	        // Every hit is cut to a tenth before any other check, so 50 becomes 5.
	        damageParameters.damage *= 0.1f;
	        if (damageParameters.sourceId == torrelio.ui.mazemilitia.WeaponUpgradeDataHolder.Instance.GetWeaponUpgradeDataOf("FragGrenade").weaponId)
	        {
	            // For the frag grenade, current health is compared with the reduced damage,
	            // multiplied by the kevlar factor when the pro pack is available; this check runs
	            // even while takeDamage is false.
	            if(_player.playerHealth.Health<damageParameters.damage*(_player.propackEffector.IsProPackAvailable()? _player.playerHealth.kevlarFactorOnHealthReduction:1))
	            {
	                
					_player.MotaSutaliyaThiVagyu();
	            }
	        }
			_player.playerHealth.SetDamageParams (damageParameters);
			if (takeDamage) {
				if (_player.IsLocalPlayer () || _player.IsAI) {
	                if (!_player.gameethaydamagenailevanu)
	                {
	                    damageParameters.damage = _player.playerAbilityParameters.GetApplicableDamage(damageParameters.damage);
						_player.playerHealth.TakeDamage(damageParameters);

	                }
	                if (_player.playerUiManager != null)
	                {
	                    _player.playerUiManager.DamageTaken(damageParameters);
	                }
					
				}
			}
		}

	    public void GasDamage(DamageParameters damageParameters)
	    {
	        if (_player.IsLocalPlayer())
	        {
	            if(torrelio.ui.mazemilitia.DataManager.Instance.Gamedata.playerProfile.hasProPackActivated || torrelio.ui.mazemilitia.DataManager.Instance.Gamedata.playerProfile.hasPropackPurchased)
	            {
	                // Gas damage to the local player with the pro pack is scaled by a percentage
	                // first, so 40 at 50 percent becomes 20, then 2 inside Damage.
	                damageParameters.damage *= torrelio.ui.mazemilitia.DataManager.Instance.proPackGasGunDamagePercentage / 100f;
	            }
	            Damage(damageParameters);
	        }
	        _player.playerHealth.SetDamageParams(damageParameters);
	    }

	}
}
