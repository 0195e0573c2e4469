/*
 * Spawns one networked player object per Photon player. Two seconds after Start, each client
 * broadcasts its own spawn RPC, and every client instantiates the prefab for players it has not
 * yet seen. Three index-aligned lists record the spawned players. After each new spawn the master
 * re-broadcasts every known spawn so late arrivals catch up. It then pushes the stored names into
 * each PlayerManager and, from the second name pass on, schedules the game start message.
 */
using MovementEffects;
using System;
using System.Collections.Generic;
using UnityEngine;
using Ixnenor.MazeMilitia.Gameplaycode;

public class PhotonPlayerInstantiation : Photon.PunBehaviour
{
    public Transform playerPrefab;
    public static PhotonPlayerInstantiation Instance;
    private bool isSpawnMessageSent = false;
    private List<PlayerManager> players = new List<PlayerManager>();
    private List<string> playerNames = new List<string>();
    private List<PhotonPlayer> photonPlayers = new List<PhotonPlayer>();
    private bool _isSentOnce;

    void SpawnPlayerEverywhere()
    {
        isSpawnMessageSent = true;

        // The id is allocated by this client and sent to every client, so all copies of this
        // player share one view id.
        int id1 = PhotonNetwork.AllocateViewID();

        PhotonView phV = GetComponent<PhotonView>();
        phV.RPC("SpawnOnNetwork", PhotonTargets.All, Constants.vector3Zero, Constants.quaternionIdentity, id1, PhotonNetwork.playerName, PhotonNetwork.player);
    }

    [PunRPC]
    private void SpawnOnNetwork(Vector3 pos, Quaternion rot, int id1, string playerName, PhotonPlayer photonPlayer)
    {
        DebugHelper.Log("Photon Player count : " + photonPlayers.Count);
        // The Contains test makes repeated spawn RPCs for a tracked player do nothing, which lets
        // the master's re-broadcast loop resend every player without creating duplicates.
        if (photonPlayer != null && !photonPlayers.Contains(photonPlayer))
        {
            DebugHelper.Log("Photon Player spawn needed");
            //so basically you can think this function as Instantiate at the network level

            Transform clone;

            clone = Instantiate(playerPrefab, pos, rot) as Transform;

            //Now we got the clone of the prefab in the scene, as you see the instantiation

            PhotonView phView = clone.GetComponent<PhotonView>();

            if (phView != null)
            {
                //set the exactly the same ID over the network
                phView.viewID = id1;

                // The three Add calls keep the lists index-aligned, which
                // OnPhotonPlayerDisconnected relies on to remove the same index from each.
                players.Add(clone.GetComponent<PlayerManager>());
                playerNames.Add(playerName);
                photonPlayers.Add(photonPlayer);
                if (photonPlayer.IsLocal)
                {
                    this.InvokeActionCancelEnabled(() =>
                    {
                        PhotonNetwork.CacheSendMonoMessageTargets(typeof(Photon.PunBehaviour));
                    }, 2f);
                }
                Timing.RunCoroutine(SendInitiliazationMessageToAllClients().CancelWith(gameObject));

            }

        }

    }

    public IEnumerator<float> SendInitiliazationMessageToAllClients()
    {
        DebugHelper.Log("SendInitialization Message and i am Master client : " + PhotonNetwork.isMasterClient);
        if (PhotonNetwork.isMasterClient)
        {
            DebugHelper.Log("Total players : " + players.Count + " ---- Total readyplayers : " + com.ixnenor.mazemilitia.NetworkManager.Instance.totalReadyPlayers);

            for (int i = 0; i < players.Count; ++i)
            {
                var phV = GetComponent<PhotonView>();
                // Sends players[i].playerId.Id as the view id, plus the stored name and
                // PhotonPlayer. Clients already tracking that player ignore the RPC.
                phV.RPC("SpawnOnNetwork", PhotonTargets.All, players[i].transform.position, players[i].transform.rotation, players[i].playerId.Id, playerNames[i], photonPlayers[i]);
                yield return Timing.WaitForSeconds(.2f);
            }

            Timing.RunCoroutine(SendPlayerNames().CancelWith(gameObject));
        }
    }


    /// <summary>
    /// Setting _isSentOnce before starting SendPlayerNames makes that pass schedule the game start.
    /// The pass runs only while in a room and while the rounds-played property is below the
    /// quick-play round limit.
    /// </summary>
    public void YouAreMasterClientInGame()
    {
        _isSentOnce = true;

        if (PhotonNetwork.inRoom && Ixnenor.MazeMilitia.Gameplaycode.PhotonPropertiesHelper.GetNoOfRoundsPlayedProperty() < torrelio.ui.mazemilitia.DataManager.Instance.continousRoundsInQuickPlay)
        {
            Timing.RunCoroutine(SendPlayerNames().CancelWith(gameObject));
        }
    }

    private IEnumerator<float> SendPlayerNames()
    {
        yield return Timing.WaitForSeconds(2f);

        DebugHelper.Log("Sending player names to " + players.Count + " players");
        // Count is re-read on each iteration because disconnects can shrink the lists during the
        // waits. Destroyed PlayerManagers compare equal to null and are skipped.
        for (int i = 0; i < players.Count; ++i)
        {
            if (players[i] != null)
            {
                DebugHelper.Log("Sending PlayerName : " + playerNames[i]);
                players[i].playerId.PlayerName = playerNames[i];
                yield return Timing.WaitForSeconds(.2f);
            }
        }

        // The first pass finds this false and only sets it. A later pass, or one started from
        // YouAreMasterClientInGame, schedules SendGameStartMessage three seconds later.
        if (_isSentOnce)
        {
            DebugHelper.Log("Sending GameStartMessage to Players from Photon instantiation<<<<<<<<<<<<<<<<<-----------------------------------------");

            this.InvokeActionCancelEnabled(SendGameStartMessage, 3f);
        }

        _isSentOnce = true;
    }

    private void SendGameStartMessage()
    {
        GameManager.Instance.SendGameStartMessage();

    }

    public override void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {
        DebugHelper.Log("Photon Player Disconnected and in the list of players : " + photonPlayers.Contains(otherPlayer));
        if (photonPlayers.Contains(otherPlayer))
        {
            var index = photonPlayers.IndexOf(otherPlayer);
            players.RemoveAt(index);
            playerNames.RemoveAt(index);
            photonPlayers.Remove(otherPlayer);
        }
    }

    void Awake()
    {
        playerPrefab = PrefabManager.Instance.GetOnlinePlayerPrefab().transform;

        Instance = this;
    }

    /// <summary>
    /// Runs after Awake and before Start, so the lists start empty each time the component is
    /// enabled.
    /// </summary>
    private void OnEnable()
    {
        playerNames.Clear();
        players.Clear();
        photonPlayers.Clear();
    }

    private void Start()
    {
        this.InvokeActionCancelEnabled(() =>
        {
            SpawnPlayerEverywhere();
        }, 2f);
    }
}
