/*
 * Holds the current game mode as a singleton and notifies listeners when it is set. The rules for
 * the active mode live in gameModeBehaviourContext, and GameModeInjector supplies the behaviour
 * for each mode. Damage, respawn, gate-opening and round-timer calls are all forwarded to that
 * context. The second namespace block declares the GameMode enum.
 */
using UnityEngine;
using Ixnenor.MazeMilitia.Gameplaycode;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class GameModeManager : MonoBehaviour
    {
        public delegate void GameModeChanged(GameMode gameMode);

        public static GameModeManager Instance;
        public GameModeChanged gameModeChanged;

        public GameMode gameMode = GameMode.None;
        public GameModeBehaviourContext gameModeBehaviourContext = new GameModeBehaviourContext();

        /// <summary>
        /// Assigning through this property raises gameModeChanged even when the value is unchanged;
        /// writing the public gameMode field directly raises nothing.
        /// </summary>
        public GameMode GameMode
        {
            get
            {
                return gameMode;
            }
            set
            {
                gameMode = value;
                OnGameModeChanged(gameMode);
            }
        }

        public void OnGameModeChanged(GameMode gameMode)
        {
            if(gameModeChanged != null)
            {
                gameModeChanged(gameMode);
            }
        }
		
		public void RegisterGameModeInitializationCallback(System.Action callback, bool register = true)
		{
			if(register)
			{
				gameModeBehaviourContext.gameModeInitialized += callback;
			}
			else
			{
				gameModeBehaviourContext.gameModeInitialized -= callback;
			}
		}

        /// <summary>
        /// Matching is exact and case-sensitive. Any other name, including null, gives None, so
        /// "teamdeathmatch" yields None.
        /// </summary>
        public GameMode GetGameModeBy(string gameModeName)
        {

            GameMode mode = GameMode.None;
            switch (gameModeName)
            {
                case "DeathMatch":
                    mode = GameMode.DeathMatch;
                    break;

                case "SurvivalMatch":
                    mode = GameMode.SurvivalMatch;
                    break;

                case "TeamdeathMatch":
                    mode = GameMode.TeamdeathMatch;
                    break;

                case "HardcoreMode":
                    mode = GameMode.HardcoreMode;
                    break;

                case "FlagMode":
                    mode = GameMode.FlagMode;
                    break;

                case "BombMode":
                    mode = GameMode.BombMode;
                    break;
            }
            return mode;
        }

        public void SetGameMode(GameMode gameMode)
        {
            this.gameMode = gameMode;
            OnGameModeChanged(gameMode);
        }

        /// <summary>
        /// Behaves like setting the property: it stores the mapped mode, then notifies listeners.
        /// </summary>
        public void SetGameMode(string gameModeName)
        {
            gameMode = GetGameModeBy(gameModeName);
            OnGameModeChanged(gameMode);
        }

        /// <summary>
        /// Replaces the behaviour that every forwarding method below works against.
        /// </summary>
        public void InitializeGameModeBehaviour(IGameMode gameModeBehaviour)
        {
            gameModeBehaviourContext.SetGameModeBehaviour(gameModeBehaviour);
        }

        public void StartRoundTimer()
        {
            gameModeBehaviourContext.StartRoundTime();
        }
        public void StartRoundTimer(int seconds)
        {
            DebugHelper.Log("Start Round time called in GameMode Manager : " + seconds);
            gameModeBehaviourContext.StartRoundTime(seconds);
        }

        public float GetApplicableDamage(float damageValue)
        {
            return gameModeBehaviourContext.GetApplicableDamage(damageValue);
        }

        public void OnLocalPlayerDied()
        {
            gameModeBehaviourContext.OnLocalPlayerDiedInGame();
        }

        public bool CanPlayerOpenGate()
        {
            return gameModeBehaviourContext.CanOpenGate();
        }

		public bool IsRespawnable()
		{
			return gameModeBehaviourContext.IsRespawnable();
		}

        public void RegisterMethods(System.Action<float, System.Action> startRoundTimeAction, System.Action<System.Action, bool> localPlayerDiedAction)
        {
            gameModeBehaviourContext.RegisterMethods(startRoundTimeAction, localPlayerDiedAction);
        }

        public void AssignMethods(System.Action<float, System.Action> startRoundTimeAction, System.Action<System.Action, bool> localPlayerDiedAction)
        {
            gameModeBehaviourContext.AssignMethods(startRoundTimeAction, localPlayerDiedAction);
        }

        void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }

        }


    }
}

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    /// <summary>
    /// None is declared last, so default(GameMode) is DeathMatch, value 0; this is why the gameMode
    /// field is initialized to None explicitly.
    /// </summary>
    public enum GameMode
    {
        DeathMatch,
        SurvivalMatch,
        TeamdeathMatch,
        HardcoreMode,
        FlagMode,
        BombMode,
        None
    }

}
