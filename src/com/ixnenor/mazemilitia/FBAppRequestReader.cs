/*
 * Counts pending game invitations from two sources: Facebook app requests fetched through Graph,
 * and FCM messages passed to ReadFCMRequest. FCM invitations are stored across four parallel lists
 * that share an index. The TotalFBrequest and TotalFCMrequest setters keep TotalRequestCounter
 * equal to their sum. Parsed Graph data and new FCM entries go to the OnlineJoinPopupPanel in
 * incomingrequestwriter, which must be assigned because every path uses it without a null check.
 */
using UnityEngine;
using Facebook.Unity;
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine.UI;

namespace com.ixnenor.mazemilitia
{
    public class FBAppRequestReader : MonoBehaviour
    {
        public static FBAppRequestReader Instance;

        string readQuery = @"me?fields=apprequests";

        /// <summary>
        /// These four lists are parallel: ReadFCMRequest appends to all of them together, so index
        /// i describes one invitation.
        /// </summary>
        public List<string> roomnameList = new List<string>();
        public List<string> usernameList = new List<string>();
        public List<string> playmodeList = new List<string>();
        public List<string> regionList = new List<string>();

        int totalRequestCounter;
        int totalFBrequest;
        int totalFCMrequest;

        public int TotalRequestCounter
        {
            get
            {
                return totalRequestCounter;
            }

            set
            {
                totalRequestCounter = value;
            }
        }

        /// <summary>
        /// Setting this also recomputes the total. For example, with TotalFCMrequest at 2, setting
        /// this to 3 makes TotalRequestCounter 5.
        /// </summary>
        public int TotalFBrequest
        {
            get
            {
                return totalFBrequest;
            }

            set
            {
                totalFBrequest = value;
                TotalRequestCounter = value + TotalFCMrequest;
            }
        }

        /// <summary>
        /// Works like TotalFBrequest: setting it recomputes TotalRequestCounter from both counts.
        /// </summary>
        public int TotalFCMrequest
        {
            get
            {
                return totalFCMrequest;
            }

            set
            {
                totalFCMrequest = value;
                TotalRequestCounter = TotalFBrequest + value;
            }
        }

        public OnlineJoinPopupPanel incomingrequestwriter;

        void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
        }

        public void StartReadingRequest()
        {
            CancelInvoke("ReadRequest");
            InvokeRepeating("ReadRequest", 0, 10);
        }

        void StartReadFcmRequest()
        {

        }
        void ReadRequest()
        {
            Facebook.Unity.FB.API(readQuery, HttpMethod.GET, ReadAllCallBack, null);
        }

        /// <summary>
        /// On a Graph error the counts are left unchanged and only the error is logged.
        /// </summary>
        void ReadAllCallBack(IGraphResult result)
        {

            if (result.Error != null)
            {
                DebugHelper.LogError(result.Error);
                return;
            }

            ReadAllRequest(result.RawResult);

        }

        void ReadAllRequest(string jsondata)
        {
            RootObject data = JsonConvert.DeserializeObject<RootObject>(jsondata);

            // A response with no apprequests field leaves all counts as they were.
            if(data.apprequests == null)
            {
                return;
            }

            // The FCM count is taken again from roomnameList, so the total reflects both sources
            // as they stand after this read.
            TotalFBrequest = data.apprequests.data.Count;
            TotalFCMrequest = roomnameList.Count;
            TotalRequestCounter = TotalFBrequest + TotalFCMrequest;

            // The counts are always updated, but the panel gets the parsed data only while it is
            // active in the hierarchy.
            if (incomingrequestwriter.gameObject.activeInHierarchy)
            {
                incomingrequestwriter.SetRequest(data);
            }
        }

        #region FCM Request
        public void ReadFCMRequest(string roomname, string name, string playmode, string region)
        {
            DebugHelper.Log("FCM Request Read...");
            // An invitation is added only if both its room name and its user name are new. A
            // repeat of either one drops the whole invitation.
            if (!roomnameList.Contains(roomname) && !usernameList.Contains(name))
            {
                roomnameList.Add(roomname);
                usernameList.Add(name);
                playmodeList.Add(playmode);
                DebugHelper.Log("Adding region to list : " + region);
                regionList.Add(region);

                TotalFCMrequest = roomnameList.Count;
                TotalRequestCounter = TotalFBrequest + TotalFCMrequest;
                incomingrequestwriter.SetFcmRequest();
            }
        }

        /// <summary>
        /// Removes the user's entry from the panel's currentRequestList and from usernameList. Each
        /// removal is skipped when the key is not there.
        /// </summary>
        public void DeleteRequestFromList(string username)
        {
            if (incomingrequestwriter.currentRequestList.ContainsKey(username))
            {
                incomingrequestwriter.currentRequestList.Remove(username);
                DebugHelper.Log("Remove listed Gameobject from CurrentRequestList FCM");
            }

            if (usernameList.Contains(username))
            {
                DebugHelper.Log("Remove User from UsernameList");
                usernameList.Remove(username);
            }
        }
        #endregion

    }
}
