namespace Ixnenor.MazeMilitia.Gameplaycode
{
    /// <summary>
    /// GameManager and its Photon and UNet twins, paired by GameManagerMediator: each Rpc or Send
    /// call goes out through the twin, and comes back in through its Received counterpart.
    /// </summary>
    public interface IGameManagerParticipant
    {
        GameManagerMediator Mediator { get; set; }

        void ResetAllPlayersPosition();
        void RpcRedirectToGameRestart();
        void LogRoundLimitReachedEvent();
        void RpcSetPlayersPosition(int id, int positionIndex);
        void RpcRestartGame();
        void SendGameStartMessage();
        void RpcStartGame();
        void RpcGameRestartAfterRoundComplete();
        void SendRemainingTime(int seconds);

        void ResetAllPlayersPositionReceived();
        void RpcRedirectToGameRestartReceived();
        void LogRoundLimitReachedEventReceived();
        void RpcSetPlayersPositionReceived(int id, int positionIndex);
        void RpcRestartGameReceived();
        void SendGameStartMessageReceived();
        void RpcStartGameReceived();
        void RpcGameRestartAfterRoundCompleteReceived();
        void ReceiveRemainingTime(int seconds);
    }
}
