/*
 * Lists LAN hosts found by discovery as cards placed in random free slots under searchingArea, and
 * moves on to the player list. OnServerDetected is keyed by sender address. A new address is
 * deserialized, written into hostPrefab, instantiated into a slot and tracked in broadcastResults
 * and hosts. A known address only has its player counts refreshed and its card marked as still
 * receiving. RemoveFromHostList and ClearHostList free slots and destroy cards, and EnableInUi
 * clears the list each time the panel opens.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Ixnenor.MazeMilitia.Gameplaycode;
using torrelio.ui.mazemilitia;

namespace com.ixnenor.mazemilitia
{
    public class LANJoinGamePanel : MonoBehaviour
    {
        private int childNo;
        public RectTransform searchingArea;
        /// <summary>
        /// broadcastResults and hosts share the sender address as key and are added to, removed
        /// from and cleared together, so an address is in both or in neither.
        /// </summary>
        public Dictionary<string, BroadcastData> broadcastResults = new Dictionary<string, BroadcastData>();
        public Dictionary<string, HostData> hosts = new Dictionary<string, HostData>();
        /// <summary>
        /// Its fields are filled in before each Instantiate, so every new card starts as a copy
        /// carrying that host's values.
        /// </summary>
        public HostData hostPrefab;
        /// <summary>
        /// Indices of searchingArea children that already hold a host card.
        /// </summary>
        List<int> allreadyHaveHost = new List<int>();
     
        #region Unity Methods

        private void OnEnable()
        {
            Analytics.LogScreenView("LanJoin");
            MainMenuManager.Instance.ManageBackButton();
        }

        #endregion


        public void EnableInUi()
        {
            MainMenuManager.Instance.SetBackButtonPressEvent (()=> {
                UIManager.Instance.lan_CreateJoinPanel.EnableInUi();
                DisableInUi();
            }, true);
            gameObject.SetActive(true);
            ClearHostList();
        }

        public void DisableInUi()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Picks a random slot index not yet in allreadyHaveHost by retrying. It needs at least one
        /// free slot, which OnServerDetected checks before calling. The card is parented to that
        /// slot, and its anchored position is zeroed so it sits on the slot's anchor.
        /// </summary>
        private Transform DisplayLocalCorners()
        {

            childNo = Random.Range(0, searchingArea.childCount);

            while (allreadyHaveHost.Contains(childNo))
            {
                childNo = Random.Range(0, searchingArea.childCount);

            }

            allreadyHaveHost.Add(childNo);

            Transform sessions = Instantiate(hostPrefab.gameObject, searchingArea.GetChild(childNo).transform, false).transform;
            
            sessions.GetComponent<RectTransform>().anchoredPosition = Constants.vector3Zero;

            return sessions;

        }

        public void OnServerDetected(string fromAddress, string data)
        {
            // When every slot holds a card, new addresses are ignored, but hosts already listed
            // still get updates below.
            if (allreadyHaveHost.Count == searchingArea.childCount && !broadcastResults.ContainsKey(fromAddress))
            {
                return;
            }

            if (!broadcastResults.ContainsKey(fromAddress))
            {
                data = data.Trim();
				BroadcastData temp = BroadcastData.DeserializeBroadcastData(data);
                broadcastResults.Add(fromAddress, BroadcastData.DeserializeBroadcastData(data));
                // Filling the prefab before DisplayLocalCorners means the instantiated card copies
                // these texts, address and mode.
                hostPrefab.ipAddress = fromAddress;


                hostPrefab.hostName.text = broadcastResults[fromAddress].gameName;
                hostPrefab.modeName.text = broadcastResults[fromAddress].gameMode;
                hostPrefab.gameMode =  GameModeManager.Instance.GetGameModeBy(broadcastResults[fromAddress].gameMode);
                
                hostPrefab.availableText.text = "Available : " + broadcastResults[fromAddress].AvailablePlayerCount;
                hostPrefab.joinedText.text = "Joined : " + broadcastResults[fromAddress].JoinedPlayerCount;

                Transform host = DisplayLocalCorners();

                // The card's handlers are attached to the stored data's change events, so the card
                // can react to later changes in the joined and available counts.
                broadcastResults[fromAddress].joinedValueChanged += host.GetComponent<HostData>().OnJoinedValueChanged;
                broadcastResults[fromAddress].availbleValueChanged += host.GetComponent<HostData>().OnAvailableValueChanged;

                hosts.Add(fromAddress, host.GetComponent<HostData>());
                host.SetAsLastSibling();
                host.localScale = Constants.vector3One;

				// The discovered host's mode and map are copied into the mode select and game data
				// set panels, which LANPlayerListPanel reads when it opens.
				UIManager.Instance.lan_ModeSelectPanel.CurrentGamemode = broadcastResults [fromAddress].gameMode;

				int indx = temp.mazeName.IndexOf("Maze");

                // A trailing "Maze" is removed before upper-casing, e.g. "DesertMaze" gives
                // "DESERT", while a name without "Maze" is just upper-cased.
                UIManager.Instance.lan_GameDataSetPanel.mapName = (indx < 0) ? temp.mazeName.ToUpper() : temp.mazeName.Remove(temp.mazeName.Length - "Maze".Length, "Maze".Length).ToUpper();
				UIManager.Instance.lan_GameDataSetPanel.MapSelectButtons (UIManager.Instance.lan_GameDataSetPanel.mapName, true);
                // The map sprite that MapSelectButtons just loaded is released again, since this
                // panel only needs the name.
                MainMenuManager.Instance.UnloadResourceImage (UIManager.Instance.lan_GameDataSetPanel.SelectedMapImage);
            }
            else
            {
                // Repeat broadcast from a listed host: only changed counts are copied onto the
                // stored data.
                BroadcastData temp = BroadcastData.DeserializeBroadcastData(data);
                if (broadcastResults[fromAddress].AvailablePlayerCount != temp.AvailablePlayerCount)
                {
                    broadcastResults[fromAddress].AvailablePlayerCount = temp.AvailablePlayerCount;
                    
                }

                if (broadcastResults[fromAddress].JoinedPlayerCount != temp.JoinedPlayerCount)
                {
                    broadcastResults[fromAddress].JoinedPlayerCount = temp.JoinedPlayerCount;
                    
                }

                // Marks the card as still hearing this host on every repeat broadcast.
                hosts[fromAddress].isSignalGetting = true;
            }

        }

        /// <summary>
        /// Unknown addresses are ignored. The freed slot index is the card parent's sibling index,
        /// because each card is a direct child of one slot under searchingArea.
        /// </summary>
        public void RemoveFromHostList (string fromAddress)
        {
            if(broadcastResults.ContainsKey(fromAddress))
            {                
                broadcastResults.Remove(fromAddress);
                HostData DestroyableHost = hosts[fromAddress];
                hosts.Remove(fromAddress);
                allreadyHaveHost.Remove(DestroyableHost.transform.parent.GetSiblingIndex());
                Destroy(DestroyableHost.gameObject);
            }
        }

        public void EnablePlayerList()
        {
            searchingArea.transform.parent.gameObject.SetActive(false);
            UIManager.Instance.lan_PlayerListPanel.EnableInUi();
            DisableInUi();
        }

        /// <summary>
        /// Destroys the first child of every slot and empties all three collections, so every slot
        /// can be picked again.
        /// </summary>
        private void ClearHostList()
        {
            for (int i = 0; i < searchingArea.childCount; i++)
            {
                if (searchingArea.GetChild(i).childCount > 0)
                {
                    Transform child = searchingArea.GetChild(i).GetChild(0);
                    if (child != null)
                        Destroy(child.gameObject);
                }
            }
            broadcastResults.Clear();
            hosts.Clear();
            allreadyHaveHost.Clear();
        }

        public void EnableHostList()
        {
            searchingArea.transform.parent.gameObject.SetActive(true);
        }
    }
}
