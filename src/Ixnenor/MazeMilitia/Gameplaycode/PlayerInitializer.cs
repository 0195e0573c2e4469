/*
 * Offline start-up of a player made from the player prefab (PrefabManager adds it in offline and
 * AI play). With no network component, nothing echoes the player's name back, so a frame after
 * the player starts this component does what the echo would: it names the player ("Bot" for AI
 * players, else the profile name) and hands the name to PlayerId, which registers the player with
 * GameManager and, for the local player, initialises it and its weapons. isTutorial marks the
 * player as the tutorial's, which the tutorial names (and so initialises) after its opening, and
 * where WeaponManager gives no weapon at start; initWeaponEarly then hands the primary gun out at
 * once instead of waiting for the tutorial to do it.
 */
using System.Collections;
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class PlayerInitializer : MonoBehaviour
    {
        public PlayerManager player;
        public bool initWeaponEarly = true;
        public string defaultPlayerName = "Player";
        public string aiPlayerName = "Bot";

        [SerializeField]
        private bool _isTutorial;

        public bool isTutorial
        {
            get
            {
                return _isTutorial;
            }
            set
            {
                _isTutorial = value;
                PlayerManager manager = GetPlayer();
                if (manager != null)
                {
                    manager.isInTutorial = value;
                }
            }
        }

        IEnumerator Start()
        {
            player = GetPlayer();
            player.isInTutorial = _isTutorial;

            // Lets every Start of the player run first, and the spawner set the player's id.
            yield return null;

            // The tutorial names its player itself when it hands the player over.
            if (!_isTutorial)
            {
                player.playerId.SetReceivedPlayerName(GetPlayerName());
            }

            if (initWeaponEarly && _isTutorial && player.IsLocalPlayer())
            {
                player.weaponManager.OnWeaponRequested(WeaponSetManager.Instance.PrimaryGun);
            }
        }

        private string GetPlayerName()
        {
            if (player.IsAI)
            {
                return aiPlayerName;
            }

            if (torrelio.ui.mazemilitia.DataManager.Instance != null && !string.IsNullOrEmpty(torrelio.ui.mazemilitia.DataManager.Instance.Gamedata.playerProfile.playerName))
            {
                return torrelio.ui.mazemilitia.DataManager.Instance.Gamedata.playerProfile.playerName;
            }
            return defaultPlayerName;
        }

        /// <summary>
        /// The prefab's reference may still point at the prefab asset, so the player on this
        /// object is used.
        /// </summary>
        private PlayerManager GetPlayer()
        {
            if (player == null || player.gameObject != gameObject)
            {
                player = GetComponent<PlayerManager>();
            }
            return player;
        }
    }
}
