/*
 * Holds the current game mode's rules (set by GameModeInjector) and applies them for
 * GameModeManager: the round timer with the mode's end command, and the respawn UI when the local
 * player dies. The UI methods (InGamePlayUi.StartRoundTimeCountDown and EnableRespawningUI) are
 * handed in through RegisterMethods or AssignMethods. Until a mode is set, damage is unchanged and
 * gates and respawning are allowed.
 */
using System;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class GameModeBehaviourContext
    {
        public Action gameModeInitialized;

        private IGameMode _gameModeBehaviour;
        private Action<float, Action> _startRoundTimeAction;
        private Action<Action, bool> _localPlayerDiedAction;
        private readonly ICommand _localPlayerRespawnerCommand = new LocalPlayerRespawnerCommand();

        public void SetGameModeBehaviour(IGameMode gameModeBehaviour)
        {
            _gameModeBehaviour = gameModeBehaviour;
            if (gameModeInitialized != null)
            {
                gameModeInitialized();
            }
        }

        public void RegisterMethods(Action<float, Action> startRoundTimeAction, Action<Action, bool> localPlayerDiedAction)
        {
            _startRoundTimeAction += startRoundTimeAction;
            _localPlayerDiedAction += localPlayerDiedAction;
        }

        public void AssignMethods(Action<float, Action> startRoundTimeAction, Action<Action, bool> localPlayerDiedAction)
        {
            _startRoundTimeAction = startRoundTimeAction;
            _localPlayerDiedAction = localPlayerDiedAction;
        }

        /// <summary>
        /// Starts the full round time of the current mode.
        /// </summary>
        public void StartRoundTime()
        {
            if (_gameModeBehaviour != null)
            {
                StartRoundTime(_gameModeBehaviour.RoundTime * 60);
            }
        }

        public void StartRoundTime(int seconds)
        {
            if (_gameModeBehaviour != null && _startRoundTimeAction != null)
            {
                _startRoundTimeAction(seconds, OnRoundTimeEnded);
            }
        }

        public float GetApplicableDamage(float damage)
        {
            return _gameModeBehaviour != null ? _gameModeBehaviour.GetApplicableDamage(damage) : damage;
        }

        public void OnLocalPlayerDiedInGame()
        {
            if (_localPlayerDiedAction != null)
            {
                _localPlayerDiedAction(_localPlayerRespawnerCommand.Execute, IsRespawnable());
            }
        }

        public bool CanOpenGate()
        {
            return _gameModeBehaviour == null || _gameModeBehaviour.CanOpenGate();
        }

        public bool IsRespawnable()
        {
            return _gameModeBehaviour == null || _gameModeBehaviour.IsRespawnable();
        }

        private void OnRoundTimeEnded()
        {
            if (_gameModeBehaviour != null && _gameModeBehaviour.roundTimeEndCommand != null)
            {
                _gameModeBehaviour.roundTimeEndCommand.Execute();
            }
        }
    }
}
