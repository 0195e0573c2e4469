/*
 * Lists the room's players in red and blue columns according to each player's "team" custom
 * property, and rebuilds the list whenever any player property changes. Choosing a team writes
 * that property and sets the local TeamManager team. A polling coroutine waits until the room
 * holds exactly one player while at least one row is shown. It then runs a countdown, hides the
 * panel and calls TeamManager.SetTeamPlayers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using com.ixnenor.mazemilitia.interfaces;
using Ixnenor.MazeMilitia.Gameplaycode;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace com.ixnenor.mazemilitia
{
    public class OnlineTeamSelectionPanel : Photon.PunBehaviour
    {
        [Header("Arrays")]
        public GameObject[] onlineTeamPanels;
        [Header("References")]
        public Transform contentRed;
        [Header("References")]
        public Transform contentBlue;
        public GameObject teamPlayerPrefab;
        public UnityEngine.UI.Text gameStartingText;

        private PhotonPlayer player { get { return PhotonNetwork.player; } }
        /// <summary>
        /// Every row created for either column, so ResetList can destroy them all before a rebuild.
        /// </summary>
        List<GameObject> obj = new List<GameObject>();
        IEnumerator coroutine_checkforplayer;
        IEnumerator coroutine_Gamestart;
        #region Unity Callbacks

        void OnEnable()
        {
            ChangeTeamList();
            // New enumerators are made on each enable, since a finished Unity coroutine enumerator
            // cannot be restarted.
            SetCoroutine();
            StartCoroutine(coroutine_checkforplayer);
            // The panel is activated when the scale-up tween starts, so it does not show before
            // the tween begins.
            LeanTween.scale(onlineTeamPanels[0].transform.GetChild(0).gameObject, Constants.vector3One, 0.2f).setEase(LeanTweenType.easeInOutCubic).setOnStart(() => { onlineTeamPanels[0].SetActive(true); });
        }

        void OnDisable()
        {
            gameStartingText.gameObject.SetActive(false);
        }

        #endregion

        #region Public Methods

        public void DisableInUi()
        {
            // Shrinks the panel to half size and deactivates it only when that tween completes,
            // while the mode panel is shown at once.
            LeanTween.scale(onlineTeamPanels[0].transform.GetChild(0).gameObject, Constants.vector3One * .5f, 0.2f).setEase(LeanTweenType.easeInOutCubic).setOnComplete(() => { gameObject.SetActive(false); });
            UIManager.Instance.online_ModeSelectPanel.EnableInUi();
            UIManager.Instance.online_ModeSelectPanel.gameObject.SetActive(true);
        }

        #endregion

        #region Private Methods

        private void PlayerTeamChecker()
        {
            PhotonPlayer[] players = NetworkManager.Instance.GetPlayerList();

            for (int i = 0; i < players.Length; i++)
            {
                Hashtable playerHashTable = players[i].customProperties;
                // Players without a "team" key, or with a value other than "TeamRed" or
                // "TeamBlue", get no row.
                if (playerHashTable.ContainsKey("team"))
                {
                    if (playerHashTable["team"].ToString() == "TeamRed")
                    {
                        GameObject playerPrefab = Instantiate(teamPlayerPrefab, contentRed, false);
                        obj.Add(playerPrefab);
                        TeamplayerPrefab player = playerPrefab.GetComponent<TeamplayerPrefab>();
                        player.playername = players[i].name;
                        player.name = players[i].name;
                        player.SetData();
                    }
                    else if (playerHashTable["team"].ToString() == "TeamBlue")
                    {
                        GameObject playerPreafab = Instantiate(teamPlayerPrefab, contentBlue, false);
                        obj.Add(playerPreafab);
                        TeamplayerPrefab player = playerPreafab.GetComponent<TeamplayerPrefab>();
                        player.playername = players[i].name;
                        player.name = players[i].name;
                        player.SetData();
                    }
                }
            }
        }

        private void SetMyPlayerTeam(string teamname)
        {
            // Any other team name leaves the current team unchanged, but the list is still
            // rebuilt.
            if (teamname == "TeamRed")
            {
                TeamManager.Instance.Team = null;
                TeamManager.Instance.Team = new TeamRed(teamname);
            }
            else if (teamname == "TeamBlue")
            {
                TeamManager.Instance.Team = null;
                TeamManager.Instance.Team = new TeamBlue(teamname);
            }
            ChangeTeamList();
        }

        private void ResetList()
        {
            for (int i = 0; i < obj.Count; i++)
            {
                Destroy(obj[i].gameObject);
            }
            obj.Clear();
        }

        private void ChangeTeamList()
        {
            ResetList();
            PlayerTeamChecker();
        }

        #endregion

        #region PUN Callbacks

        public override void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps)
        {
            ChangeTeamList();
        }

        #endregion

        #region Public Click Functions

        public void OnSelectButtonClicked(string teamname)
        {
            Hashtable hash = player.customProperties;
            // Only updates a "team" key that already exists, so a player without one cannot pick a
            // team here.
            if (hash.ContainsKey("team"))
            {
                hash["team"] = teamname;
                player.SetCustomProperties(hash);
                SetMyPlayerTeam(teamname);
            }
        }

        #endregion

        #region Start Game And Etc..

        private void SetCoroutine()
        {
            coroutine_checkforplayer = Coroutine_CheckForPlayer();
            coroutine_Gamestart = Coroutine_GameStart(5);
        }

        private IEnumerator Coroutine_CheckForPlayer()
        {
            yield return null;
            while (true)
            {
                // Checks every half second for exactly one player in the room with at least one
                // row shown.
                if (NetworkManager.Instance.GetNumberofPlayerInRoom() == 1 && obj.Count > 0)
                {
                    StartCoroutine(coroutine_Gamestart);
                    yield break;
                }
                yield return new WaitForSeconds(0.5f);
            }
        }

        /// <summary>
        /// With time 5 the text counts "5" down to "0" one second apart. After the sixth second the
        /// panel is hidden and the team players are set.
        /// </summary>
        private IEnumerator Coroutine_GameStart(int time)
        {
            yield return null;
            gameStartingText.gameObject.SetActive(true);
            while (true)
            {
                gameStartingText.text = "Game Starting In..." + time;
                time--;
                yield return new WaitForSeconds(1);
                if (time < 0)
                {
                    gameObject.SetActive(false);
                    TeamManager.Instance.SetTeamPlayers();
                    yield break;
                }
            }
        }

        #endregion

    }
}
