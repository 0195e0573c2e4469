/*
 * Keeps a player's first- and third-person molotov components in step and turns auto shoot off
 * while this object is enabled. Start looks up both components by this object's name in the root
 * PlayerManager's weapon dictionaries, the first-person one only for the local player. It then
 * subscribes to the active view's fire event, and adds death and round-limit handlers only for the
 * local player. Each shot reports the name to the menu and copies the usage count to the other
 * view.
 */
using UnityEngine;
using torrelio.ui.mazemilitia;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class MolotovEventRegister : MonoBehaviour
    {
        public bool isFps;

        private molotov _molotov;
        private molotovThirdPerson _molotovThirdPerson;

        void OnMolotovFired()
        {
            MainMenuManager.Instance.OnNonLauncherWeaponFired(gameObject.name);
            if (isFps)
                _molotovThirdPerson.usageCount = _molotov.usageCount;
            else if (_molotov)
                _molotov.usageCount = _molotovThirdPerson.usageCount;
        }

        void OnPlayerRespawned()
        {
            if (isFps)
                _molotov.OnPlayerRespawned();
            else
                _molotovThirdPerson.OnPlayerRespawned();
        }

        void OnRoundLimitReached()
        {
            // Round limit resets only the active view's molotov, through its respawn handler.
            if (isFps)
                _molotov.OnPlayerRespawned();
            else
                _molotovThirdPerson.OnPlayerRespawned();
        }

        void OnPlayerDied()
        {
            OnPlayerRespawned();
        }

        void Awake()
        {
        }

        /// <summary>
        /// OnEnable and OnDisable pair up so auto shoot is off exactly while this object is
        /// enabled. Here the player is found with GetComponentInParent, but Start uses the root.
        /// </summary>
        void OnEnable()
        {
            var player = GetComponentInParent<PlayerManager>();
            if (player)
            {
                player.SwitchOnAutoShoot(false);
            }
        }

        void Start()
        {
            var player = transform.root.GetComponent<PlayerManager>();

            if (player != null)
            {
                if (player.weaponManager.IsLocalPlayer())
                {
                    player.playerDied += OnPlayerDied;
                    if (GameManager.Instance)
                        GameManager.Instance.roundLimitReached += OnRoundLimitReached;
                }

                if (player != null)
                {
                    // _molotov is looked up only for the local player; the third-person component
                    // is looked up for everyone.
                    if (player.weaponManager.IsLocalPlayer())
                        _molotov = player.weaponManager.weapons[gameObject.name].GetComponent<molotov>();
                    _molotovThirdPerson = player.weaponManager.weaponsThirdPerson[gameObject.name].GetComponent<molotovThirdPerson>();
                }
            }

            if (isFps)
                _molotov.molotovFired += OnMolotovFired;
            else
                _molotovThirdPerson.molotovFired += OnMolotovFired;
        }

        void OnDisable()
        {
            var player = GetComponentInParent<PlayerManager>();
            if (player)
            {
                player.SwitchOnAutoShoot(true);
            }
        }

        void OnDestroy()
        {
            var player = transform.root.GetComponent<PlayerManager>();

            if (player != null && player.weaponManager.IsLocalPlayer())
            {
                player.playerDied -= OnPlayerDied;

                if (GameManager.Instance)
                    GameManager.Instance.roundLimitReached -= OnRoundLimitReached;
            }

            // Unsubscribes from the same view that Start subscribed to, chosen by isFps.
            if (isFps)
            {
                if (_molotov)
                    _molotov.molotovFired -= OnMolotovFired;
            }
            else
            {
                if (_molotovThirdPerson)
                    _molotovThirdPerson.molotovFired -= OnMolotovFired;
            }
        }
    }
}
