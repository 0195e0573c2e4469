/*
 * Nested classes that mirror the JSON of a Graph invitable_friends query, so a deserializer can
 * fill InvitableFriendRequestParser as the root. Each friend entry carries an id, a name and
 * picture data. The outer MonoBehaviour only groups these types.
 */
using System.Collections.Generic;
using UnityEngine;

namespace com.ixnenor.mazemilitia
{
    public class FBInvitableFriendParser : MonoBehaviour
    {
        public class Data
        {
            /// <summary>
            /// Graph sets this when the picture is the default silhouette rather than one the user
            /// uploaded.
            /// </summary>
            public bool is_silhouette { get; set; }
            public string url { get; set; }
        }

        public class Picture
        {
            public Data data { get; set; }
        }

        public class Datum
        {
            public string id { get; set; }
            public string name { get; set; }
            public Picture picture { get; set; }
        }

        public class Cursors
        {
            public string before { get; set; }
            public string after { get; set; }
        }

        public class Paging
        {
            public Cursors cursors { get; set; }
        }

        /// <summary>
        /// The list of invitable friends, with paging cursors Graph supplies for fetching more
        /// results.
        /// </summary>
        public class InvitableFriends
        {
            public List<Datum> data { get; set; }
            public Paging paging { get; set; }
        }

        public class InvitableFriendRequestParser
        {
            public InvitableFriends invitable_friends { get; set; }
            public string id { get; set; }
        }
    }
}
