namespace Ixnenor.MazeMilitia.Gameplaycode
{
    /// <summary>
    /// PlayerManager and its Photon and UNet twins, paired by PlayerManagerMediator.
    /// </summary>
    public interface IPlayerManagerParticipant : IPlayerParticipant
    {
        PlayerManagerMediator Mediator { get; set; }

        bool IsServer();
        void RestartGame();
        void RespawnPlayer();
        void SendKillCount(short killCount);
        void ReceiveKillCount(short killCount);
        void SendDeathCount(short deathCount);
        void ReceiveDeathCount(short deathCount);
        void SendAvailabilityMessage();
        void ReceivedAvailabilityMessage();
    }
}
