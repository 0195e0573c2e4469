/*
 * Keeps the local player's first- and third-person pulse pistols in step. Start subscribes to
 * round limit and to the fire event of the view picked by isFps, falling back to the third-person
 * pistol when the first-person one is unset; OnDestroy removes them. Each shot reports this
 * object's name to the menu and copies usageCount to the other view.
 */
using UnityEngine;
namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class PulsePistolHelper : MonobehaviorBase
    {
        public bool isFps;

        public pulser pulser;
        public pulserThirdPerson pulserThirdPerson;

        public PlayerManager player;

        void OnFired()
        {
            torrelio.ui.mazemilitia.MainMenuManager.Instance.OnNonLauncherWeaponFired(gameObject.name);
            // Syncing needs both pistols; with one missing, only the menu is told.
            if (pulser && pulserThirdPerson)
            {
                if (isFps)
                    pulserThirdPerson.usageCount = pulser.usageCount;
                else
                    pulser.usageCount = pulserThirdPerson.usageCount;
            }
        }

        void OnPlayerRespawned()
        {
            if (pulser && pulserThirdPerson)
            {
                if (isFps)
                    pulser.OnPlayerRespawned();
                else
                    pulserThirdPerson.OnPlayerRespawned();
            }
        }

        void OnRoundLimitReached()
        {
            // Round limit is handled like a respawn of the active pistol.
            if (pulser && pulserThirdPerson)
            {
                if (isFps)
                    pulser.OnPlayerRespawned();
                else
                    pulserThirdPerson.OnPlayerRespawned();
            }
        }

        void Start()
        {
            if (player != null && player.weaponManager.IsLocalPlayer())
            {
                if (GameManager.Instance)
                    GameManager.Instance.roundLimitReached += OnRoundLimitReached;

                if (isFps && pulser)
                {
                    pulser.fireEvent += OnFired;
                }
                else if (pulserThirdPerson)
                {
                    pulserThirdPerson.fireEvent += OnFired;
                }
            }
        }

        void OnDestroy()
        {
            if (player != null && player.weaponManager.IsLocalPlayer())
            {
                if (GameManager.Instance)
                    GameManager.Instance.roundLimitReached -= OnRoundLimitReached;

                // OnDestroy picks the view as Start does, with its fallback.
                if (isFps && pulser)
                {
                    if (pulser)
                        pulser.fireEvent -= OnFired;
                }
                else
                {
                    if (pulserThirdPerson)
                        pulserThirdPerson.fireEvent -= OnFired;
                }
            }
        }
    }
}
