/*
 * Target shapes for deserializing clan records with Newtonsoft.Json. Each field is wrapped in an
 * object with one string property, S or N, and members holds a list of such wrappers.
 * TopClanBasePanel reads an array of TopClan for the leaderboard, and MyClanMemberPanel reads a
 * single TopClan for the player's own clan.
 */
using System.Collections.Generic;
using UnityEngine;

namespace com.clans.Parser
{
    public class TopClanParser : MonoBehaviour
    {
        public class MemberCount
        {
            public string N { get; set; }
        }

        public class Warwin
        {
            public string N { get; set; }
        }

        public class Clanid
        {
            public string S { get; set; }
        }

        public class L
        {
            public string S { get; set; }
        }

        public class Members
        {
            /// <summary>
            /// Each entry's S is collected as one member ID. The UI panels copy these IDs into
            /// their own lists and send them to the user-data request.
            /// </summary>
            public List<L> L { get; set; }
        }

        public class Warloss
        {
            public string N { get; set; }
        }

        public class Gametitle
        {
            public string S { get; set; }
        }

        public class DisplayName
        {
            public string S { get; set; }
        }

        public class Iconid
        {
            /// <summary>
            /// Callers pass N to int.Parse and use the result as an index into
            /// ClanSupport.Instance.ClanLogo, so N has to be an integer inside that array's range.
            /// </summary>
            public string N { get; set; }
        }

        public class TopClan
        {
            public MemberCount member_count { get; set; }
            public Warwin warwin { get; set; }
            public Clanid clanid { get; set; }
            public Members members { get; set; }
            public Warloss warloss { get; set; }
            public Gametitle gametitle { get; set; }
            public DisplayName display_name { get; set; }
            public Iconid iconid { get; set; }
        }
    }
}
