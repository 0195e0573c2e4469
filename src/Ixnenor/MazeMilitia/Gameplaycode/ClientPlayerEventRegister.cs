/*
 * Hooks the player manager's minimap item and minimap items controller to that manager's death and
 * respawn events, and unhooks the same four pairs.
 */
namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class ClientPlayerEventRegister : IEventRegister
    {
        public void RegisterEvent(EventRegister eventRegister)
        {
            eventRegister.playerManager.playerDied += eventRegister.playerManager.miniMapItem.OnPlayerDied;
            eventRegister.playerManager.playerDied += eventRegister.playerManager.minimapsItemsController.OnPlayerDied;

            eventRegister.playerManager.playerRespawned += eventRegister.playerManager.miniMapItem.OnPlayerRespawn;
            eventRegister.playerManager.playerRespawned += eventRegister.playerManager.minimapsItemsController.OnPlayerRespawn;
        }

        /// <summary>
        /// Pass the same EventRegister used for registration: a delegate is removed only when both
        /// the target object and the method match, so swapped minimap objects would stay
        /// subscribed.
        /// </summary>
        public void UnRegisterEvent(EventRegister eventRegister)
        {
            eventRegister.playerManager.playerDied -= eventRegister.playerManager.miniMapItem.OnPlayerDied;
            eventRegister.playerManager.playerDied -= eventRegister.playerManager.minimapsItemsController.OnPlayerDied;

            eventRegister.playerManager.playerRespawned -= eventRegister.playerManager.miniMapItem.OnPlayerRespawn;
            eventRegister.playerManager.playerRespawned -= eventRegister.playerManager.minimapsItemsController.OnPlayerRespawn;
        }
    }
}
