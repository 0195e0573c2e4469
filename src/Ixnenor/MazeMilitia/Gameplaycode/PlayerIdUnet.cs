/*
 * Carries one player's identity values (name, id, colour, avatar name and fbId) across the network
 * and hands received values to a PlayerIdMediator. Name, avatar name and fbId travel from the
 * owning client through Commands that set SyncVars on the server. SyncVar hooks then forward the
 * new values to Mediator. Mediator must be assigned before any hook fires, because every hook
 * dereferences it.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
	[NetworkSettings (channel = 4)]
	public class PlayerIdUnet : NetworkBehaviour, IPlayerIdParticipant, IPlayerParticipant
	{
		public Transform myTransform;

		[SyncVar (hook = "SetReceivedPlayerName")]
		public string playerName = string.Empty;

		[SyncVar (hook = "SetReceivedPlayerId")]
		public int id;

		[SyncVar (hook = "SetReceivedPlayerColor")]
		public Color color;

		[SyncVar (hook = "SetReceivedPlayerAvatarName")]
		public string playerAvatarName = string.Empty;

		[SyncVar (hook = "SetReceivedPlayerFbId")]
		public string fbId;

		/// <summary>
		/// Read from netId rather than from the synced id field.
		/// </summary>
		public int Id { 
			get { 
				return (int)netId.Value;
			} 
		}

		public PlayerIdMediator Mediator { get; set; }

		public bool IsAI { get; set; }

		public bool IsLocalPlayer ()
		{
			return isLocalPlayer;
		}

		public void SendPlayerNameClientMethod (string playerName)
		{
			// Only the owning client or the server issues the Command; on other clients' copies of
			// this object the call does nothing.
			if (isLocalPlayer || isServer)
				CmdSendPlayerName (playerName);
		}

		public void SendPlayerIdClientMethod (int playerId)
		{
			// Assigns the SyncVar directly, so the value reaches other peers only when this runs
			// on the server. The id is taken from netId.
			id = (int)netId.Value;
		}

		public void SendPlayerColorClientMethod (Color playerColor)
		{
			color = playerColor;
		}

		public void SendPlayerAvatarNameClientMethod (string playerAvatarName)
		{
			if (isLocalPlayer)
				CmdSendPlayerAvatarName (playerAvatarName);
		}

		public void SendPlayerFbId (string fbId)
		{
			SendFbIdClientMethod (fbId);
		}

		public void SendFbIdClientMethod (string fbId)
		{
			if (isLocalPlayer)
				CmdSendfbId (fbId);
		}

		public void SetReceivedPlayerFbId (string fbId)
		{
			// The owning client already holds its own fbId, so the echoed value is not passed to
			// Mediator. The avatar-name hook follows the same rule.
			if (isLocalPlayer)
				return;

			Mediator.SetReceivedPlayerFbId (fbId);
		}

		[Command]
		void CmdSendPlayerName (string playerName)
		{
			this.playerName = playerName;
		}

		[Command]
		void CmdSendfbId (string fbId)
		{
			this.fbId = fbId;
		}

		[Command]
		void CmdSendPlayerAvatarName (string playerAvatarName)
		{
			this.playerAvatarName = playerAvatarName;
		}

		public void SetReceivedPlayerName (string playerName)
		{
			Mediator.SetReceivedPlayerName (playerName);
		}

		public void SetReceivedPlayerId (int playerId)
		{
			Mediator.SetReceivedPlayerId (playerId);
		}

		public void SetReceivedPlayerColor (Color playerColor)
		{
			Mediator.SetReceivedPlayerColor (playerColor);
		}

		public void SetReceivedPlayerAvatarName (string playerAvatarName)
		{
			if (isLocalPlayer)
				return;

			Mediator.SetReceivedPlayerAvatarName (playerAvatarName);
		}

		void Awake ()
		{
			myTransform = transform;
		}

		public override int GetNetworkChannel ()
		{
			// Matches the channel given in the NetworkSettings attribute.
			return 4;
		}

		void UNetVersion ()
		{
		}
	}
}
