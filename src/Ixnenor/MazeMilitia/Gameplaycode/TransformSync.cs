/*
 * Smooths a remote player's position and rotation toward the latest received values. On the owning
 * client, it periodically asks the Mediator to send sync data. Incoming data arrives through
 * SetTargetTransformData, which also respawns a dead player whose received position has moved,
 * unless the four-second window after death is still open. Sending runs as a MovementEffects
 * coroutine in LateUpdate, cancelled with the GameObject.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class TransformSync : MonoBehaviour, ITransformSyncParticipant, IPlayerParticipant
    {
        public Transform myTransform;
        public PlayerManager playerManager;

        /// <summary>
        /// Seconds between sends, set in Start to 1/sendRate; at the default rate of 20 this is
        /// 0.05.
        /// </summary>
        float sendInterval;

        Vector3 _currentPosition;
        Vector3 _targetPosition;
        Quaternion _targetRotation;

        [SerializeField]
        bool _rotationCompressed = true;

        /// <summary>
        /// Kept so that StopTransformDataTransmission kills only this coroutine.
        /// </summary>
        MovementEffects.CoroutineHandle _dataSenderCoroutine;

        public float sendRate = 20f;
        public float smoothTime = 5f;
        public bool printLog = false;

        [SerializeField]
        bool _isAi = false;

        public bool IsAI
        {
            get { return _isAi; }
            set { _isAi = value; }
        }

        public TransformSyncMediator Mediator { get; set; }

        /// <summary>
        /// The setter pushes the value to the Mediator when one exists, so the network side uses
        /// the matching rotation format.
        /// </summary>
        public bool RotationCompressed
        {
            get { return _rotationCompressed; }
            set
            {
                _rotationCompressed = value;
                if (Mediator != null)
                {
                    Mediator.RotationCompressed = value;
                }
            }
        }


        Quaternion _currentRotation = Quaternion.identity;
        float _deltaTime;
        Vector3 _currentEulerAngles;

        /// <summary>
        /// Blocks respawn immediately, then starts the timer that reopens it after four seconds.
        /// </summary>
        public void OnPlayerDead()
        {
            respawnAllowed = false;
            MovementEffects.Timing.RunCoroutine(DeadPlayerRespawnTimeOut().CancelWith(gameObject));
        }

        public bool IsLocalPlayer()
        {
            return Mediator.IsLocalPlayer();
        }

        public void StartTransformDataTransmission()
        {
            if (IsLocalPlayer())
            {
                _dataSenderCoroutine = MovementEffects.Timing.RunCoroutine(TransformDataTransmiterCoroutine().CancelWith(gameObject), MovementEffects.Segment.LateUpdate);
            }
        }

        /// <summary>
        /// Toggling enabled switches Update on or off for remote copies only.
        /// </summary>
        public void StartReceivingTransformSync()
        {
            if (!IsLocalPlayer())
            {
                this.enabled = true;
            }
        }


        public void StopReceivingTransformSync()
        {
            if (!IsLocalPlayer())
            {
                this.enabled = false;
            }
        }

        public void StopTransformDataTransmission()
        {
            if (IsLocalPlayer())
            {
                MovementEffects.Timing.KillCoroutines(_dataSenderCoroutine);
            }
        }

      
        bool _receivedOnce = false;
       
        public void SetTargetTransformData(Vector3 pos, Quaternion rot)
        {
            _receivedOnce = true;

            _currentPosition = myTransform.position;
            _currentRotation = myTransform.rotation;

            _targetPosition = pos;
            _targetRotation = rot;

            // A dead player counts as respawned when the received position differs from the
            // current one and the post-death window has closed.
            if ((!FastImplementations.Equal(_currentPosition , _targetPosition, 1e-7f)) 
                && (!playerManager.IsAlive())
                && respawnAllowed)
            {
                playerManager.RespawnPlayer();
            }
        }

        public void SetTargetTransformData(Vector3 pos, float yRot)
        {
            _receivedOnce = true;

            _currentPosition = myTransform.position;
            _currentRotation = myTransform.rotation;

            _targetPosition = pos;


            if ((!FastImplementations.Equal(_currentPosition, _targetPosition, 1e-7f))
                && (!playerManager.IsAlive())
                && respawnAllowed
                )
            {
                
                playerManager.RespawnPlayer();
                playerManager.ShowPlayer();
            }

            _currentEulerAngles = _currentRotation.eulerAngles;
            // Only the yaw comes from the network; pitch and roll keep their current values. For
            // example, a yaw of 90 with current angles (0, 10, 0) targets (0, 90, 0).
            _targetRotation = Quaternion.Euler(_currentEulerAngles.x, yRot, _currentEulerAngles.z);
        }


        public void SendSyncData()
        {
            Mediator.SendSyncData();
        }


        void Awake()
        {

            myTransform = GetComponent<Transform>();

            TransformSyncMediator.CreateInstance(this, RotationCompressed);
        }

        float reciprocalOfSendInterval;

        IEnumerator Start()
        {
            sendInterval = 1f / sendRate;

            _currentRotation = myTransform.rotation;
            _currentPosition = myTransform.position;
            _targetRotation = _currentRotation;
            _targetPosition = _currentPosition;
            yield return null;
        }


        void Update()
        {
            // The owner moves its own transform, and before the first data arrives the targets
            // hold only the starting values.
            if (IsLocalPlayer()|| !_receivedOnce)
                return;


            if (printLog)
            {
                DebugHelper.Log(gameObject.name);
            }

            SyncTransformData();
        }


        void OnDestroy()
        {
            // After stopping the sender, the owner kills every MovementEffects coroutine, not just
            // this component's.
            StopTransformDataTransmission();

            if (IsLocalPlayer())
            {
                DebugHelper.Log(gameObject.name);
                MovementEffects.Timing.KillCoroutines();
            }
        }


        void SyncTransformData()
        {
            _deltaTime = Time.deltaTime;

            // Each frame closes deltaTime × smoothTime of the remaining gap. At 60 fps with
            // smoothTime 5 that is about 0.083, or roughly 8% per frame.
            _currentPosition = Vector3.Lerp(_currentPosition, _targetPosition, _deltaTime * smoothTime);
            _currentRotation = Quaternion.Lerp(_currentRotation, _targetRotation, _deltaTime * smoothTime);
            myTransform.position = _currentPosition;
            myTransform.rotation = _currentRotation;

           
        }


        System.Collections.Generic.IEnumerator<float> TransformDataTransmiterCoroutine()
        {
            // Sends, then waits sendInterval; the loop ends only when the coroutine is killed or
            // cancelled.
            while (true)
            {
                SendSyncData();
                yield return MovementEffects.Timing.WaitForSeconds(sendInterval);
            }

        }

        bool respawnAllowed = true;


        System.Collections.Generic.IEnumerator<float> DeadPlayerRespawnTimeOut()
        {
            respawnAllowed = false;
            yield return MovementEffects.Timing.WaitForSeconds(4f);
            respawnAllowed = true;
        }

    }


}
