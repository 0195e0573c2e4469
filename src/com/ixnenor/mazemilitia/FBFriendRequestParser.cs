/*
 * Nested classes that mirror the JSON of a Graph friends query, including each friend's picture
 * and a summary count, so a deserializer can fill FriendRequestParser as the root. The outer
 * MonoBehaviour has no members of its own and only groups these types.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;

namespace com.ixnenor.mazemilitia
{
    public class FBFriendRequestParser : MonoBehaviour
    {
        public class Data
        {
            /// <summary>
            /// The address of the friend's profile picture image.
            /// </summary>
            public string url { get; set; }
        }

        public class Picture
        {
            public Data data { get; set; }
        }

        /// <summary>
        /// Inside this class, Datum and Cursors mean these nested versions, not the classes of the
        /// same name in the namespace.
        /// </summary>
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

        public class Summary
        {
            /// <summary>
            /// The friend count that Graph reports in the summary, which can differ from the number
            /// of entries in data.
            /// </summary>
            public int total_count { get; set; }
        }

        public class Friends
        {
            public List<Datum> data { get; set; }
            public Paging paging { get; set; }
            public Summary summary { get; set; }
        }

        public class FriendRequestParser
        {
            public Friends friends { get; set; }
            public string id { get; set; }
        }
    }
}
