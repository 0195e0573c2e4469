/*
 * Declares what WeaponManager and its twins exchange: weapon switches, fire, reload, grenade
 * throws, ammo counts and weapon pick-ups, with each Send method matched by a receiving method
 * with the same arguments.
 */
namespace Ixnenor.MazeMilitia.Gameplaycode
{
    /// <summary>
    /// WeaponManager and its Photon and UNet twins, paired by WeaponManagerMediator.
    /// </summary>
    public interface IWeaponManagerParticipant : IPlayerParticipant
    {
        WeaponManagerMediator Mediator { get; set; }

        bool IsServer();

        /// <summary>
        /// Weapon id and upgrade level are bytes, so each stays within 0 to 255.
        /// </summary>
        void SendWeaponChangedEvent(byte weaponId, byte upgradeLevel);
        void SendWeaponFireEvent();
        void SendWeaponReloadEvent();
        void SendThrowGrenadeEvent();
        void SendWeaponAmmoCount(byte weaponId, int currentAmmo, int totalAmmo);
        void SendYouPickedUpWeaponOf(int playerId);

        void OnWeaponChangedListener(byte weaponId, byte upgradeLevel);
        void OnWeaponFire();
        void OnWeaponReload();
        void OnThrowGrenade();
        void ReceiveWeaponAmmoCount(byte weaponId, int currentAmmo, int totalAmmo);
        void ReceiveYouPickedUpWeaponOf(int playerId);
    }
}
