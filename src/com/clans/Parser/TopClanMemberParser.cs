/*
 * Target shapes for deserializing a clan member record with Newtonsoft.Json. Each field is an
 * object holding one string property, S or N. MyClanMemberPanel and TopClanDetailPanel read arrays
 * of TopClanMember into list rows.
 */
using UnityEngine;

namespace com.clans.Parser
{
    public class TopClanMemberParser : MonoBehaviour
    {
        public class Gamestate
        {
            public string S { get; set; }
        }

        public class Uid
        {
            public string S { get; set; }
        }

        public class Gametitle
        {
            public string S { get; set; }
        }

        public class Kills
        {
            public string N { get; set; }
        }

        public class TopClanMember
        {
            public Gamestate gamestate { get; set; }
            public Uid uid { get; set; }
            public Gametitle gametitle { get; set; }
            public Kills kills { get; set; }
            /// <summary>
            /// uname reuses the Uid wrapper, and death and roundwin reuse Kills, because they have
            /// the same single-property shape.
            /// </summary>
            public Uid uname { get; set; }
            public Kills death { get; set; }
            public Kills roundwin { get; set; }
        }
    }
}
