/*
 * Holds the match configuration for the scene as a singleton. An incoming serialized start-data
 * string is deserialized, and its maze name is pushed to the game manager and the map-selection
 * UI. Each setting is then copied into the existing gameStartData object, and round-limit notices
 * are forwarded to that same object.
 */
using UnityEngine;
using Ixnenor.MazeMilitia.Gameplaycode;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class DataManager : MonoBehaviour
    {
        public static DataManager Instance;

        public GameStartData gameStartData = new GameStartData();
        public BroadcastData broadcastData = new BroadcastData();

        public void OnGameStartDataReceived(string gameStartDataString)
        {
            AssignGameStartData(Ixnenor.MazeMilitia.Gameplaycode.GameStartData.DeserializeGameStartData(gameStartDataString));
        }

        public void OnRoundLimitReached()
        {
            gameStartData.OnRoundLimitReached();
        }

        void AssignGameStartData(GameStartData receivedGameStartData)
        {
            com.ixnenor.mazemilitia.GameManager.Instance.Mazename = receivedGameStartData.MazeName;
            com.ixnenor.mazemilitia.UIManager.Instance.online_GameDataSetPanel.MapSelectButtons(receivedGameStartData.MazeName, true);
            torrelio.ui.mazemilitia.MainMenuManager.Instance.UnloadResourceImage(com.ixnenor.mazemilitia.UIManager.Instance.online_GameDataSetPanel.SelectedMapImage);
            
            // Fields are copied into the existing gameStartData rather than replacing it, so
            // handlers already attached to it stay attached and keep receiving events, such as the
            // roundTimeChangedAction subscriptions made by GameModeInjector.
            gameStartData.MazeName = receivedGameStartData.MazeName;
            gameStartData.MissionCredits = receivedGameStartData.MissionCredits;
            gameStartData.buyTime = receivedGameStartData.buyTime;
            gameStartData.RoundTime = receivedGameStartData.roundTime;
            gameStartData.roundLimit = receivedGameStartData.roundLimit;
            gameStartData.freezeTime = receivedGameStartData.freezeTime;
            gameStartData.noOfBots = receivedGameStartData.noOfBots;
            gameStartData.NoOfPlayers = receivedGameStartData.noOfPlayers;
        }
		
		

        void Awake()
        {
            // Only the first instance becomes Instance; later ones are ignored.
            if(Instance == null)
            {
                Instance = this;
            }
        }
    }
}
