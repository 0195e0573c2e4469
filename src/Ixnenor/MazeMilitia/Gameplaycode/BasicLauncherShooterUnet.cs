using UnityEngine;
using UnityEngine.Networking;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class BasicLauncherShooterUnet : NetworkBehaviour, IBasicLauncherShooterParticipant, IPlayerParticipant
    {
        #region Implementation of IParticipant

        public BasicLauncherShooterMediator Mediator { get; set; }

        public bool IsAI { get; set; }

        #endregion

        #region Implementation of IBasicLauncherShooterParticipant

        public delegate void BulletDirectionAndPositionSendEvent(Vector3 bulletOuterPosition, Quaternion bulletDirection);

        public delegate void FireInfoSendEvent(int targetName, byte accessoryNo);

        #endregion

        [SyncEvent]
        public event BulletDirectionAndPositionSendEvent EventBulletDirectionAndPositionSend;

        [SyncEvent]
        public event FireInfoSendEvent EventFireInfoSend;
        [SyncEvent]
        public event FireInfoSendEvent EventBulletHitSend;

        /// <summary>
        /// Called on the server when bullet outer position and direction were sent by a client. Raises the
        /// EventBulletDirectionAndPositionSend event for all players in game.
        /// </summary>
        /// <param name="bulletOuterPosition"></param>
        /// <param name="bulletDirection"></param>
        public void OnEventBulletDirectionAndPositionSend(Vector3 bulletOuterPosition, Quaternion bulletDirection)
        {
            if (EventBulletDirectionAndPositionSend != null)
            {
                EventBulletDirectionAndPositionSend(bulletOuterPosition, bulletDirection);
            }
        }

        public void OnEventFireInfoSend(int targetName, byte accessoryNo)
        {
            if (EventFireInfoSend != null)
            {
                EventFireInfoSend(targetName, accessoryNo);
            }
        }

        public void OnEventSendBulletHit(int targetName, byte bulletHit)
        {
            if (EventBulletHitSend != null)
            {
                EventBulletHitSend(targetName, bulletHit);
            }
        }

        /// <summary>
        /// Returns true if the current player is local player in game.
        /// </summary>
        /// <returns></returns>
        public bool IsLocalPlayer()
        {
            return Mediator.IsLocalPlayer();
        }

        /// <summary>
        /// Sends bullet outer position and direction to server with command CmdSendBulletDirectionAndPosition method.
        /// Server calls event EventBulletDirectionAndPositionSend in which invokes OnSyncBulletDirectionAndPositionListener
        /// method.
        /// </summary>
        /// <param name="bop">Bullet outer position</param>
        /// <param name="bd">Bullet direction</param>
        [Client]
        public void SendBulletDirectionAndPosition(Vector3 bop, Quaternion bd)
        {
            // Send information from client to Server
            if (IsLocalPlayer())
            {
                CmdSendBulletDirectionAndPosition(bop, bd);
            }
        }

        /// <summary>
        /// Invoked when players receive the EventBulletDirectionAndPositionSend event with bop - bullet outer position
        /// and bd - bullet direction. Remote players pass the values to the mediator; the local player ignores them.
        /// </summary>
        /// <param name="bop">Bullet outer position</param>
        /// <param name="bd">Bullet direction</param>
        public void OnSyncBulletDirectionAndPositionListener(Vector3 bop, Quaternion bd)
        {
            if (IsLocalPlayer()) return;

            Mediator.OnSyncBulletDirectionAndPositionListener(bop, bd);
        }

        /// <summary>
        /// Sends fire information to server with command CmdSendFireInfo.
        /// Server calls event EventFireInfoSend in which invokes OnSendFireInfoListener method.
        /// </summary>
        /// <param name="tId">Target gameObject Id</param>
        /// <param name="aNo">Target gameObject Accessory no.</param>
        [Client]
        public void SendFireInfo(int tId, byte aNo)
        {
            // Send information from client to Server
            if (IsLocalPlayer())
            {
                CmdSendFireInfo(tId, aNo);
            }
        }

        /// <summary>
        /// Invoked when players receive the EventFireInfoSend event with tId - target gameObject Id and
        /// aNo - Target gameObject Accessory no. Remote players pass the values to the mediator; the local player
        /// ignores them.
        /// </summary>
        /// <param name="tId">Target gameObject Id</param>
        /// <param name="aNo">Target gameObject Accessory no.</param>
        public void OnSendFireInfoListener(int tId, byte aNo)
        {
            if (IsLocalPlayer()) return;

            Mediator.OnSendFireInfoListener(tId, aNo);
        }

        /// <summary>
        /// Sends bullet hit information to server with command CmdSendBulletHit.
        /// Server calls event EventBulletHitSend in which invokes OnReceiveBulletHit method.
        /// </summary>
        /// <param name="tId">Target gameObject Id</param>
        /// <param name="hitCount">Target gameObject Hit count.</param>
        [Client]
        public void SendBulletHit(int tId, byte hitCount)
        {
            // Send information from client to Server
            if (IsLocalPlayer())
            {
                CmdSendBulletHit(tId, hitCount);
            }
        }

        /// <summary>
        /// Invoked when players receive the EventBulletHitSend event with tId - target gameObject Id and
        /// hitCount - Target gameObject Hit count. Remote players pass the values to the mediator; the local player
        /// ignores them.
        /// </summary>
        /// <param name="tId">Target gameObject Id</param>
        /// <param name="hitCount">Target gameObject Hit count.</param>
        public void OnReceiveBulletHit(int tId, byte hitCount)
        {
             if (IsLocalPlayer()) return;

            Mediator.OnReceiveBulletHit(tId, hitCount);
        }

        #region UnityMethods

        private void OnEnable()
        {
            EventBulletDirectionAndPositionSend += OnSyncBulletDirectionAndPositionListener;
            EventFireInfoSend += OnSendFireInfoListener;
            EventBulletHitSend += OnReceiveBulletHit;
        }

        private void OnDisable()
        {
            EventBulletDirectionAndPositionSend -= OnSyncBulletDirectionAndPositionListener;
            EventFireInfoSend -= OnSendFireInfoListener;
            EventBulletHitSend -= OnReceiveBulletHit;
        }

        #endregion

        #region NetworkingMethods

        // Allow Cmd's to be called from Client
        [Command]
        private void CmdSendBulletDirectionAndPosition(Vector3 bulletOuterPosition, Quaternion bulletDirection)
        {
            OnEventBulletDirectionAndPositionSend(bulletOuterPosition, bulletDirection);
        }

        /// <summary>
        /// Command invokes every time when client sends shoot information.
        /// </summary>
        /// <param name="targetName"></param>
        /// <param name="accessoryNo"></param>
        [Command]
        public void CmdSendFireInfo(int targetName, byte accessoryNo)
        {
            OnEventFireInfoSend(targetName, accessoryNo);
        }

        /// <summary>
        /// Command invokes every time when bullet hit player.
        /// </summary>
        /// <param name="targetName"></param>
        /// <param name="bulletHit"></param>
        [Command]
        public void CmdSendBulletHit(int targetName, byte bulletHit)
        {
            OnEventSendBulletHit(targetName, bulletHit);
        }

        #endregion
    }
}
