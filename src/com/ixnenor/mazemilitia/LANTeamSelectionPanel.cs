/*
 * Shows the players of the current Photon room in a red list and a blue list, sorted by each
 * player's "team" custom property. It also lets the local player switch team, and counts down
 * before handing off to TeamManager. On enable it rebuilds both lists, creates fresh iterator
 * instances and starts a polling coroutine. Once the room reports exactly one player and at least
 * one list row exists, the polling coroutine starts the countdown coroutine. When the countdown
 * runs out, it hides the panel and calls TeamManager.Instance.SetTeamPlayers. The obj list records
 * every spawned row so the next rebuild can destroy them.
 */
using com.ixnenor.mazemilitia.Manager;
using com.ixnenor.mazemilitia.Networking;
using com.ixnenor.mazemilitia.NetworkingLAN;
using Photon;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Ixnenor.MazeMilitia.Gameplaycode;

namespace com.ixnenor.mazemilitia
{
    public class LANTeamSelectionPanel : MonoBehaviour
    {
        public Transform contentRed, contentBlue;
        public GameObject teamPlayerPrefab;

        public Text gameStartingText;
        /// <summary>
        /// Rows spawned by PlayerTeamChecker. ResetList destroys and clears them, and the count of
        /// this list is part of the start condition in Coroutine_CheckForPlayer.
        /// </summary>
        private List<GameObject> obj = new List<GameObject>();
        public GameObject[] onlineTeamPanels;
        /// <summary>
        /// These hold iterator objects, not running coroutines. An iterator that has already run to
        /// its end does nothing when started again, so SetCoroutine builds new ones on every
        /// enable.
        /// </summary>
        private IEnumerator coroutine_checkforplayer, coroutine_Gamestart;
        private PhotonPlayer player { get { return PhotonNetwork.player; } }

        private void OnEnable()
        {
            // also before that we need to check if there are already some other players in there based on teams//
            ChangeTeamList();
            // The iterators are rebuilt before the polling is started, so each enable runs the
            // check and countdown from the beginning.
            SetCoroutine();
            StartCoroutine(coroutine_checkforplayer);
            // Grows the first child of the first team panel up to Constants.vector3One with a
            // bounce, and activates that panel when the tween begins.
            LeanTween.scale(onlineTeamPanels[0].transform.GetChild(0).gameObject, Constants.vector3One, 0.2f).setEase(LeanTweenType.easeOutBounce).setOnStart(delegate { onlineTeamPanels[0].SetActive(true); });
        }

        private void OnDisable()
        {
            // Hides the countdown label so a later enable doesn't show the last count before a new
            // countdown begins.
            gameStartingText.gameObject.SetActive(false);
        }

        public void DisableInUi()
        {
            // The panel is deactivated only when the 0.2 second shrink completes, while the LAN
            // mode select panel is shown straight away.
            LeanTween.scale(onlineTeamPanels[0].transform.GetChild(0).gameObject, Constants.vector3One * 0.5f, 0.2f).setEase(LeanTweenType.easeOutBounce).setOnComplete(delegate { gameObject.SetActive(false); });
            UIManager.Instance.lan_ModeSelectPanel.EnableInUi();
            UIManager.Instance.lan_ModeSelectPanel.gameObject.SetActive(true);
        }

        private void PlayerTeamChecker()
        {
            // A player gets no row if it has no "team" key, or if its value is neither "TeamRed"
            // nor "TeamBlue".
            PhotonPlayer[] photonPlayers = NetworkManager.Instance.GetPlayerList();
            for (int i = 0; i < photonPlayers.Length; i++)
            {
                ExitGames.Client.Photon.Hashtable hastable = photonPlayers[i].customProperties;
                if (hastable.ContainsKey("team"))
                {
                    if (hastable["team"].ToString() == "TeamRed")
                    {
                        // Passing false as the third argument keeps the prefab's local layout
                        // under the content parent.
                        GameObject newObject = Instantiate(teamPlayerPrefab, contentRed, false);
                        obj.Add(newObject);
                        TeamplayerPrefab tp = newObject.GetComponent<TeamplayerPrefab>();
                        tp.playername = photonPlayers[i].name;
                        // Component.name sets the name of the row's GameObject, so each row is
                        // named after its player.
                        tp.name = photonPlayers[i].name;
                        tp.SetData();
                    }
                    else if (hastable["team"].ToString() == "TeamBlue")
                    {
                        GameObject newObject = Instantiate(teamPlayerPrefab, contentBlue, false);
                        obj.Add(newObject);
                        TeamplayerPrefab tp = newObject.GetComponent<TeamplayerPrefab>();
                        tp.playername = photonPlayers[i].name;
                        tp.name = photonPlayers[i].name;
                        tp.SetData();
                    }
                }
            }
        }

        /// <summary>
        /// Replaces TeamManager's team with a new object of the chosen colour. Any other name
        /// leaves Team unchanged, but the lists are still rebuilt.
        /// </summary>
        private void SetMyPlayerTeam(string teamname)
        {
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
                // The elements are already GameObjects, so .gameObject returns the same object.
                Destroy(obj[i].gameObject);
            }
            obj.Clear();
        }

        private void ChangeTeamList()
        {
            ResetList();
            PlayerTeamChecker();
        }

        /// <summary>
        /// The click does something only if the local player already has a "team" entry. For
        /// example, "TeamBlue" is written into the hashtable, sent with SetCustomProperties, and
        /// then the local team is swapped and the lists rebuilt.
        /// </summary>
        public void OnSelectButtonClicked(string teamname)
        {
            ExitGames.Client.Photon.Hashtable hashtable = player.customProperties;
            if (hashtable.ContainsKey("team"))
            {
                hashtable["team"] = teamname;
                player.SetCustomProperties(hashtable);
                SetMyPlayerTeam(teamname);
            }
        }

        private void SetCoroutine()
        {
            coroutine_checkforplayer = Coroutine_CheckForPlayer();
            coroutine_Gamestart = Coroutine_GameStart(5);
        }

        private IEnumerator Coroutine_CheckForPlayer()
        {
            // Waits one frame before the first check.
            yield return null;
            while (true)
            {
                // Checks every 0.5 seconds. The obj count changes only when the lists are rebuilt,
                // which happens on enable or on a team selection.
                if (NetworkManager.Instance.GetNumberofPlayerInRoom() == 1 && obj.Count > 0)
                {
                    StartCoroutine(coroutine_Gamestart);
                    yield break;
                }
                yield return new WaitForSeconds(0.5f);
            }
        }

        private IEnumerator Coroutine_GameStart(int time)
        {
            yield return null;
            gameStartingText.gameObject.SetActive(true);
            while (true)
            {
                // The label shows the value before it is decremented. Starting from 5, it shows 5,
                // 4, 3, 2, 1 and 0, each for one second, so the countdown lasts about six seconds.
                gameStartingText.text = "Game Starting In..." + time;
                time--;
                yield return new WaitForSeconds(1.0f);
                if (time < 0)
                {
                    // Deactivating the object runs OnDisable, which hides the label, and it stops
                    // this behaviour's coroutines at their next yield. SetTeamPlayers still runs,
                    // because it executes in the same step.
                    gameObject.SetActive(false);
                    TeamManager.Instance.SetTeamPlayers();
                    yield break;
                }
            }
        }
    }
}
