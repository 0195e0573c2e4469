/*
 * Lists pending game invitations as rows under content, with each row's JoinButton recorded in
 * currentRequestList. Two sources feed it. WriteFCMRequest reads parallel lists from
 * FBAppRequestReader and keys rows by username. WriteFBRequest reads app requests from a
 * RootObject and keys rows by request id. While the panel is enabled, CheckForInvitation runs each
 * second and sets the decline-all button and empty-state text from the dictionary count.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using torrelio.ui.mazemilitia;
using Ixnenor.MazeMilitia.Gameplaycode;

namespace com.ixnenor.mazemilitia
{
public class OnlineJoinPopupPanel : MonoBehaviour
{
    [Header("References")]

    public Transform content;
    public GameObject InvitedFriendPrefab;
    public Text noPendingInvitationText;
    public Button declineAllButton;

    /// <summary>
    /// Keys are usernames for FCM rows and request ids for FB rows. An existing key means the row
    /// already exists.
    /// </summary>
    public Dictionary<string, JoinButton> currentRequestList = new Dictionary<string, JoinButton>();

    void OnEnable()
    {
        WriteFCMRequest();
        if (currentRequestList.Count <= 0)
        {
            declineAllButton.gameObject.SetActive(false);
        }
        else
        {
            declineAllButton.gameObject.SetActive(true);
        }
        // Runs first after one second, then every second, until OnDisable cancels it.
        InvokeRepeating("CheckForInvitation", 1, 1);
    }

    void OnDisable()
    {
        CancelInvoke("CheckForInvitation");
    }

    public void SetFcmRequest()
    {
        AudioManager.Instance.PlaySFX("InviteButton");
        WriteFCMRequest();
    }

    private void CheckForInvitation()
    {
        if (currentRequestList.Count <= 0)
        {
            declineAllButton.gameObject.SetActive(false);
            noPendingInvitationText.gameObject.SetActive(true);
        }
        else
        {
            declineAllButton.gameObject.SetActive(true);
            noPendingInvitationText.gameObject.SetActive(false);
        }
    }

    public void SetRequest(RootObject root)
    {
        // FCM rows are written before FB rows.
        WriteFCMRequest();
        WriteFBRequest(root);
    }

    public void OnDeclineAllButtonClicked()
    {
        // Calls NoButtonClicked on every active JoinButton under content.
        JoinButton[] jbtns = content.transform.GetComponentsInChildren<JoinButton>();
        for (int i = 0; i < jbtns.Length; i++)
        {
            jbtns[i].NoButtonClicked();
        }
        jbtns = null;
    }

    void WriteFBRequest(RootObject root)
    {
        DebugHelper.LogError("Called...FB WriteFBRequest ");
        // The empty-state text hides when either the new requests or the existing rows are
        // non-empty.
        if (root.apprequests.data.Count > 0 || currentRequestList.Count > 0)
        {
            noPendingInvitationText.gameObject.SetActive(false);
        }
        else
        {
            noPendingInvitationText.gameObject.SetActive(true);
        }

        if (root.apprequests.data.Count <= 0)
            return;

        for (int i = 0; i < root.apprequests.data.Count; i++)
        {
            if (!currentRequestList.ContainsKey(root.apprequests.data[i].id))
            {
                GameObject inviteBoard = Instantiate(InvitedFriendPrefab, content, false) as GameObject;
                JoinButton jb = inviteBoard.transform.GetComponent<JoinButton>();
                currentRequestList.Add(root.apprequests.data[i].id, jb);
                // The prefab's first child shows the sender and the second shows the mode.
                inviteBoard.transform.GetChild(0).GetComponent<Text>().text = root.apprequests.data[i].from.name;
                jb.username = root.apprequests.data[i].from.name;
                // The request data is split on commas: part 0 is the room and part 1 the region.
                // "RoomA,eu" gives room "RoomA" and region "eu". The mode is derived from the room
                // name.
                string[] dats = root.apprequests.data[i].data.Split(',');
                jb.roomname = dats[0];
                jb.playmode = NetworkManager.Instance.GetGameModeFromRoomName(dats[0]);
                jb.regionCode = dats[1];
                inviteBoard.transform.GetChild(1).GetComponent<Text>().text = jb.playmode;
                jb.id = root.apprequests.data[i].id;
                jb.isFBRequest = true;
            }
        }
    }

    void WriteFCMRequest()
    {
        if (FBAppRequestReader.Instance.roomnameList.Count > 0)
        {
            noPendingInvitationText.gameObject.SetActive(false);
        }
        else
        {
            noPendingInvitationText.gameObject.SetActive(true);
        }

        // The username, playmode and region lists are read at the same index as roomnameList, so
        // each must be at least as long.
        for (int i = 0; i < FBAppRequestReader.Instance.roomnameList.Count; i++)
        {
            if (!currentRequestList.ContainsKey(FBAppRequestReader.Instance.usernameList[i]))
            {
                GameObject inviteBoard = Instantiate(InvitedFriendPrefab, content, false) as GameObject;
                inviteBoard.SetActive(true);
                JoinButton jb = inviteBoard.GetComponent<JoinButton>();
                currentRequestList.Add(FBAppRequestReader.Instance.usernameList[i], jb);
                inviteBoard.transform.GetChild(0).GetComponent<Text>().text = FBAppRequestReader.Instance.usernameList[i];
                jb.username = FBAppRequestReader.Instance.usernameList[i];
                jb.roomname = FBAppRequestReader.Instance.roomnameList[i];
                jb.playmode = FBAppRequestReader.Instance.playmodeList[i];
                DebugHelper.Log("region code in Invitepanel : " + FBAppRequestReader.Instance.regionList[i]);
                jb.regionCode = FBAppRequestReader.Instance.regionList[i];
                inviteBoard.transform.GetChild(1).GetComponent<Text>().text = FBAppRequestReader.Instance.playmodeList[i];
                // A null id and isFBRequest false mark the row as coming from the FCM lists.
                jb.id = null;
                jb.isFBRequest = false;
            }
            else
            {
                // When a row for this username exists, it is refreshed in place with the latest
                // room, mode and region instead of duplicated.
                JoinButton jb = currentRequestList[FBAppRequestReader.Instance.usernameList[i]];
                jb.username = FBAppRequestReader.Instance.usernameList[i];
                jb.roomname = FBAppRequestReader.Instance.roomnameList[i];
                jb.playmode = FBAppRequestReader.Instance.playmodeList[i];
                jb.regionCode = FBAppRequestReader.Instance.regionList[i];
                jb.transform.GetChild(1).GetComponent<Text>().text = FBAppRequestReader.Instance.playmodeList[i];
                jb.id = null;
                jb.isFBRequest = false;
            }
        }
    }
}
}
