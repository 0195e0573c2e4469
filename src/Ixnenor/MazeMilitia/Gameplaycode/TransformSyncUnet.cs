/*
 * Synchronises a player's transform over UNet. On the local player's client, SendSyncData sends
 * the position plus either the full rotation or only the Y euler angle to the server as a command.
 * The server raises a sync event that goes out to clients, and their handlers pass the data to the
 * TransformSyncMediator unless the object belongs to the local player. The rest of the file writes
 * the command and event messages, registers their receivers in the static constructor, and
 * serialises nothing because the class has no sync variables.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    /// <summary>
    /// Channel 3 also appears in GetNetworkChannel and in NetworkCRC.RegisterBehaviour, so the
    /// three values must be changed together.
    /// </summary>
    [NetworkSettings(channel=3)]
    public class TransformSyncUnet : NetworkBehaviour, ITransformSyncParticipant, IPlayerParticipant
    {
        /// <summary>
        /// Delegate for the full-rotation event: position and quaternion.
        /// </summary>
        public delegate void TSync (Vector3 pos , Quaternion rot);
        public delegate void TSyncCompressed (Vector3 pos , float yRot);
        /// <summary>
        /// Assigned in Awake, and the source of both position and rotation when sending.
        /// </summary>
        public Transform myTransform;

        /// <summary>
        /// Command ids, set in the static constructor and written into each outgoing command so the
        /// server can find the matching invoker.
        /// </summary>
        private static int kCmdCmdSyncTransformPositionRotation;
        private static int kCmdCmdSyncTransformPositionRotationCompressed;

        /// <summary>
        /// Chooses which message SendSyncData sends; true sends only the Y euler angle, dropping
        /// pitch and roll.
        /// </summary>
        public bool RotationCompressed
        {
            get;
            set;
        }

        /// <summary>
        /// Receives the data for remote copies, so it must be set before a sync event reaches a
        /// non-local object, or the call throws on null.
        /// </summary>
        public TransformSyncMediator Mediator
        {
            get;
            set;
        }

        [SyncEvent]
        public event TSync EventTSync;
        /// <summary>
        /// Called from the server command; it broadcasts only if the event has a subscriber here,
        /// which OnEnable provides while the component is enabled.
        /// </summary>
        public void OnEventTSync(Vector3 pos , Quaternion rot)
        {
            var ME = this;
            if (EventTSync != null)
            {
                ME.CallEventTSync (pos , rot);
            }
        }

        [SyncEvent]
        public event TSyncCompressed EventTSyncCompressed;
        /// <summary>
        /// Compressed counterpart of OnEventTSync, carrying the position and the yaw.
        /// </summary>
        public void OnEventTSyncCompressed(Vector3 pos , float yRot)
        {
            var ME = this;
            if (EventTSyncCompressed != null)
            {
                ME.CallEventTSyncCompressed (pos , yRot);
            }
        }

        /// <summary>
        /// Cached in OnStartLocalPlayer and false until then, so any message that arrives earlier
        /// is treated as remote.
        /// </summary>
        private bool _isLocalPlayer;
        #region implemented abstract members of NetworkBehaviour
        public override void OnStartLocalPlayer ()
        {
            base.OnStartLocalPlayer ();
            _isLocalPlayer = isLocalPlayer;
        }
        #endregion
        #region implemented abstract members of IPlayerParticipant

        public bool IsLocalPlayer ()
        {
            return _isLocalPlayer;
        }

        #endregion

        #region implemented abstract members of ITransformSyncParticipant

        /// <summary>
        /// Handles EventTSync on each client. The local player ignores the broadcast of its own
        /// transform, so the mediator moves only remote copies; the float overload below applies
        /// the same filter.
        /// </summary>
        public void SetTargetTransformData (Vector3 pos , Quaternion rot)
        {
            if(IsLocalPlayer())
            {
                return;
            }
            Mediator.SetTargetTransformData (pos , rot);
        }

        public void SetTargetTransformData (Vector3 pos , float yRot)
        {
            if(IsLocalPlayer())
            {
                return;
            }
            Mediator.SetTargetTransformData (pos , yRot);
        }

        #endregion

        #region IPlayerParticipant implementation

        public bool IsAI
        {
            get;
            set;
        }

        #endregion

        /// <summary>
        /// Logs a warning and returns if no client is active; objects that are not the local player
        /// send nothing.
        /// </summary>
        [Client]
        public void SendSyncData ()
        {
            if(!NetworkClient.active)
            {
                Debug.LogWarning("[Client] function 'System.Void Ixnenor.MazeMilitia.Gameplaycode.TransformSyncUnet::SendSyncData()' called on server");
                return;
            }
            if(IsLocalPlayer())
            {
                if(RotationCompressed)
                {
                    // The compressed path sends a Vector3 and a single float instead of a Vector3
                    // and a quaternion.
                    CallCmdSyncTransformPositionRotationCompressed (myTransform.position , myTransform.eulerAngles.y);
                }
                else
                {
                    CallCmdSyncTransformPositionRotation (myTransform.position , myTransform.rotation);
                }
            }
        }

        /// <summary>
        /// Runs on the server with the client's values and passes them on unchanged as EventTSync.
        /// </summary>
        [Command]
        private void CmdSyncTransformPositionRotation (Vector3 position , Quaternion rotation)
        {
            OnEventTSync (position, rotation);
        }

        /// <summary>
        /// Compressed server command, passed on as EventTSyncCompressed.
        /// </summary>
        [Command]
        private void CmdSyncTransformPositionRotationCompressed (Vector3 position, float yRot)
        {
            OnEventTSyncCompressed (position , yRot);
        }

        /// <summary>
        /// Awake runs before OnEnable, so the transform is cached before any send can happen.
        /// </summary>
        void Awake ()
        {
            myTransform = transform;
        }

        /// <summary>
        /// Subscribing here keeps both events non-null while the component is enabled, which the
        /// null check in OnEventTSync and the client receivers both need; a disabled object neither
        /// passes updates on nor applies them.
        /// </summary>
        void OnEnable ()
        {
            EventTSync+= SetTargetTransformData;
            EventTSyncCompressed+= SetTargetTransformData;
        }

        void OnDisable ()
        {
            EventTSync-= SetTargetTransformData;
            EventTSyncCompressed-= SetTargetTransformData;
        }

        #region Generated code

        // in all classes closest to NetworkBehaviour 

        #region SendCommand GeneratedInvokers
        // in all classes closest to NetworkBehaviour 
        protected static void InvokeCmdCmdSyncTransformPositionRotation(NetworkBehaviour obj, NetworkReader reader)
        {
            // Server-side entry for the command. It refuses to run on a client, then reads
            // position and rotation in the order CallCmdSyncTransformPositionRotation wrote them.
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdSyncTransformPositionRotation called on client.");
                return;
            }
            ((TransformSyncUnet) obj).CmdSyncTransformPositionRotation(reader.ReadVector3(), reader.ReadQuaternion());
        }
        
        // in all classes closest to NetworkBehaviour 
        protected static void InvokeCmdCmdSyncTransformPositionRotationCompressed(NetworkBehaviour obj, NetworkReader reader)
        {
            // Same as the invoker above, but it reads a single float for the yaw.
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdSyncTransformPositionRotationCompressed called on client.");
                return;
            }
            ((TransformSyncUnet) obj).CmdSyncTransformPositionRotationCompressed(reader.ReadVector3(), reader.ReadSingle());
        }
        
        /// <summary>
        /// On a host, which is also the server, the command body runs directly. On a pure client,
        /// it writes two header shorts, the command id, this object's netId and the arguments, then
        /// passes the message to SendCommandInternal.
        /// </summary>
        public void CallCmdSyncTransformPositionRotation(Vector3 position, Quaternion rotation)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("Command function CmdSyncTransformPositionRotation called on server.");
                return;
            }

            if (isServer)
            {
                CmdSyncTransformPositionRotation(position, rotation);
                return;
            }

            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)5);
            // This id must equal the one registered for InvokeCmdCmdSyncTransformPositionRotation,
            // or the server cannot dispatch the message.
            networkWriter.WritePackedUInt32((uint)kCmdCmdSyncTransformPositionRotation);
            networkWriter.Write(this.GetComponent<NetworkIdentity>().netId);
            // The write order must match the reads in the invoker: position first, then rotation.
            networkWriter.Write(position);
            networkWriter.Write(rotation);
            SendCommandInternal(networkWriter, 0, "CmdSyncTransformPositionRotation");
        }
        
        /// <summary>
        /// Compressed variant of the send above; the payload ends with one float instead of a
        /// quaternion.
        /// </summary>
        public void CallCmdSyncTransformPositionRotationCompressed(Vector3 position, float yRot)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("Command function CmdSyncTransformPositionRotationCompressed called on server.");
                return;
            }
            if (isServer)
            {
                CmdSyncTransformPositionRotationCompressed(position, yRot);
                return;
            }
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)5);
            networkWriter.WritePackedUInt32((uint)kCmdCmdSyncTransformPositionRotationCompressed);
            networkWriter.Write(this.GetComponent<NetworkIdentity>().netId);
            networkWriter.Write(position);
            networkWriter.Write(yRot);
            SendCommandInternal(networkWriter, 0, "CmdSyncTransformPositionRotationCompressed");
        }
        #endregion

        #region SyncEvent GeneratedReceivers
        // Sync Event InvokerFunction called in all classes closest to NetworkBehaviour
        protected static void InvokeSyncEventEventTSync
        (
            NetworkBehaviour obj,
            NetworkReader reader
        )
        {
            // Client-side receiver. It returns when nothing is subscribed here; otherwise it reads
            // position and rotation and raises the event locally, which reaches
            // SetTargetTransformData.
            if (!NetworkClient.active)
            {
                Debug.LogError("Event EventTSync called on server.");
                return;
            }
            if (((TransformSyncUnet) obj).EventTSync == null)
            {
                return;
            }
            ((TransformSyncUnet) obj).EventTSync(
                reader.ReadVector3(),
                reader.ReadQuaternion()
            );
        }
        
        /// <summary>
        /// Server-side broadcast of EventTSync. It logs an error and stops if no server is active;
        /// otherwise it writes the header, event id, netId, position and rotation for
        /// SendEventInternal.
        /// </summary>
        public void CallEventTSync(
            Vector3 pos,
            Quaternion rot)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Event EventTSync called on client.");
                return;
            }
        
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)7);
            networkWriter.WritePackedUInt32((uint)kEventEventTSync);
            networkWriter.Write(this.GetComponent<NetworkIdentity>().netId);
            networkWriter.Write(pos);
            networkWriter.Write(rot);
            SendEventInternal(networkWriter, 0, "EventTSync");
        }
        static int kEventEventTSync=-127220160;
        // Sync Event InvokerFunction called in all classes closest to NetworkBehaviour
        protected static void InvokeSyncEventEventTSyncCompressed
        (
            NetworkBehaviour obj,
            NetworkReader reader
        )
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("Event EventTSyncCompressed called on server.");
                return;
            }
            if (((TransformSyncUnet) obj).EventTSyncCompressed == null)
            {
                return;
            }
            ((TransformSyncUnet) obj).EventTSyncCompressed(
                reader.ReadVector3(),
                reader.ReadSingle()
            );
        }
        
        /// <summary>
        /// Compressed broadcast, with the same layout as CallEventTSync but a float in place of the
        /// quaternion.
        /// </summary>
        public void CallEventTSyncCompressed(
            Vector3 pos,
            float yRot)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Event EventTSyncCompressed called on client.");
                return;
            }
        
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)7);
            networkWriter.WritePackedUInt32((uint)kEventEventTSyncCompressed);
            networkWriter.Write(this.GetComponent<NetworkIdentity>().netId);
            networkWriter.Write(pos);
            networkWriter.Write(yRot);
            SendEventInternal(networkWriter, 0, "EventTSyncCompressed");
        }
        static int kEventEventTSyncCompressed=2015656417;
        #endregion

        public override int GetNetworkChannel() { return 3; }

        /// <summary>
        /// Runs once before the type is first used and registers both command invokers and both
        /// event receivers under their ids. The send methods read the same static fields, so sender
        /// and receiver agree on each id.
        /// </summary>
        static TransformSyncUnet()
        {
            kCmdCmdSyncTransformPositionRotation = -1705596087;
            NetworkBehaviour.RegisterCommandDelegate(typeof(TransformSyncUnet), kCmdCmdSyncTransformPositionRotation, new NetworkBehaviour.CmdDelegate (InvokeCmdCmdSyncTransformPositionRotation ));

            kCmdCmdSyncTransformPositionRotationCompressed = -1069520982;
            NetworkBehaviour.RegisterCommandDelegate(typeof(TransformSyncUnet), kCmdCmdSyncTransformPositionRotationCompressed, new NetworkBehaviour.CmdDelegate (InvokeCmdCmdSyncTransformPositionRotationCompressed ));

            kEventEventTSync = -127220160;
            NetworkBehaviour.RegisterEventDelegate(typeof(TransformSyncUnet), kEventEventTSync, new NetworkBehaviour.CmdDelegate(InvokeSyncEventEventTSync));

            kEventEventTSyncCompressed = 2015656417;
            NetworkBehaviour.RegisterEventDelegate(typeof(TransformSyncUnet), kEventEventTSyncCompressed, new NetworkBehaviour.CmdDelegate(InvokeSyncEventEventTSyncCompressed));

            // Registers the behaviour name with channel 3 for UNet's CRC check.
            NetworkCRC.RegisterBehaviour("TransformSyncUnet", 3);
        }
        
        #region Serialization code
        
        // happens in all classes closest to NetworkBehaviour 
        public override bool OnSerialize (NetworkWriter writer, bool forceAll)
        {
            // There are no sync variables, so nothing is written and the object is never reported
            // dirty.
            bool dirty = false;
            return dirty;
        }

        // happens in all classes closest to NetworkBehaviour 
        public override void OnDeserialize (NetworkReader reader, bool initialState)
        {
        }

        #endregion


        #endregion
    }
}
