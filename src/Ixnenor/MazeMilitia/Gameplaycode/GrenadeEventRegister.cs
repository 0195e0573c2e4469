/*
 * Keeps a local player's first- and third-person grenade throwers in step. Initialize runs from
 * Awake and is guarded so it acts once. It copies the frag grenade limit from MainMenuManager onto
 * WeaponCommonProperties and the active thrower, then subscribes to death, round limit and the
 * active thrower's throw event. Each throw reports the weapon's object name to the menu and copies
 * the remaining usage count onto the other view, and round limit resets the active view. isFps
 * picks which view is active.
 */
using UnityEngine;
using torrelio.ui.mazemilitia;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class GrenadeEventRegister : MonoBehaviour
    {
        public bool isFps;

        public throwgrenade throwgrenade;
        public throwgrenade throwgrenadeThirdPerson;

        public PlayerManager player;

        /// <summary>
        /// Guards Initialize so a second call, public or from Awake, never adds handlers twice.
        /// </summary>
        private bool _isInitialized;

        void OnGrenadeThrown()
        {
            MainMenuManager.Instance.OnNonLauncherWeaponFired(gameObject.name);
            if (throwgrenade && throwgrenadeThirdPerson)
            {
                if (isFps)
                    throwgrenadeThirdPerson.usageCount = throwgrenade.usageCount;
                else
                    throwgrenade.usageCount = throwgrenadeThirdPerson.usageCount;
            }
        }

        void OnPlayerRespawned()
        {
            if (throwgrenade && throwgrenadeThirdPerson)
            {
                if (isFps)
                    throwgrenade.OnPlayerRespawned();
                else
                    throwgrenadeThirdPerson.OnPlayerRespawned();
            }
        }

        void OnRoundLimitReached()
        {
            // Both throwers must be set, though only the active view is reset.
            if (throwgrenade && throwgrenadeThirdPerson)
            {
                if (isFps)
                    throwgrenade.OnPlayerRespawned();
                else
                    throwgrenadeThirdPerson.OnPlayerRespawned();
            }
        }

        void OnPlayerDied()
        {
            OnPlayerRespawned();
        }

        public void Initialize()
        {
            if (!_isInitialized)
            {
                _isInitialized = true;

                GetComponent<WeaponCommonProperties>().usageLimit = MainMenuManager.Instance.fragGrenadeUsageLimit;

                if (player != null && player.weaponManager.IsLocalPlayer())
                {
                    player.playerDied += OnPlayerDied;
                    if (GameManager.Instance)
                        GameManager.Instance.roundLimitReached += OnRoundLimitReached;

                    if (isFps && throwgrenade)
                    {
                        throwgrenade.grenadeThrown += OnGrenadeThrown;
                        throwgrenade.usageLimit = MainMenuManager.Instance.fragGrenadeUsageLimit;
                    }
                    else if (throwgrenadeThirdPerson)
                    {
                        throwgrenadeThirdPerson.grenadeThrown += OnGrenadeThrown;
                        throwgrenadeThirdPerson.usageLimit = MainMenuManager.Instance.fragGrenadeUsageLimit;
                    }
                }
            }
        }

        void Awake()
        {
            Initialize();
        }

        /// <summary>
        /// Mirrors Initialize, but chooses the thrower by isFps alone.
        /// </summary>
        void OnDestroy()
        {
            if (player != null && player.weaponManager.IsLocalPlayer())
            {
                player.playerDied -= OnPlayerDied;

                if (GameManager.Instance)
                    GameManager.Instance.roundLimitReached -= OnRoundLimitReached;

                if (isFps)
                {
                    if (throwgrenade)
                        throwgrenade.grenadeThrown -= OnGrenadeThrown;
                }
                else
                {
                    if (throwgrenadeThirdPerson)
                        throwgrenadeThirdPerson.grenadeThrown -= OnGrenadeThrown;
                }
            }
        }
    }
}
