/*
 * Routes player manager calls between the player manager and the other participant on its object.
 * Restart, respawn, kill and death counts, and availability messages are sent through the
 * networked participant, and the Receive methods apply incoming values locally. The constructor
 * sets itself as mediator on every participant it finds and keeps the one that is not the given
 * manager. Without a networked participant most sends are dropped, but RestartGame and IsServer
 * fall back to offline behaviour.
 */
namespace Ixnenor.MazeMilitia.Gameplaycode
{
	public class PlayerManagerMediator{
		
		IPlayerManagerParticipant _playerManager;
		IPlayerManagerParticipant _playerManagerNetworked;

		private PlayerManagerMediator(IPlayerManagerParticipant playerManager)
		{
			_playerManager = playerManager;

			var instances = InterfaceHelper.GetInterfaceComponents<IPlayerManagerParticipant>((PlayerManager)playerManager, false);
			
			for(int i = 0; i < instances.Count; ++i)
			{
				instances[i].Mediator = this;
				
				if(instances[i] != playerManager)
				{
					_playerManagerNetworked = instances[i];
				}
			}		
		}

		public void RestartGame()
		{
			if(_playerManagerNetworked != null)
			{
				_playerManagerNetworked.RestartGame();
			}
			else
			{
				// With no networked participant, the restart goes straight to the GameManager
				// instance.
				GameManager.Instance.RpcRestartGame();
			}
		}

		public bool IsServer()
		{
			// A game with no networked participant counts as the server, so offline play takes the
			// server paths.
			return _playerManagerNetworked == null || _playerManagerNetworked.IsServer();
		}
		
		public bool IsLocalPlayer()
		{
			// Local means there is no networked participant or it reports local, and the manager
			// is not AI.
			return (_playerManagerNetworked == null || _playerManagerNetworked.IsLocalPlayer()) && _playerManager.IsAI==false;
		}	

		public void RespawnPlayer()
		{
			if(_playerManagerNetworked != null)
			{
				_playerManagerNetworked.RespawnPlayer();
			}
		}

		public void RespawnPlayerReceived()
		{
			if(_playerManager != null)
			{				
			}
		}

		public void SendKillCount(short killCount)
		{
			if(_playerManagerNetworked != null)
			{
				_playerManagerNetworked.SendKillCount(killCount);
			}
		}	
		
		public void ReceiveKillCount(short killCount)
		{
			if(_playerManager != null)
			{
				_playerManager.ReceiveKillCount(killCount);
			}
		}

		public void SendDeathCount(short deathCount)
		{
			if(_playerManagerNetworked != null)
			{
				_playerManagerNetworked.SendDeathCount(deathCount);
			}
		}	
		
		public void ReceiveDeathCount(short deathCount)
		{
			if(_playerManager != null)
			{
				_playerManager.ReceiveDeathCount(deathCount);
			}
		}

		public static void CreateInstance(IPlayerManagerParticipant playerManager)
		{
			PlayerManagerMediator mediatior = new PlayerManagerMediator(playerManager);
		}

		#region AVAILABILITY
		public void SendAvailabilityMessage()
		{
			if(_playerManagerNetworked!=null)
			{
				_playerManagerNetworked.SendAvailabilityMessage();
			}
		}

		public void ReceivedAvailabilityMessage()
		{
			if(_playerManager != null)
			{
				_playerManager.ReceivedAvailabilityMessage();
			}
		}

		#endregion
	}
}
