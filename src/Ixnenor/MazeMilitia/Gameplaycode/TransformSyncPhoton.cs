/*
 * Carries the transform over Photon's serialization stream. The owner writes its position, then
 * either the yaw alone or the full rotation, and receivers read the same values in the same order
 * and pass them to the Mediator. RotationCompressed must agree on both ends, because the reader
 * casts according to it.
 */
using UnityEngine;
using UnityEngineExtension;


namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class TransformSyncPhoton : Photon.PunBehaviour, ITransformSyncParticipant, IPunObservable, IPlayerParticipant
    {
        public Transform myTransform;

        Vector3 _lastPositions;
        Quaternion _lastRotation;

        bool _isLocalPlayer;
        string setTargetTransformDataMethodName = "SetTargetTransformData";

        public bool RotationCompressed { get; set; }

        public TransformSyncMediator Mediator { get; set; }

        public bool IsAI { get; set; }

        public bool IsLocalPlayer()
        {
            return _isLocalPlayer;
        }



        /// <summary>
        /// Left empty because sending happens in OnPhotonSerializeView, which Photon calls for
        /// observed views.
        /// </summary>
        public void SendSyncData()
        {
        }

        [PunRPC]
        public void SetTargetTransformData(Vector3 pos, Quaternion rot)
        {
            if (IsLocalPlayer())
                return;

            Mediator.SetTargetTransformData(pos, rot);
        }


        public void SetTargetTransformData(Vector3 pos, float yRot)
        {
        }

       
        public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
        {           
            
            if (stream.isWriting)
            {
                stream.SendNext(myTransform.position);
                // The compressed form sends only eulerAngles.y as a float, dropping pitch and
                // roll.
                if (RotationCompressed)
                {
                    stream.SendNext(myTransform.eulerAngles.y);
                }
                else
                {
                    stream.SendNext(myTransform.rotation);
                }
            }
            else
            {
                if (RotationCompressed)
                {
                    // Reads follow the write order, position first. A flag that differs from the
                    // sender's would make the rotation cast fail.
                    Mediator.SetTargetTransformData((Vector3)stream.ReceiveNext(), (float)stream.ReceiveNext());
                }
                else
                {
                    Mediator.SetTargetTransformData((Vector3)stream.ReceiveNext(), (Quaternion)stream.ReceiveNext());
                }
            }
        }


        void Awake()
        {
            myTransform = transform;
        }


        void Start()
        {
            _isLocalPlayer = photonView.isMine;
        }
    }

}
