/*
 * Connects a player's health component to the other health participant on its object. The
 * constructor registers itself on every participant and stores the non-local one as the networked
 * side. Health, kevlar health and last shooter values are sent through the networked side, and
 * SetHealth, SetKevlarHealth and SetLastAmmoShooter apply them on the local side. Both sides are
 * public fields.
 */
using System;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
	public class PlayerHealthMediator
	{

		public IPlayerHealthParticipant playerHealth;
		public IPlayerHealthParticipant playerHealthNetworked;	
		
		private PlayerHealthMediator(IPlayerHealthParticipant playerHealth)
		{		

			this.playerHealth = playerHealth;

			var instances = InterfaceHelper.GetInterfaceComponents<IPlayerHealthParticipant>((PlayerHealth)playerHealth, false);

			for(int i = 0; i < instances.Count; ++i)
			{
				instances[i].Mediator = this;

				if(instances[i] != playerHealth)
				{
					playerHealthNetworked = instances[i];
				}
			}
		}
		
		
		public static void CreateInstance(IPlayerHealthParticipant playerHealth)
		{
			PlayerHealthMediator mediatior = new PlayerHealthMediator(playerHealth);
		}

		/// <summary>
		/// Only invokes the given action, so a null action throws.
		/// </summary>
		public void SendPlayerHealthData(Action action)
		{
			action();
		}

		public void SendPlayerHealthData(float health)
		{
			if(playerHealthNetworked != null)
			{
				playerHealthNetworked.SendPlayerHealthData(health);
			}
		}
		public void SendPlayerKevlarHealthData(float health)
		{
			if(playerHealthNetworked != null)
			{
				playerHealthNetworked.SendPlayerKevlarHealthData(health);
			}
		}
		public void SetHealth(float health)
		{
			if(playerHealth != null)
			{
				playerHealth.SetHealth(health);
			}
		}
		public void SetKevlarHealth(float health)
		{
			if(playerHealth != null)
			{
				playerHealth.SetKevlarHealth(health);
			}
		}
		
		public bool IsLocalPlayer()
		{
			// With no networked side, the player is treated as local unless it is AI.
			return (playerHealthNetworked == null || playerHealthNetworked.IsLocalPlayer()) && playerHealth.IsAI==false;
		}

		public void SendLastShooterName(int lastShooterId)
		{
			if(playerHealthNetworked!=null)
			{
				playerHealthNetworked.SendLastShooterName(lastShooterId);
			}
		}

		public void SetLastAmmoShooter(int lastShooterId)
		{
			if(playerHealth!=null)
			{
				playerHealth.SetLastAmmoShooter(lastShooterId);
			}
		}
	}
}
