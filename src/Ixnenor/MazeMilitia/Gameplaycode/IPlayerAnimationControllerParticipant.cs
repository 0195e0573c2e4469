namespace Ixnenor.MazeMilitia.Gameplaycode
{
    /// <summary>
    /// PlayerAnimationController and its Photon and UNet twins, paired by
    /// PlayerAnimationControllerMediator.
    /// </summary>
    public interface IPlayerAnimationControllerParticipant : IPlayerParticipant
    {
        PlayerAnimationControllerMediator Mediator { get; set; }

        void ChangeAnimationClientMethod(string trigger);
        void SendAnimationParametersClientMethod(float horizontal, float vertical);

        void ChangeAnimation(string trigger);
        void SetReceivedAnimationParameterValues(float horizontal, float vertical);
    }
}
