namespace Ixnenor.MazeMilitia.Gameplaycode
{
    /// <summary>
    /// PlayerConfig and its Photon and UNet twins, paired by PlayerConfigMediator.
    /// </summary>
    public interface IPlayerConfigParticipant : IPlayerParticipant
    {
        PlayerConfigMediator Mediator { get; set; }

        void SendPlayerAvatarId(byte playerId);
        void ReceivePlayerAvatarId(byte playerId);
    }
}
