/*
 * Connects a weapon manager with its networked counterpart on the same object. Calls named Send go
 * to the networked participant and are skipped when it is absent. Calls named On and Receive go to
 * the local weapon manager. The mediator registers itself as Mediator on every participant it
 * finds, and that is how the participants reach each other.
 */
namespace Ixnenor.MazeMilitia.Gameplaycode
{
    /// <summary>
    /// Mediator for the different parts of the weapon manager
    /// - networked
    /// - local
    /// </summary>
    public class WeaponManagerMediator
    {
        #region Member Fields

        /// <summary>
        /// The local participant that was passed to CreateInstance.
        /// </summary>
        private IWeaponManagerParticipant _weaponManager;
        /// <summary>
        /// The last participant found on the object other than the local one. It is null when there
        /// is none, which the checks below treat as offline play.
        /// </summary>
        private IWeaponManagerParticipant _weaponManagerNetworked;

        #endregion

        #region Constructors

        private WeaponManagerMediator(IWeaponManagerParticipant weaponManager)
        {
            _weaponManager = weaponManager;

            // The cast requires the participant to be a WeaponManager, and an InvalidCastException
            // is thrown otherwise.
            var interfaceComponents = InterfaceHelper.GetInterfaceComponents<IWeaponManagerParticipant>((WeaponManager)weaponManager, false);
            for (int i = 0; i < interfaceComponents.Count; i++)
            {
                interfaceComponents[i].Mediator = this;
                // The local manager is in this list too and receives the mediator, but it is not
                // stored as the networked participant.
                if (interfaceComponents[i] != weaponManager)
                {
                    _weaponManagerNetworked = interfaceComponents[i];
                }
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// The new mediator is not returned; the only references to it are the ones handed to the
        /// participants through Mediator.
        /// </summary>
        public static void CreateInstance(IWeaponManagerParticipant weaponManager)
        {
            var weaponManagerMediator = new WeaponManagerMediator(weaponManager);
        }

        #region Remote
        public bool IsServer()
        {
            // With no networked participant, this instance counts as the server.
            return _weaponManagerNetworked == null || _weaponManagerNetworked.IsServer();
        }

        public bool IsLocalPlayer()
        {
            // An AI-controlled manager is never the local player, even offline.
            return (_weaponManagerNetworked == null || _weaponManagerNetworked.IsLocalPlayer()) && !_weaponManager.IsAI;
        }

        public void SendWeaponChangedEvent(byte weaponId, byte upgradeLevel)
        {
            if (_weaponManagerNetworked != null)
            {
                _weaponManagerNetworked.SendWeaponChangedEvent(weaponId, upgradeLevel);
            }
        }

        public void SendWeaponFireEvent()
        {
            if (_weaponManagerNetworked != null)
            {
                _weaponManagerNetworked.SendWeaponFireEvent();
            }
        }

        public void SendWeaponReloadEvent()
        {
            if (_weaponManagerNetworked != null)
            {
                _weaponManagerNetworked.SendWeaponReloadEvent();
            }
        }

        public void SendThrowGrenadeEvent()
        {
            if (_weaponManagerNetworked != null)
            {
                _weaponManagerNetworked.SendThrowGrenadeEvent();
            }
        }
        #endregion

        #region Local
        /// <summary>
        /// Incoming network events arrive here and are passed on to the local manager.
        /// </summary>
        public void OnWeaponChangedListener(byte weaponId, byte upgradeLevel)
        {
            if (_weaponManager != null)
            {
                _weaponManager.OnWeaponChangedListener(weaponId, upgradeLevel);
            }
        }

        public void OnWeaponFire()
        {
            if (_weaponManager != null)
            {
                _weaponManager.OnWeaponFire();
            }
        }

        public void OnWeaponReload()
        {
            if (_weaponManager != null)
            {
                _weaponManager.OnWeaponReload();
            }
        }

        public void OnThrowGrenade()
        {
            if (_weaponManager != null)
            {
                _weaponManager.OnThrowGrenade();
            }
        }

        /// <summary>
        /// Ammo counts go out through the networked participant, and the matching Receive method
        /// below passes incoming counts to the local manager.
        /// </summary>
        public void SendWeaponAmmoCount(byte weaponId, int currentAmmo, int totalAmmo)
        {
            if (_weaponManagerNetworked != null)
            {
                _weaponManagerNetworked.SendWeaponAmmoCount(weaponId, currentAmmo, totalAmmo);
            }
        }

        public void ReceiveWeaponAmmoCount(byte weaponId, int currentAmmo, int totalAmmo)
        {
            if (_weaponManager != null)
            {
                _weaponManager.ReceiveWeaponAmmoCount(weaponId, currentAmmo, totalAmmo);
            }
        }

        public void SendYouPickedUpWeaponOf(int playerId)
        {
            if (_weaponManagerNetworked != null)
            {
                _weaponManagerNetworked.SendYouPickedUpWeaponOf(playerId);
            }
        }

        public void ReceiveYouPickedUpWeaponOf(int playerId)
        {
            if (_weaponManager != null)
            {
                _weaponManager.ReceiveYouPickedUpWeaponOf(playerId);
            }
        }
        #endregion

        #endregion
    }
}
