namespace Ixnenor.MazeMilitia.Gameplaycode
{
    /// <summary>
    /// PlayerHealth and its Photon and UNet twins, paired by PlayerHealthMediator.
    /// </summary>
    public interface IPlayerHealthParticipant : IPlayerParticipant
    {
        PlayerHealthMediator Mediator { get; set; }

        void SendPlayerHealthData(float health);
        void SendPlayerKevlarHealthData(float health);
        void SendLastShooterName(int lastAmooShooterId);

        void SetHealth(float health);
        void SetKevlarHealth(float health);
        void SetLastAmmoShooter(int lastShooterId);
    }
}
