/*
 * Looks up players and their game objects by string or integer id through the GameManager
 * singleton. Each method returns null when no GameManager exists, and otherwise passes on whatever
 * GameManager returns.
 */
using System.Linq;
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    // Provides player instances from Game manager
    public class PlayerObjectProviderFromGameManager : IPlayerObjectProvider
    {

        public PlayerManager GetPlayer(string uniqueId)
        {
            PlayerManager playerManager = null;
            // Unity's overloaded bool check also treats a destroyed GameManager as absent.
            if (GameManager.Instance)
            {
                playerManager = GameManager.Instance.GetPlayerOfId(uniqueId);
            }
            return playerManager;
        }

        public GameObject GetPlayerObject(string uniqueId)
        {
            
            GameObject playerObject = null;
            if (GameManager.Instance)
            {
                playerObject = GameManager.Instance.GetPlayerObjectOfId(uniqueId);
                
            }

            return playerObject;
        }

        /// <summary>
        /// The integer overloads mirror the string ones, so callers can use either form of id.
        /// </summary>
        public PlayerManager GetPlayer(int id)
        {

            PlayerManager playerManager = null;
            if (GameManager.Instance)
            {
                playerManager = GameManager.Instance.GetPlayerOfId(id);

            }
            return playerManager;
        }

        public GameObject GetPlayerObject(int id)
        {

            GameObject playerObject = null;
            if (GameManager.Instance)
            {
                playerObject = GameManager.Instance.GetPlayerObjectOfId(id);

            }
            return playerObject;
        }
    }
}
