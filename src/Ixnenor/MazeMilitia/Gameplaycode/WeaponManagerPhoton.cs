/*
 * Relays one networked player's weapon events between the client that owns it and its copies on
 * other clients, using Photon RPCs. Each Send method acts only on the owned instance and
 * broadcasts to all clients, the sender included. Each matching receiver ignores the call on the
 * owner and passes it to Mediator everywhere else. Mediator must be assigned before any RPC
 * arrives, because the receivers call it without a null check.
 */
using Photon;
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class WeaponManagerPhoton : PunBehaviour, IWeaponManagerParticipant, IPlayerParticipant
    {
        public Transform myTransform;

        public bool IsLocalPlayer()
        {
            // Ownership comes from the PhotonView, so the same object returns true on one client
            // and false on all others.
            return photonView.isMine;
        }

        public WeaponManagerMediator Mediator { get; set; }
        public bool IsAI { get; set; }

        [PunRPC]
        public void ReceiveWeaponAmmoCount(byte weaponId, int currentAmmo, int totalAmmo)
        {
            // PhotonTargets.All also delivers the call to the sender, so this return keeps the
            // owner from handling its own event twice.
            if (IsLocalPlayer())
            {
                return;
            }
            Mediator.ReceiveWeaponAmmoCount(weaponId, currentAmmo, totalAmmo);
        }

        [PunRPC]
        public void OnThrowGrenade()
        {
            if (IsLocalPlayer())
            {
                return;
            }
            Mediator.OnThrowGrenade();
        }

        [PunRPC]
        public void OnWeaponChangedListener(byte weaponId, byte upgradeLevel)
        {
            if (IsLocalPlayer())
            {
                return;
            }
            Mediator.OnWeaponChangedListener(weaponId, upgradeLevel);
        }

        [PunRPC]
        public void OnWeaponFire()
        {
            if (IsLocalPlayer())
            {
                return;
            }
            Mediator.OnWeaponFire();
        }

        [PunRPC]
        public void OnWeaponReload()
        {
            if (IsLocalPlayer())
            {
                return;
            }
            Mediator.OnWeaponReload();
        }

        [PunRPC]
        public void ReceiveYouPickedUpWeaponOf(int playerId)
        {
            if (IsLocalPlayer())
            {
                return;
            }
            Mediator.ReceiveYouPickedUpWeaponOf(playerId);
        }

        public void SendThrowGrenadeEvent()
        {
            if (IsLocalPlayer())
            {
                // The string must match the receiver's method name exactly, and a rename that
                // misses it fails only at runtime.
                photonView.RPC("OnThrowGrenade", PhotonTargets.All);
            }
        }

        public bool IsServer()
        {
            // This checks whether the local client is the room's master client, which can be true
            // even when this player is remote.
            return PhotonNetwork.isMasterClient;
        }

        public void SendYouPickedUpWeaponOf(int playerId)
        {
            if (IsLocalPlayer())
            {
                photonView.RPC("ReceiveYouPickedUpWeaponOf", PhotonTargets.All, playerId);
            }
        }

        public void SendWeaponChangedEvent(byte weaponId, byte upgradeLevel)
        {
            if (IsLocalPlayer())
            {
                photonView.RPC("OnWeaponChangedListener", PhotonTargets.All, weaponId, upgradeLevel);
            }
        }

        public void SendWeaponFireEvent()
        {
            if (IsLocalPlayer())
            {
                photonView.RPC("OnWeaponFire", PhotonTargets.All);
            }
        }

        public void SendWeaponReloadEvent()
        {
            if (IsLocalPlayer())
            {
                photonView.RPC("OnWeaponReload", PhotonTargets.All);
            }
        }

        public void SendWeaponAmmoCount(byte weaponId, int currentAmmo, int totalAmmo)
        {
            if (IsLocalPlayer())
            {
                // The argument order and types must match ReceiveWeaponAmmoCount's signature, so
                // weaponId has to stay a byte.
                photonView.RPC("ReceiveWeaponAmmoCount", PhotonTargets.All, weaponId, currentAmmo, totalAmmo);
            }
        }

        private void Awake ()
        {
            myTransform = transform;
        }
    }
}
