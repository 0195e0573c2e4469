/*
 * Starts the Photon connection. Awake turns on automatic lobby joining, so every connect leads to
 * NetworkManager.OnJoinedLobby. Connect joins a random room when already connected; otherwise it
 * connects to the chosen or saved region, with Facebook auth values when logged in.
 */
using com.ixnenor.mazemilitia;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace com.ixnenor.mazemilitia
{
    public class PhotonLauncher : MonoBehaviour
    {

        //Only For Photon Connection To Gain Real time Connection
        string _gameVersion = "1.1";
        public static PhotonLauncher Instance;

        void Awake()
        {
            if (Instance == null)
                Instance = this;
            // Scene sync is off, so each client loads its own scenes.
            PhotonNetwork.autoJoinLobby = true;
            PhotonNetwork.automaticallySyncScene = false;
        }

        /// <summary>
        /// CloudRegionCode.none means the region saved in game settings is used.
        /// </summary>
        public void Connect(CloudRegionCode regionCode = CloudRegionCode.none)
        {
            if (PhotonNetwork.connected)
            {
                PhotonNetwork.JoinRandomRoom();  //line for skpping Lobby and Going Directly to Gameroom
            }
            else
            {
                AuthenticateUser(regionCode);
            }
        }

        /// <summary>
        /// When logged in to Facebook with a missing user id or token, only an error is logged and
        /// no connection starts.
        /// </summary>
        private void AuthenticateUser(CloudRegionCode regionCode)
        {
            DebugHelper.Log("Photon launcher region code : " + regionCode);
            if (regionCode == CloudRegionCode.none)
            {
                regionCode = torrelio.ui.mazemilitia.DataManager.Instance.Gamedata.gameSettings.regionCode;
            }
            if (FB.IsLoggedIn)
            {
                AccessToken CurrentAccessToken = AccessToken.CurrentAccessToken;

                if (CurrentAccessToken.UserId != null && CurrentAccessToken.TokenString != null)
                {
                    PhotonNetwork.ConnectToRegion(regionCode, _gameVersion);
                    // These values are set after ConnectToRegion is called, on the same frame.
                    PhotonNetwork.AuthValues = new AuthenticationValues();
                    PhotonNetwork.AuthValues.AuthType = CustomAuthenticationType.Facebook;
                    PhotonNetwork.AuthValues.UserId = CurrentAccessToken.UserId;
                }
                else
                {
                    DebugHelper.LogError("Token Userid And Token String Is Not Available...");
                }
            }
            else
            {
                PhotonNetwork.ConnectToRegion(regionCode, _gameVersion);

            }

        }
    }
}
