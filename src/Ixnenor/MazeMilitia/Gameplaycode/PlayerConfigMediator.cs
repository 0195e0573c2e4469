/*
 * Routes a player's avatar id between the player config component and the other participant on its
 * object. SendPlayerAvatarId goes to the networked participant and ReceivePlayerAvatarId goes to
 * the local config, and each call is skipped when its side is missing. The constructor registers
 * itself as the mediator of every participant it finds.
 */
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
	public class PlayerConfigMediator{	

		IPlayerConfigParticipant _playerConfig;
		IPlayerConfigParticipant _playerConfigNetworked;

		public PlayerConfigMediator(IPlayerConfigParticipant playerConfig)
		{
			_playerConfig = playerConfig;

			var instances = InterfaceHelper.GetInterfaceComponents<IPlayerConfigParticipant>((PlayerConfig)playerConfig, false);


			for(int i = 0; i < instances.Count; ++i)
			{
				instances[i].Mediator = this;

				if(instances[i] != playerConfig)
				{
					_playerConfigNetworked = instances[i];
				}
			}
		}

		public static void CreateInstance(IPlayerConfigParticipant transformSync)
		{
			PlayerConfigMediator mediatior = new PlayerConfigMediator(transformSync);
		}

		public bool IsLocalPlayer()
		{
			// Counts the player as local when there is no networked participant, unless the player
			// is AI.
			return (_playerConfigNetworked == null || _playerConfigNetworked.IsLocalPlayer()) && _playerConfig.IsAI==false;;
		}

		public void SendPlayerAvatarId(byte playerId)
		{
			if(_playerConfigNetworked!=null)
			{
				_playerConfigNetworked.SendPlayerAvatarId(playerId);
			}
		}

		public void ReceivePlayerAvatarId(byte playerId)
		{
			if(_playerConfig!=null)
			{
				_playerConfig.ReceivePlayerAvatarId(playerId);
			}
		}
	}
}
