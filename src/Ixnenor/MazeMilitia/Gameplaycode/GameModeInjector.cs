/*
 * Builds one behaviour object per supported game mode and wires each to the round-time data held
 * by DataManager. It hands the behaviour for the current mode to GameModeManager, and again
 * whenever the mode changes. Setup runs two frames late in Start, and OnDestroy undoes the
 * subscriptions.
 */
using com.telvolin.framework;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class GameModeInjector : MonoBehaviour
    {
        Dictionary<GameMode, IGameMode> _gameModeBehaviourDictionary = null;
        bool _isRegistered = false;

		IEnumerator Start()
		{
			//Coroutine of WaitForEndOfFrame is called twice to ensure that Data Manager[which receives GameStartData] gets initialized before its use.
			yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

			// None shares the survival rules but gets its own instance. TeamdeathMatch, FlagMode
			// and BombMode have no entry.
			_gameModeBehaviourDictionary = new Dictionary<GameMode, IGameMode>()
			{
				{GameMode.DeathMatch, new DeathMatchBehaviour()},
				{GameMode.None, new SurvivalMatchBehaviour()},
				{GameMode.SurvivalMatch, new SurvivalMatchBehaviour()},
				{GameMode.HardcoreMode, new HardcoreModeBehaviour()}
			};

			// Registration comes before _isRegistered is set, so OnDestroy only unsubscribes what
			// was added. The mode-change handler is attached last, after every behaviour has its
			// round time.
			RegisterMethods();
			InjectDependentVariables();
			_isRegistered = true;

			GameModeManager.Instance.gameModeChanged += SetGameModeBehaviour;
			SetGameModeBehaviour(GameModeManager.Instance.gameMode);
		}
		
        public void SetGameModeBehaviour(GameMode gameMode)
        {
            // An unmapped mode such as BombMode is ignored, and the behaviour set earlier stays
            // active. If this is called before Start builds the dictionary, ContainsKey throws on
            // null.
            if (_gameModeBehaviourDictionary.ContainsKey(gameMode))
            {
                GameModeManager.Instance.InitializeGameModeBehaviour(_gameModeBehaviourDictionary[gameMode]);  
            }
        }

        private void RegisterMethods()
        {
           List<IGameMode> gameMosesBehaviours = new List<IGameMode>( _gameModeBehaviourDictionary.Values);

           for (int i = 0; i < gameMosesBehaviours.Count; i++)
           {
               DataManager.Instance.gameStartData.roundTimeChangedAction += gameMosesBehaviours[i].OnRoundTimeChanged;
           }
        }

        private void InjectDependentVariables()
        {
            List<IGameMode> gameMosesBehaviours = new List<IGameMode>(_gameModeBehaviourDictionary.Values);

            for (int i = 0; i < gameMosesBehaviours.Count; i++)
            {
                // Copies the round time as it is now; later changes reach the behaviours only
                // through OnRoundTimeChanged.
                gameMosesBehaviours[i].RoundTime = DataManager.Instance.gameStartData.RoundTime;
                gameMosesBehaviours[i].roundTimeEndCommand = new RoundTimeEndCommand();
            }
        }

        private void UnRegisterMethods()
        {
            List<IGameMode> gameMosesBehaviours = new List<IGameMode>(_gameModeBehaviourDictionary.Values);

            for (int i = 0; i < gameMosesBehaviours.Count; i++)
            {
                DataManager.Instance.gameStartData.roundTimeChangedAction -= gameMosesBehaviours[i].OnRoundTimeChanged;
            }
        }

        void OnDestroy()
        {
            // Guards against destruction before Start finishes, while the dictionary is still
            // null.
            if (_isRegistered)
            {
                UnRegisterMethods();
            }
			
			GameModeManager.Instance.gameModeChanged -= SetGameModeBehaviour;
        }

    }
}
