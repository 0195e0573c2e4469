/*
 * Carries a player's identity between the player id component and the other participant on its
 * object. Name, id, colour, avatar name and fbId are sent through the networked participant, and
 * the SetReceived methods apply them on the local one. The constructor registers itself as
 * mediator on each participant and keeps the non-local one as the networked side. Id is read from
 * the networked side whenever one exists.
 */
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
	public class PlayerIdMediator{	

		IPlayerIdParticipant _playerId;
		IPlayerIdParticipant _playerIdNetworked;

		public PlayerIdMediator(IPlayerIdParticipant playerId)
		{
			_playerId = playerId;

			// The cast throws unless the participant is a PlayerId. If several other participants
			// exist, the last one is kept.
			var instances = InterfaceHelper.GetInterfaceComponents<IPlayerIdParticipant>((PlayerId)playerId, false);
			

			for(int i = 0; i < instances.Count; ++i)
			{
				instances[i].Mediator = this;
				
				if(instances[i] != playerId)
				{
					_playerIdNetworked = instances[i];
				}
			}
		}
		
		public static void CreateInstance(IPlayerIdParticipant playerId)
		{
			PlayerIdMediator mediatior = new PlayerIdMediator(playerId);
		}

		public bool IsLocalPlayer()
		{
			return (_playerIdNetworked == null || _playerIdNetworked.IsLocalPlayer()) && _playerId.IsAI == false;
		}
			
		/// <summary>
		/// This is the backing value for Id. The setter always writes it, but the getter returns it
		/// only when there is no networked participant, so a set value is not seen once one exists.
		/// </summary>
		int _id;
		public int Id{
			get 
			{
				if(_playerIdNetworked != null)
				{
					return _playerIdNetworked.Id; 
				}
				return _id;
			}
			set {_id = value;}
		}

		public void SendPlayerNameClientMethod(string playerName)
		{
			if(_playerIdNetworked != null)
			{
				_playerIdNetworked.SendPlayerNameClientMethod(playerName);
			}
		}
		
		public void SendPlayerIdClientMethod(int playerId)
		{
			if(_playerIdNetworked != null)
			{
				_playerIdNetworked.SendPlayerIdClientMethod(playerId);
			}
		}
		
		public void SendPlayerColorClientMethod(Color playerColor)
		{
			if(_playerIdNetworked != null)
			{
				_playerIdNetworked.SendPlayerColorClientMethod(playerColor);
			}
		}

		public void SendPlayerAvatarNameClientMethod(string playerAvatarName)
		{
			if(_playerIdNetworked != null)
			{
				_playerIdNetworked.SendPlayerAvatarNameClientMethod(playerAvatarName);
			}
		}


		public void SendPlayerFbId(string fbId)
		{
			if(_playerIdNetworked!=null)
			{
				_playerIdNetworked.SendPlayerFbId(fbId);
			}
		}

		public void SetReceivedPlayerFbId(string fbId)
		{
			if(_playerId!=null)
			{
				_playerId.SetReceivedPlayerFbId(fbId);
			}
		}

		public void SetReceivedPlayerName(string playerName)
		{			
			if(_playerId != null)
			{
				_playerId.SetReceivedPlayerName(playerName);
			}
		}
		
		public void SetReceivedPlayerId(int playerId)
		{
			_playerId.SetReceivedPlayerId(playerId);
		}
		
		public void SetReceivedPlayerColor(Color playerColor)
		{
			if(_playerId != null)
			{				
				_playerId.SetReceivedPlayerColor(playerColor);
			}
		}

		public void SetReceivedPlayerAvatarName(string playerAvatarName)
		{			
			if(_playerId != null)
			{
				_playerId.SetReceivedPlayerAvatarName(playerAvatarName);
			}
		}
	}
}
