using System.Collections.Generic;
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    /// <summary>
    /// What WeaponCommonProperties drives in a weapon script: input flags, fire, reload,
    /// grenade, aim states, authority, damage, clip size, references and ammo counts.
    /// </summary>
    public interface IWeaponFunctions
    {
        bool FireInput { get; set; }
        bool ReloadInput { get; set; }
        bool ThrowGrenadeInput { get; set; }
        bool AimInput { get; set; }
        bool HasAuthorityToUse { get; }

        void fire();
        void reload();
        void ThrowGrenade();
        void doNormal();
        void doRetract();

        void InitializePlayerAuthority();
        void SetPlayerAuthorityStatus(bool isLocal);
        void UpdateDamage(float damageReceived);
        void UpdateClipSize(int clipSizeReceived);
        void SetReferences(List<Component> references);
        void UpdateAmmoCount(int currentAmmo, int totalAmmo);
    }
}
