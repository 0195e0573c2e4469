/*
 * Represents one LAN host entry in the join list. Its join button connects the lobby client to
 * this host's address when the broadcast results show free slots, and a coroutine removes the
 * entry once broadcasts stop updating it.
 */
using UnityEngine.Networking;
using UnityEngine;
using UnityEngine.UI;
using System;
using com.ixnenor.mazemilitia;
using Prototype.NetworkLobby;
using torrelio.ui.mazemilitia;
using Ixnenor.MazeMilitia.Gameplaycode;


namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class HostData : MonoBehaviour
    {
        public string ipAddress;
        public Text hostName;
        public Text joinedText;
        public Text availableText;
        public Text moneyValue;
        public Text modeName;
        public GameMode gameMode;

        static Action crc;
        /// <summary>
        /// The watchdog clears this flag on each tick, so the entry stays listed only while it is
        /// set back to true between ticks.
        /// </summary>
        public bool isSignalGetting = true;

        public void OnJoinButtonClicked()
        {
            // The broadcast results are keyed by this host's ipAddress, and joining happens only
            // when more than zero player slots are free.
            if (UIManager.Instance.lan_JoinGamePanel.broadcastResults[ipAddress].AvailablePlayerCount>0)
            {
                LobbyManager.s_Singleton.networkAddress = ipAddress;
                LobbyManager.s_Singleton.StartClientRequested();
                UIManager.Instance.lan_JoinGamePanel.EnablePlayerList();
                GameModeManager.Instance.SetGameMode(gameMode);
                // The registered back action stops the client request, so backing out leaves the
                // host.
                MainMenuManager.Instance.SetBackButtonPressEvent(() =>
                    {
                        LobbyManager.s_Singleton.StopClientRequest();
                    }, false);
            }
            else
            {
                DebugHelper.Log("The server you are \n trying to connect \n is already full");
            }
        }

        public void OnJoinedValueChanged(int value)
        {
            joinedText.text = "Joined : " + value;
        }

        public void OnAvailableValueChanged(int value)
        {
            availableText.text = "Available : " + value;
        }

        /// <summary>
        /// Works as a watchdog: after one initial wait it checks the flag at every interval,
        /// removes the host if the flag was not refreshed, and then clears it. With a rate of 2
        /// seconds, the first check at 4 seconds passes on the initial true value, and a host that
        /// never refreshes is removed at 6 seconds.
        /// </summary>
        System.Collections.IEnumerator CheckIfSignalGetting()
        {
            WaitForSeconds wait = new WaitForSeconds(UIManager.Instance.lan_PlayerListPanel.hostListRefreshRate);

            yield return wait;
            while (true)
            {
                yield return wait;
                if (!isSignalGetting)
                {
                    UIManager.Instance.lan_JoinGamePanel.RemoveFromHostList(ipAddress);
                }
                isSignalGetting = false;
            }
        }

        void OnEnable()
        {
            // The coroutine is started by name so that StopCoroutine with the same string can stop
            // it on disable.
            StartCoroutine("CheckIfSignalGetting");
        }

        void OnDisable()
        {
            StopCoroutine("CheckIfSignalGetting");
        }
    }
}
