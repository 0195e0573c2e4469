/*
 * Synchronises one player's kill and death counts and relays respawn, availability and restart
 * signals, passing what other players send to a PlayerManagerMediator. Counts go from the owning
 * client through a Command that sets a SyncVar, and its hook reports the new value on other
 * clients. Respawn and availability go through a Command and then a ClientRpc, so every client's
 * copy runs the receive method and all but the sender's own copy forward it.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
	[NetworkSettings (channel = 4)]
	public class PlayerManagerUnet : NetworkBehaviour, IPlayerManagerParticipant, IPlayerParticipant
	{
		/// <summary>
		/// Cached in OnStartLocalPlayer. It stays false until then, so the Send methods do nothing
		/// and the receive methods forward everything.
		/// </summary>
		bool _isLocalPlayer;

		[SyncVar (hook = "ReceiveKillCount")]
		short _killCount;

		[SyncVar (hook = "ReceiveDeathCount")]
		short _deathCount;

		public PlayerManagerMediator Mediator { get; set; }

		public bool IsAI { get; set; }

		public bool IsLocalPlayer ()
		{
			return _isLocalPlayer;
		}

		public bool IsServer ()
		{
			return isServer;
		}

		[Client]
		public void RespawnPlayer ()
		{
			if (IsLocalPlayer ())
				CmdRespawnRpc ();
		}

		public void RespawnPlayerReceived ()
		{
			if (IsLocalPlayer ())
				return;

			Mediator.RespawnPlayerReceived ();
		}

		[Client]
		public void RestartGame ()
		{
			CmdRestartGame ();
		}

		[Client]
		public void SendKillCount (short killCount)
		{
			if (IsLocalPlayer ())
				CmdSendKillCount (killCount);
		}

		[Client]
		public void SendDeathCount (short deathCount)
		{
			if (IsLocalPlayer ())
				CmdSendDeathCount (deathCount);
		}

		public void SendAvailabilityMessage ()
		{
			if (IsLocalPlayer ())
				CmdAvailabilityRpc ();
		}

		public void ReceivedAvailabilityMessage ()
		{
			if (IsLocalPlayer ())
				return;

			Mediator.ReceivedAvailabilityMessage ();
		}

		public void ReceiveKillCount (short killCount)
		{
			if (IsLocalPlayer ())
				return;

			Mediator.ReceiveKillCount (killCount);
		}

		public void ReceiveDeathCount (short deathCount)
		{
			if (IsLocalPlayer ())
				return;

			Mediator.ReceiveDeathCount (deathCount);
		}

		[Command]
		void CmdRestartGame ()
		{
			// Skips the broadcast when no GameManager instance exists on the server.
			if (GameManager.Instance)
				GameManager.Instance.RpcRestartGame ();
		}

		[Command]
		void CmdSendKillCount (short killCount)
		{
			_killCount = killCount;
		}

		[Command]
		void CmdSendDeathCount (short deathCount)
		{
			_deathCount = deathCount;
		}

		[Command]
		void CmdRespawnRpc ()
		{
			RpcRespawnRPC ();
		}

		[Command]
		void CmdAvailabilityRpc ()
		{
			RpcAvailabilityMessage ();
		}

		[ClientRpc]
		void RpcRespawnRPC ()
		{
			RespawnPlayerReceived ();
		}

		[ClientRpc]
		void RpcAvailabilityMessage ()
		{
			ReceivedAvailabilityMessage ();
		}

		public override void OnStartLocalPlayer ()
		{
			base.OnStartLocalPlayer ();
			// Stored here because this callback runs only for the local player's object.
			_isLocalPlayer = isLocalPlayer;
		}

		public override int GetNetworkChannel ()
		{
			return 4;
		}


		void UNetVersion ()
		{
		}
	}
}
