/*
 * Static helpers that read and write Photon custom properties: room keys for the game-started flag
 * ("IGS"), rounds played ("RP") and round time ("RT"), and a per-player ready status ("sts"). Room
 * setters act only when the client is connected, in a room and the master client, so calls from
 * other clients have no effect. Getters return a default (false, 0 or "Not Ready") when the key is
 * absent. Each setter takes the current property table, changes one key and sends the whole table
 * back with SetCustomProperties.
 */
using UnityEngine;
using System.Collections;
using ExitGames.Client.Photon;
using com.ixnenor.mazemilitia;

namespace Ixnenor.MazeMilitia.Gameplaycode {
public class PhotonPropertiesHelper {

    /// <summary>
    /// Writes IGS only when the stored value differs or is absent, so repeated calls with the same
    /// flag send no update. The stored value must be a bool, because any other type makes the cast
    /// below throw.
    /// </summary>
    public static void SetGameStartProperty (bool started) {
        if (PhotonNetwork.connected && PhotonNetwork.inRoom) {
            if (PhotonNetwork.isMasterClient) {
                ExitGames.Client.Photon.Hashtable roomTable = PhotonNetwork.room.CustomProperties;
                if (roomTable.ContainsKey("IGS")) {

                    bool ts = (bool)roomTable["IGS"];

                    if (ts != started) {
                        roomTable["IGS"] = started;
                        PhotonNetwork.room.SetCustomProperties (roomTable);
                    }
                } else {
                    roomTable.Add ("IGS", started);
                    PhotonNetwork.room.SetCustomProperties (roomTable);
                }
            }
        }
    }

    /// <summary>
    /// Returns false when the client is not connected, is not in a room, or IGS has never been set,
    /// so callers cannot tell "not started" from "unknown".
    /// </summary>
    public static bool GetGameStartProperty () {
        bool started = false;
        if (PhotonNetwork.connected && PhotonNetwork.inRoom) {
            ExitGames.Client.Photon.Hashtable roomTable = PhotonNetwork.room.CustomProperties;
            if (roomTable.ContainsKey("IGS")) 
            {
                started = (bool)roomTable["IGS"];
            } 
        }
        return started;
    }

    /// <summary>
    /// Unlike the IGS setter, this sends the table even when the count is unchanged.
    /// </summary>
    public static void SetNoOfRoundsPlayedProperty (int noOfRoundsPlayed) {
        if (PhotonNetwork.connected && PhotonNetwork.inRoom) {
            if (PhotonNetwork.isMasterClient) {
                ExitGames.Client.Photon.Hashtable roomTable = PhotonNetwork.room.CustomProperties;
                if (roomTable.ContainsKey("RP")) {
                    DebugHelper.Log ("Setting No of Rounds played in RoundLimitReached : " + noOfRoundsPlayed);
                    roomTable["RP"] =  noOfRoundsPlayed;
                    PhotonNetwork.room.SetCustomProperties (roomTable);
                } else {
                    roomTable.Add ("RP", noOfRoundsPlayed);
                    PhotonNetwork.room.SetCustomProperties (roomTable);
                }
            }
        }
    }

    /// <summary>
    /// Call only while in a room, because unlike the other getters this reads PhotonNetwork.room
    /// with no connection or room check. Returns 0 until the master client has set RP.
    /// </summary>
    public static int GetNoOfRoundsPlayedProperty () {
        int noOfRoundsPlayed = 0;

        ExitGames.Client.Photon.Hashtable roomTable = PhotonNetwork.room.CustomProperties;
        if (roomTable.ContainsKey("RP")) {
            noOfRoundsPlayed = (int)roomTable["RP"];
        } 
        return noOfRoundsPlayed;
    }
        
    /// <summary>
    /// Stores the round time under RT, the same key GetRemainingTimePropety reads, and sends the
    /// table whether the key was added or replaced.
    /// </summary>
    public static void SetRoundTimeProperty (int seconds) {
        if (PhotonNetwork.connected && PhotonNetwork.inRoom) {
            if (PhotonNetwork.isMasterClient) {
                ExitGames.Client.Photon.Hashtable roomTable = PhotonNetwork.room.CustomProperties;
                if (roomTable.ContainsKey("RT")) {
                    roomTable["RT"] =  seconds;
                } else {
                    roomTable.Add ("RT", seconds);
                }
                PhotonNetwork.room.SetCustomProperties (roomTable);
            }
        }
    }

    public static int GetRemainingTimePropety () {
        int seconds = 0;

        if (PhotonNetwork.connected && PhotonNetwork.inRoom) {
            ExitGames.Client.Photon.Hashtable roomTable = PhotonNetwork.room.CustomProperties;
            if (roomTable.ContainsKey("RT")) {
                seconds = (int)roomTable["RT"];
            } 
        }

        return seconds;
    }

    /// <summary>
    /// Runs only before the game is marked started. The table it sends holds just IGS = true, so
    /// other room keys are left as they are. Because the flag is set first, a later call sees the
    /// game as started and does nothing. Mastership is requested only when a NetworkManager exists
    /// and this client is not already master.
    /// </summary>
    public static void MakeMeMasterClientIfNeeded () {
        if (PhotonNetwork.connected && PhotonNetwork.inRoom && !GetGameStartProperty ()) {
            ExitGames.Client.Photon.Hashtable igsTable = new ExitGames.Client.Photon.Hashtable ();
            igsTable["IGS"] = true;
            PhotonNetwork.room.SetCustomProperties (igsTable);
            if (NetworkManager.Instance && !PhotonNetwork.isMasterClient) {
                NetworkManager.Instance.MakeMeMasterClient ();
            }
        }
    }

    /// <summary>
    /// Sets the local player's ready status under sts. GetMyReadyStatus and GetReadyStatusOf read
    /// the same key and fall back to "Not Ready" when it is missing.
    /// </summary>
    public static void ChangeMyReadyStatus (string status) {
        ExitGames.Client.Photon.Hashtable propToSet = new ExitGames.Client.Photon.Hashtable ();
        propToSet = PhotonNetwork.player.CustomProperties;
        if (propToSet.ContainsKey("sts")) {
            propToSet["sts"] =  status;
            PhotonNetwork.player.SetCustomProperties (propToSet, null, false);
        } else {
            propToSet.Add ("sts", status);
            PhotonNetwork.player.SetCustomProperties (propToSet, null, false);
        }
    }

    public static string GetMyReadyStatus () {
        string status = "Not Ready";
        ExitGames.Client.Photon.Hashtable propToSet = new ExitGames.Client.Photon.Hashtable ();
        propToSet = PhotonNetwork.player.CustomProperties;
        if (propToSet.ContainsKey("sts")) {
            status = (string)propToSet["sts"];
        } 
        return status;
    }

    public static string GetReadyStatusOf (PhotonPlayer player) {
        string status = "Not Ready";
        ExitGames.Client.Photon.Hashtable propToSet = new ExitGames.Client.Photon.Hashtable ();
        propToSet = player.CustomProperties;
        if (propToSet.ContainsKey("sts")) {
            status = (string)propToSet["sts"];
        } 
        return status;
    }

    /// <summary>
    /// Same as ChangeMyReadyStatus, but for any given player, starting from that player's own
    /// property table.
    /// </summary>
    public static void SetReadyStatusOf (PhotonPlayer player, string status) {
        ExitGames.Client.Photon.Hashtable propToSet = new ExitGames.Client.Photon.Hashtable ();
        propToSet = player.CustomProperties;
        if (propToSet.ContainsKey("sts")) {
            propToSet["sts"] =  status;
            player.SetCustomProperties (propToSet, null, false);
        } else {
            propToSet.Add ("sts", status);
            player.SetCustomProperties (propToSet, null, false);
        }
    }
}

}
