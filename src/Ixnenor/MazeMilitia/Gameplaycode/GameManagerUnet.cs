/*
 * UNet side of the same IGameManagerParticipant calls that GameManagerMediator makes. Server-only
 * actions return unless a server is running here, and otherwise call their Received method
 * locally. Broadcast actions build an RPC message in a Call method. On receipt, a static Invoke
 * delegate decodes it and runs the [ClientRpc] method, which forwards to Mediator. The static
 * constructor binds each RPC id to its Invoke delegate once per type, and each Call and Invoke
 * pair must write and read arguments in the same order.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    [NetworkSettings(channel=4)]
    public class GameManagerUnet : NetworkBehaviour, IGameManagerParticipant
    {
        #region MediatorMethods

        public GameManagerMediator Mediator { get; set; }

        /// <summary>
        /// Both [ServerCallback] and the NetworkServer.active test keep this from doing anything on
        /// an instance that runs no server, such as a pure client.
        /// </summary>
        [ServerCallback]
        public void ResetAllPlayersPosition()
        {
            if (!NetworkServer.active)
                return;

            ResetAllPlayersPositionReceived();
        }

        [ServerCallback]
        public void RpcRedirectToGameRestart()
        {
            if (!NetworkServer.active)
                return;

            RpcRedirectToGameRestartReceived();
        }

        [ServerCallback]
        public void LogRoundLimitReachedEvent()
        {
            if (!NetworkServer.active)
                return;

            LogRoundLimitReachedEventReceived();
        }

        /// <summary>
        /// No server check here. When called on a client, CallRpcSetPlayersPositionMethod logs an
        /// error and sends nothing.
        /// </summary>
        public void RpcSetPlayersPosition(int id, int positionIndex)
        {
            CallRpcSetPlayersPositionMethod(id, positionIndex);
        }

        [ClientRpc]
        public void RpcSetPlayersPositionMethod(int id, int positionIndex)
        {
            RpcSetPlayersPositionReceived(id, positionIndex);
        }

        public void RpcRestartGame()
        {
            CallRpcRestartGameMethod();
        }

        [ClientRpc]
        public void RpcRestartGameMethod()
        {
            RpcRestartGameReceived();
        }

        [ServerCallback]
        public void SendGameStartMessage()
        {
            if (!NetworkServer.active)
                return;

            SendGameStartMessageReceived();
        }

        /// <summary>
        /// Unlike SendGameStartMessage, which runs only the server's Mediator, this reaches every
        /// client through the RPC.
        /// </summary>
        [ServerCallback]
        public void RpcStartGame()
        {
            if (!NetworkServer.active)
                return;

            CallRpcStartGameMethod();
        }

        [ClientRpc]
        public void RpcStartGameMethod()
        {
            RpcStartGameReceived();
        }

        [ServerCallback]
        public void RpcGameRestartAfterRoundComplete()
        {
            if (!NetworkServer.active)
                return;

            CallRpcGameRestartAfterRoundCompleteMethod();
        }

        [ClientRpc]
        public void RpcGameRestartAfterRoundCompleteMethod()
        {
            RpcGameRestartAfterRoundCompleteReceived();
        }

        /// <summary>
        /// Only the server sends. Clients learn the remaining seconds solely through
        /// RpcSendRemainingTimeMethod.
        /// </summary>
        [ServerCallback]
        public void SendRemainingTime(int seconds)
        {
            if (!NetworkServer.active)
                return;

            CallRpcSendRemainingTimeMethod(seconds);
        }

        /// <summary>
        /// Runs on each client when the server's remaining-time message arrives, and hands the
        /// seconds to Mediator.
        /// </summary>
        [ClientRpc]
        public void RpcSendRemainingTimeMethod(int seconds)
        {
            ReceiveRemainingTime(seconds);
        }

        public void ReceiveRemainingTime(int seconds)
        {
            Mediator.ReceiveRemainingTime(seconds);
        }

        public void ResetAllPlayersPositionReceived()
        {
            Mediator.ResetAllPlayersPositionReceived();
        }

        public void RpcRedirectToGameRestartReceived()
        {
            Mediator.RpcRedirectToGameRestartReceived();
        }

        public void LogRoundLimitReachedEventReceived()
        {
            Mediator.LogRoundLimitReachedEventReceived();
        }

        public void RpcSetPlayersPositionReceived(int id, int positionIndex)
        {
            Mediator.RpcSetPlayersPositionReceived(id, positionIndex);
        }

        public void RpcRestartGameReceived()
        {
            Mediator.RpcRestartGameReceived();
        }

        public void SendGameStartMessageReceived()
        {
            Mediator.SendGameStartMessageReceived();
        }

        public void RpcStartGameReceived()
        {
            Mediator.RpcStartGameReceived();
        }

        public void RpcGameRestartAfterRoundCompleteReceived()
        {
            Mediator.RpcGameRestartAfterRoundCompleteReceived();
        }
        #endregion

        void UNetVersion()
        {
        }

        /// <summary>
        /// Registered in the static constructor and invoked with the receiving object and a reader
        /// positioned at the arguments. It runs only when a client is active: a host runs it, while
        /// a server with no client logs and returns. The arguments are read as packed uints in the
        /// order they were written, id then positionIndex, and cast back to int.
        /// </summary>
        protected static void InvokeRpcRpcSetPlayersPositionMethod(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC RpcSetPlayersPositionMethod called on server.");
                return;
            }
            ((GameManagerUnet)obj).RpcSetPlayersPositionMethod((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
        }

        protected static void InvokeRpcRpcRestartGameMethod(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC RpcRestartGameMethod called on server.");
                return;
            }
            ((GameManagerUnet)obj).RpcRestartGameMethod();
        }

        protected static void InvokeRpcRpcStartGameMethod(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC RpcStartGameMethod called on server.");
                return;
            }
            ((GameManagerUnet)obj).RpcStartGameMethod();
        }

        protected static void InvokeRpcRpcGameRestartAfterRoundCompleteMethod(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC RpcGameRestartAfterRoundCompleteMethod called on server.");
                return;
            }
            ((GameManagerUnet)obj).RpcGameRestartAfterRoundCompleteMethod();
        }

        /// <summary>
        /// The seconds value round-trips through uint. For example, -1 is written as 4294967295 and
        /// cast back to -1 on read.
        /// </summary>
        protected static void InvokeRpcRpcSendRemainingTimeMethod(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC RpcSendRemainingTimeMethod called on server.");
                return;
            }
            ((GameManagerUnet)obj).RpcSendRemainingTimeMethod((int)reader.ReadPackedUInt32());
        }

        /// <summary>
        /// Builds the RPC message by hand: two short header values, the RPC id, this object's
        /// netId, then the packed arguments. SendRPCInternal then sends it under the given name
        /// with 0 as its channel argument. On a client it only logs an error and returns.
        /// </summary>
        public void CallRpcSetPlayersPositionMethod(int id, int positionIndex)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("RPC Function RpcSetPlayersPositionMethod called on client.");
                return;
            }

            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)2);
            networkWriter.WritePackedUInt32((uint)kRpcRpcSetPlayersPositionMethod);
            // Receivers route the message to the matching object by this netId, so the GameObject
            // must carry a NetworkIdentity.
            networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
            // This write order must match the read order in InvokeRpcRpcSetPlayersPositionMethod;
            // swapping either side swaps id and positionIndex.
            networkWriter.WritePackedUInt32((uint)id);
            networkWriter.WritePackedUInt32((uint)positionIndex);
            SendRPCInternal(networkWriter, 0, "RpcSetPlayersPositionMethod");
        }

        /// <summary>
        /// Same layout as the position message but with no arguments: header, RPC id and netId.
        /// </summary>
        public void CallRpcRestartGameMethod()
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("RPC Function RpcRestartGameMethod called on client.");
                return;
            }

            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)2);
            networkWriter.WritePackedUInt32((uint)kRpcRpcRestartGameMethod);
            networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
            SendRPCInternal(networkWriter, 0, "RpcRestartGameMethod");
        }

        public void CallRpcStartGameMethod()
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("RPC Function RpcStartGameMethod called on client.");
                return;
            }

            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)2);
            networkWriter.WritePackedUInt32((uint)kRpcRpcStartGameMethod);
            networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
            SendRPCInternal(networkWriter, 0, "RpcStartGameMethod");
        }

        public void CallRpcGameRestartAfterRoundCompleteMethod()
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("RPC Function RpcGameRestartAfterRoundCompleteMethod called on client.");
                return;
            }

            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)2);
            networkWriter.WritePackedUInt32((uint)kRpcRpcGameRestartAfterRoundCompleteMethod);
            networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
            SendRPCInternal(networkWriter, 0, "RpcGameRestartAfterRoundCompleteMethod");
        }

        public void CallRpcSendRemainingTimeMethod(int seconds)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("RPC Function RpcSendRemainingTimeMethod called on client.");
                return;
            }

            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)2);
            networkWriter.WritePackedUInt32((uint)kRpcRpcSendRemainingTimeMethod);
            networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
            networkWriter.WritePackedUInt32((uint)seconds);
            SendRPCInternal(networkWriter, 0, "RpcSendRemainingTimeMethod");
        }

        /// <summary>
        /// Reports channel 4, the same value as the NetworkSettings attribute on the class.
        /// </summary>
        public override int GetNetworkChannel()
        {
            return 4;
        }

        /// <summary>
        /// Runs once before the type is first used and registers each RPC id with its Invoke
        /// delegate. A new RPC needs its own id field, a registration here, a Call writer and an
        /// Invoke reader, or incoming messages for it find no handler. The NetworkCRC entry records
        /// this behaviour's name with channel 4.
        /// </summary>
        static GameManagerUnet()
        {
            kRpcRpcSetPlayersPositionMethod = -791305069;
            NetworkBehaviour.RegisterRpcDelegate(typeof(GameManagerUnet), kRpcRpcSetPlayersPositionMethod, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcSetPlayersPositionMethod));
            kRpcRpcRestartGameMethod = -177366295;
            NetworkBehaviour.RegisterRpcDelegate(typeof(GameManagerUnet), kRpcRpcRestartGameMethod, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcRestartGameMethod));
            kRpcRpcStartGameMethod = 1629588284;
            NetworkBehaviour.RegisterRpcDelegate(typeof(GameManagerUnet), kRpcRpcStartGameMethod, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcStartGameMethod));
            kRpcRpcGameRestartAfterRoundCompleteMethod = 361489488;
            NetworkBehaviour.RegisterRpcDelegate(typeof(GameManagerUnet), kRpcRpcGameRestartAfterRoundCompleteMethod, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcGameRestartAfterRoundCompleteMethod));
            kRpcRpcSendRemainingTimeMethod = -577337661;
            NetworkBehaviour.RegisterRpcDelegate(typeof(GameManagerUnet), kRpcRpcSendRemainingTimeMethod, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcSendRemainingTimeMethod));
            NetworkCRC.RegisterBehaviour("GameManagerUnet", 4);
        }

        /// <summary>
        /// This behaviour has no synced state. Returning false reports that nothing was written,
        /// and OnDeserialize reads nothing.
        /// </summary>
        public override bool OnSerialize(NetworkWriter writer, bool forceAll)
        {
            return false;
        }

        public override void OnDeserialize(NetworkReader reader, bool initialState)
        {
        }

        /// <summary>
        /// Assigned only in the static constructor. The same value is written by the Call method
        /// and used as the handler lookup key on receipt.
        /// </summary>
        private static int kRpcRpcSetPlayersPositionMethod;

        private static int kRpcRpcRestartGameMethod;

        private static int kRpcRpcStartGameMethod;

        private static int kRpcRpcGameRestartAfterRoundCompleteMethod;

        private static int kRpcRpcSendRemainingTimeMethod;
    }
}
