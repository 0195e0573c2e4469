/*
 * Handles Photon callbacks for the clan room, mostly by logging them, and keeps the clan room name
 * both in memory and in PlayerPrefs under "ClanRoomname". CreateClanRoom joins or creates the room
 * and saves its name. When the client later joins a lobby, OnJoinedLobby calls RejoinClanRoom,
 * which joins the saved room by name. A successful room join hides the clan panel through
 * UIManager.Instance, so UIManager must be awake before that callback fires.
 */
using Photon;
using ExitGames.Client.Photon;
using System.Collections.Generic;
using UnityEngine;
using com.clans.UI;

namespace com.clans.photon
{
    public class NetworkManager : PunBehaviour
    {
        public static NetworkManager Instance;

        string roomname;

        /// <summary>
        /// In-memory copy only; the saved name lives in PlayerPrefs and is written by
        /// CreateClanRoom, not by this setter.
        /// </summary>
        public string Roomname
        {
            get
            {
                return roomname;
            }

            set
            {
                roomname = value;
            }
        }

        private void Awake()
        {
            if(Instance == null)
            {
                Instance = this;
            }
        }

        public override void OnConnectedToMaster()
        {
            DebugHelper.Log("Connected to Master.");
        }

        public override void OnConnectedToPhoton()
        {
        }

        public override void OnConnectionFail(DisconnectCause cause)
        {
            DebugHelper.Log("Connection fails.");
        }

        public override void OnCreatedRoom()
        {
            DebugHelper.Log("Room Created.");
        }

        public override void OnCustomAuthenticationFailed(string debugMessage)
        {
            DebugHelper.Log("Custom Authentication failed :" + debugMessage);
        }

        public override void OnCustomAuthenticationResponse(Dictionary<string, object> data)
        {
            DebugHelper.Log("Authentication Response.");
        }

        public override void OnDisconnectedFromPhoton()
        {
            DebugHelper.Log("Disconnected From Photon.");
        }

        public override void OnFailedToConnectToPhoton(DisconnectCause cause)
        {
            DebugHelper.Log("Failed to connect to photon.");
        }

        public override void OnJoinedLobby()
        {
            DebugHelper.Log("Join Lobby.");
            // Rejoin is attempted on every lobby join; it does nothing unless a room name was
            // saved earlier.
            RejoinClanRoom();
        }

        public override void OnJoinedRoom()
        {
            DebugHelper.Log("Joined Room.");
            // Requires UIManager.Instance and its clanPanel to be assigned by the time any room
            // join completes.
            UIManager.Instance.clanPanel.gameObject.SetActive(false);
        }

        public override void OnLeftLobby()
        {
            DebugHelper.Log("Left Lobby.");
        }

        public override void OnLeftRoom()
        {
            DebugHelper.Log("Left Room");
        }

        public override void OnMasterClientSwitched(PhotonPlayer newMasterClient)
        {
            DebugHelper.Log("Master Client Switched.");
        }

        public override void OnPhotonCreateRoomFailed(object[] codeAndMsg)
        {
            DebugHelper.Log("Create Room Failed.");
        }

        public override void OnPhotonCustomRoomPropertiesChanged(Hashtable propertiesThatChanged)
        {
            DebugHelper.Log("Custom Room Property Change.");
        }

        public override void OnPhotonInstantiate(PhotonMessageInfo info)
        {
            DebugHelper.Log("Photon instantiate.");
        }

        /// <summary>
        /// Join failures are only logged; the saved room name stays in PlayerPrefs, so the next
        /// lobby join tries the same room again.
        /// </summary>
        public override void OnPhotonJoinRoomFailed(object[] codeAndMsg)
        {
            DebugHelper.Log("Photon Room Join Failed.");
        }

        public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
        {
            DebugHelper.Log("New Player Connected.");
        }

        public override void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
        {
            DebugHelper.Log("Player Disconnected.");
        }

        public override void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps)
        {
            DebugHelper.Log("Player Property change.");
        }

        public override void OnPhotonRandomJoinFailed(object[] codeAndMsg)
        {
            DebugHelper.Log("Random room Joined Failed.");
        }

        /// <summary>
        /// Acts only while connected and inside a lobby; otherwise nothing is sent and the name is
        /// not saved. JoinOrCreateRoom joins an existing room of that name or creates a visible,
        /// open one for up to 6 players, and the name is saved right away, before Photon reports
        /// whether the join or creation succeeded.
        /// </summary>
        public void CreateClanRoom(string roomname)
        {
            if(PhotonNetwork.connected && PhotonNetwork.insideLobby)
            {
                RoomOptions roomopt = new RoomOptions();
                roomopt.MaxPlayers = 6;
                roomopt.IsVisible = true;
                roomopt.IsOpen = true;
                PhotonNetwork.JoinOrCreateRoom(roomname,roomopt,null);
                Roomname = roomname;
                PlayerPrefs.SetString("ClanRoomname", Roomname);
            }
        }

        /// <summary>
        /// Reads the saved name and asks Photon to join it; the outcome arrives later through
        /// OnJoinedRoom or OnPhotonJoinRoomFailed. It uses the same connection and lobby check as
        /// CreateClanRoom.
        /// </summary>
        public void RejoinClanRoom()
        {
            if(PhotonNetwork.connected && PhotonNetwork.insideLobby)
            {
                if (PlayerPrefs.HasKey("ClanRoomname"))
                {
                    DebugHelper.Log("Key Found...");
                    string prefRoomname = PlayerPrefs.GetString("ClanRoomname");
                    PhotonNetwork.JoinRoom(prefRoomname);
                    DebugHelper.Log("Rejoin Called...");
                }
            }
        }

        bool isClanRoomExist()
        {
            if (PhotonNetwork.connected && PhotonNetwork.insideLobby)
            {
                RoomInfo[] roomlist = PhotonNetwork.GetRoomList();
                if(PlayerPrefs.HasKey("ClanRoomname"))
                {
                    for (int i = 0; i < roomlist.Length; i++)
                    {
                    }
                }

            }

            return false;
        }
    }
}
