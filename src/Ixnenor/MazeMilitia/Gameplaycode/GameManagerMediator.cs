/*
 * Routes game-flow messages between a local GameManager participant and a networked participant
 * found on the same object. Outgoing calls, the Rpc and Send methods, go to the networked
 * participant. The matching Received methods, plus ReceiveRemainingTime, go back to the local game
 * manager. With no networked participant most outgoing calls are dropped, but
 * RpcRedirectToGameRestart and RpcRestartGame fall back to their local Received handler so the
 * flow still completes.
 */
using System.Collections.Generic;

namespace Ixnenor.MazeMilitia.Gameplaycode
{

    public class GameManagerMediator
    {

        private IGameManagerParticipant _gameManager;
        private IGameManagerParticipant _gameManagerNetworked;

        /// <summary>
        /// Private, so instances come only from CreateInstance. Because of the cast, the
        /// participant passed in must be a GameManager, or construction throws
        /// InvalidCastException.
        /// </summary>
        private GameManagerMediator(IGameManagerParticipant gameManager)
        {
            _gameManager = gameManager;

            IList<IGameManagerParticipant> gameManagerParticipants =
                InterfaceHelper.GetInterfaceComponents<IGameManagerParticipant>((GameManager) gameManager, false);

            // Every participant found gets this mediator, and those references are what keep it
            // reachable once CreateInstance drops its local variable. Any participant other than
            // the local one becomes the networked target. If several exist the last one in the
            // list wins, and if none exist _gameManagerNetworked stays null.
            for (int i = 0; i < gameManagerParticipants.Count; i++)
            {
                gameManagerParticipants[i].Mediator = this;

                if (gameManagerParticipants[i] != gameManager)
                {
                    _gameManagerNetworked = gameManagerParticipants[i];
                }
            }
        }

        public static void CreateInstance(IGameManagerParticipant gameManager)
        {
            // The new mediator survives only through the Mediator references set in the
            // constructor.
            GameManagerMediator mediator = new GameManagerMediator(gameManager);
        }

        public void RpcGameRestartAfterRoundComplete()
        {
            if (_gameManagerNetworked != null)
            {
                _gameManagerNetworked.RpcGameRestartAfterRoundComplete();
            }
        }

        public void SendRemainingTime(int seconds)
        {
            if (_gameManagerNetworked != null)
            {
                _gameManagerNetworked.SendRemainingTime(seconds);
            }
        }

        public void ReceiveRemainingTime(int seconds)
        {
            if (_gameManager != null)
            {
                _gameManager.ReceiveRemainingTime(seconds);
            }
        }
        
        public void ResetAllPlayersPosition()
        {
            if (_gameManagerNetworked != null)
            {
                _gameManagerNetworked.ResetAllPlayersPosition();
            }
        }

        /// <summary>
        /// Without a networked participant the redirect is handled locally at once, so play without
        /// a network still reaches RpcRedirectToGameRestartReceived.
        /// </summary>
        public void RpcRedirectToGameRestart()
        {
            if (_gameManagerNetworked != null)
            {
                _gameManagerNetworked.RpcRedirectToGameRestart();
            }
            else
            {
                RpcRedirectToGameRestartReceived();
            }
        }

        public void LogRoundLimitReachedEvent()
        {
            if (_gameManagerNetworked != null)
            {
                _gameManagerNetworked.LogRoundLimitReachedEvent();
            }
        }

        public void RpcSetPlayersPosition(int id, int positionIndex)
        {
            if (_gameManagerNetworked != null)
            {
                _gameManagerNetworked.RpcSetPlayersPosition(id, positionIndex);
            }
        }
        
        /// <summary>
        /// Uses the same local fallback as RpcRedirectToGameRestart, calling RpcRestartGameReceived
        /// directly when no networked participant exists.
        /// </summary>
        public void RpcRestartGame()
        {
            if (_gameManagerNetworked != null)
            {
                _gameManagerNetworked.RpcRestartGame();
            }
            else
            {
                RpcRestartGameReceived();
            }
        }
        
        public void SendGameStartMessage()
        {
            if (_gameManagerNetworked != null)
            {
                _gameManagerNetworked.SendGameStartMessage();
            }
        }
        
        public void RpcStartGame()
        {
            if (_gameManagerNetworked != null)
            {
                _gameManagerNetworked.RpcStartGame();
            }
        }
        


        /// <summary>
        /// The methods from here on are the inbound side: each forwards to the local game manager
        /// and does nothing if it is null.
        /// </summary>
        public void RpcGameRestartAfterRoundCompleteReceived()
        {
            if (_gameManager != null)
            {
                _gameManager.RpcGameRestartAfterRoundCompleteReceived();
            }
        }
        
        public void ResetAllPlayersPositionReceived()
        {
            if (_gameManager != null)
            {
                _gameManager.ResetAllPlayersPositionReceived();
            }
        }

        public void RpcRedirectToGameRestartReceived()
        {
            if (_gameManager != null)
            {
                _gameManager.RpcRedirectToGameRestartReceived();
            }
        }

        public void LogRoundLimitReachedEventReceived()
        {
            if (_gameManager != null)
            {
                _gameManager.LogRoundLimitReachedEventReceived();
            }
        }

        public void RpcSetPlayersPositionReceived(int id, int positionIndex)
        {
            if (_gameManager != null)
            {
                _gameManager.RpcSetPlayersPositionReceived(id, positionIndex);
            }
        }
        
        public void RpcRestartGameReceived()
        {
            if (_gameManager != null)
            {
                _gameManager.RpcRestartGameReceived();
            }
        }
        
        public void SendGameStartMessageReceived()
        {
            if (_gameManager != null)
            {
                _gameManager.SendGameStartMessageReceived();
            }
        }
        
        public void RpcStartGameReceived()
        {
            if (_gameManager != null)
            {
                _gameManager.RpcStartGameReceived();
            }
        }
    }

}
