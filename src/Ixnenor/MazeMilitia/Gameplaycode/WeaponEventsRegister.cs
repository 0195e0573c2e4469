/*
 * Connects the local player's weapon input events to this weapon's WeaponCommonProperties while
 * the weapon is enabled, and disconnects them when it is disabled. Awake finds the properties on
 * this object and a WeaponManager in a parent, then takes the input trigger from that manager's
 * player manager.
 */
using torrelio.ui.mazemilitia;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    using UnityEngine;
    using MovementEffects;

    public class WeaponEventsRegister : MonoBehaviour
    {
        private WeaponsInputTrigger inputTrigger;
        private WeaponManager weaponManager;
        public WeaponCommonProperties weaponCommonProperties;
        private bool _isRegistered;

        public virtual void Awake()
        {
            weaponCommonProperties = GetComponent<WeaponCommonProperties>();
            weaponManager = GetComponentInParent<WeaponManager>();
            // Requires a WeaponManager in a parent, and that manager needs a player manager;
            // otherwise this line throws.
            inputTrigger = weaponManager.playerManager.inputTrigger;
        }

        public virtual void OnEnable()
        {
            // Only the local player's weapon subscribes, so remote copies never get input.
            // _isRegistered records the subscription so that OnDisable removes only what was
            // added.
            if (weaponCommonProperties != null && inputTrigger != null && weaponManager != null && weaponManager.IsLocalPlayer())
            {
                _isRegistered = true;
                inputTrigger.fireEvent += weaponCommonProperties.OnFireInputTriggered;
                inputTrigger.reloadEvent += weaponCommonProperties.OnReloadInputTriggered;
                inputTrigger.aimEvent += weaponCommonProperties.OnAimInputTriggered;
                inputTrigger.throwGrenadeEvent += weaponCommonProperties.OnThrowGrenadeInputTriggered;
            }
        }

        public virtual void OnDisable()
        {
            if (_isRegistered && weaponCommonProperties != null && inputTrigger != null)
            {
                inputTrigger.fireEvent -= weaponCommonProperties.OnFireInputTriggered;
                inputTrigger.reloadEvent -= weaponCommonProperties.OnReloadInputTriggered;
                inputTrigger.aimEvent -= weaponCommonProperties.OnAimInputTriggered;
                inputTrigger.throwGrenadeEvent -= weaponCommonProperties.OnThrowGrenadeInputTriggered;
            }
        }
    }
}
