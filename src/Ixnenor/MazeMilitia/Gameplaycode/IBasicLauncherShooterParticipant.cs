/*
 * Declares the shot messages that BasicLauncherShooter and its network twins exchange: three send
 * methods, each matched by a receiving method with the same parameters.
 */
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    /// <summary>
    /// BasicLauncherShooter and its Photon and UNet twins, paired by BasicLauncherShooterMediator.
    /// </summary>
    public interface IBasicLauncherShooterParticipant : IPlayerParticipant
    {
        BasicLauncherShooterMediator Mediator { get; set; }

        void SendBulletDirectionAndPosition(Vector3 bop, Quaternion bd);
        void SendFireInfo(int tId, byte aNo);
        /// <summary>
        /// Hit count is a byte, so it stays within 0 to 255.
        /// </summary>
        void SendBulletHit(int tId, byte hitCount);

        void OnSyncBulletDirectionAndPositionListener(Vector3 bop, Quaternion bd);
        void OnSendFireInfoListener(int tId, byte aNo);
        void OnReceiveBulletHit(int tId, byte hitCount);
    }
}
