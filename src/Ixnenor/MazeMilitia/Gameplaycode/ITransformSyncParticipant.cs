using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    /// <summary>
    /// TransformSync and its Photon and UNet twins, paired by TransformSyncMediator.
    /// </summary>
    public interface ITransformSyncParticipant : IPlayerParticipant
    {
        TransformSyncMediator Mediator { get; set; }

        bool RotationCompressed { get; set; }

        void SendSyncData();
        void SetTargetTransformData(Vector3 pos, Quaternion rot);
        void SetTargetTransformData(Vector3 pos, float yRot);
    }
}
