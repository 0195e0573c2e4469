namespace Ixnenor.MazeMilitia.Gameplaycode
{
    /// <summary>
    /// PropackEffector and its Photon and UNet twins, paired by PropackEffectorMediator.
    /// </summary>
    public interface IPropackEffectParticipant : IPlayerParticipant
    {
        PropackEffectorMediator Mediator { get; set; }

        void SendPropackStatus(bool enabled);
        void ReceivePropackStatus(bool enabled);
    }
}
