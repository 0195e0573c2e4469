using Prototype.NetworkLobby;

namespace com.ixnenor.mazemilitia
{
    /// <summary>
    /// The lobby's LAN discovery (a component beside the LobbyManager): a host broadcasts its game's
    /// BroadcastData, a client hands each broadcast heard to the LAN join panel.
    /// </summary>
    public class LANDiscovery : LobbyDiscovery
    {
        public override void StartBroadcasting()
        {
            broadcastData = Ixnenor.MazeMilitia.Gameplaycode.DataManager.Instance.broadcastData.SerializeBroadcastData();
            base.StartBroadcasting();
        }

        public override void OnReceivedBroadcast(string fromAddress, string data)
        {
            UIManager.Instance.lan_JoinGamePanel.OnServerDetected(fromAddress, data);
        }
    }
}
