using Prototype.NetworkLobby;

namespace com.ixnenor.mazemilitia
{
    /// <summary>
    /// The lobby player of the LAN game, on the lobby player prefab beside its row (LobbyPlayerInGame):
    /// lists itself in the lobby, shows its name, number and ready state, takes the player list panel's
    /// ready button when it is the local player, and starts the game UI when the lobby is left.
    /// </summary>
    public class LANLobbyPlayer : LobbyPlayer
    {
        private LobbyPlayerInGame row;

        public override void OnClientEnterLobby()
        {
            base.OnClientEnterLobby();
            row = GetComponent<LobbyPlayerInGame>();
            LobbyManager.s_Singleton.lobbyPlayerList.AddPlayer(gameObject);
            row.playerNo.text = (slot + 1).ToString();
            row.playerNameText.text = playerName;
            row.OnReadyClicked(readyToBegin);
        }

        public override void OnStartLocalPlayer()
        {
            CmdNameChanged(torrelio.ui.mazemilitia.DataManager.Instance.Gamedata.playerProfile.playerName);
            base.OnStartLocalPlayer();
            row.playerNameText.text = playerName;
            UIManager.Instance.lan_PlayerListPanel.OnReadyButtonClicked += OnReadyClicked;
            UIManager.Instance.lan_PlayerListPanel.EnableReadyButton(true);
        }

        public override void OnClientReady(bool readyState)
        {
            base.OnClientReady(readyState);
            row.OnReadyClicked(readyState);
        }

        public override void OnClientExitLobby()
        {
            base.OnClientExitLobby();
            if (isLocalPlayer)
            {
                UIManager.Instance.lan_PlayerListPanel.OnReadyButtonClicked -= OnReadyClicked;
                UIManager.Instance.lan_PlayerListPanel.OnGameIsGoingToStart();
            }
        }

        private void OnDestroy()
        {
            if (UIManager.Instance != null)
            {
                UIManager.Instance.lan_PlayerListPanel.OnReadyButtonClicked -= OnReadyClicked;
            }
        }
    }
}
