/*
 * Links a launcher shooter component with the other component on the same object that implements
 * the same participant interface, so that both sides talk through one shared mediator. The
 * constructor hands itself to every participant it finds and keeps the one that is not the given
 * shooter as the networked side. The Send methods for bullet direction, fire info and hits go to
 * that networked side, and the listener and receive methods pass incoming values back to the local
 * shooter. When the networked side is missing, the Send methods do nothing.
 */
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class BasicLauncherShooterMediator
    {
        IBasicLauncherShooterParticipant _basicLauncherShooter;
        IBasicLauncherShooterParticipant _basicLauncherShooterNetworked;

        private BasicLauncherShooterMediator(IBasicLauncherShooterParticipant basicLauncherShooter)
        {
            _basicLauncherShooter = basicLauncherShooter;

            // The cast throws if the participant is not a BasicLauncherShooter. If more than one
            // other participant is found, the last one in the list becomes the networked side.
            var instances = InterfaceHelper.GetInterfaceComponents<IBasicLauncherShooterParticipant>((BasicLauncherShooter)basicLauncherShooter, false);

            for (int i = 0; i < instances.Count; ++i)
            {
                instances[i].Mediator = this;
                if (instances[i] != basicLauncherShooter)
                {
                    _basicLauncherShooterNetworked = instances[i];
                }
            }
        }

        /// <summary>
        /// The new mediator is not returned and is reachable only through the Mediator property set
        /// on each participant.
        /// </summary>
        public static void CreateInstance(IBasicLauncherShooterParticipant basicLauncherShooter)
        {
            var mediatior = new BasicLauncherShooterMediator(basicLauncherShooter);
        }

        public bool IsLocalPlayer()
        {
            return (_basicLauncherShooter == null || _basicLauncherShooter.IsLocalPlayer()) && _basicLauncherShooter.IsAI == false;
        }

        public void SendBulletDirectionAndPosition(Vector3 bulletOuterPosition, Quaternion bulletDirection)
        {
            if (_basicLauncherShooterNetworked != null)
            {
                _basicLauncherShooterNetworked.SendBulletDirectionAndPosition(bulletOuterPosition, bulletDirection);
            }
        }

        public void OnSyncBulletDirectionAndPositionListener(Vector3 bulletOuterPosition, Quaternion bulletDirection)
        {
            if (_basicLauncherShooter != null)
            {
                _basicLauncherShooter.OnSyncBulletDirectionAndPositionListener(bulletOuterPosition, bulletDirection);
            }
        }

        public void SendFireInfo(int targetId, byte accessoryNo)
        {
            if (_basicLauncherShooterNetworked != null)
            {
                _basicLauncherShooterNetworked.SendFireInfo(targetId, accessoryNo);
            }
        }
        public void OnSendFireInfoListener(int targetId, byte accessoryNo)
        {
            if (_basicLauncherShooter != null)
            {
                _basicLauncherShooter.OnSendFireInfoListener(targetId, accessoryNo);
            }
        }

        public void SendBulletHit(int tId, byte hitCount)
        {
            if (_basicLauncherShooterNetworked != null)
            {
                _basicLauncherShooterNetworked.SendBulletHit(tId, hitCount);
            }
        }
        public void OnReceiveBulletHit(int tId, byte hitCount)
        {
            if (_basicLauncherShooter != null)
            {
                _basicLauncherShooter.OnReceiveBulletHit(tId, hitCount);
            }
        }
    }
}
