using System.Collections.Generic;
using UnityEngine;

namespace com.clans.facebook
{
    /// <summary>
    /// Clan invitations sent as Facebook app requests (game invitations are FBAppRequestReader's):
    /// SetRequest marks a clan's invitation as answered.
    /// </summary>
    public class FBClanRequestReader : MonoBehaviour
    {
        public static FBClanRequestReader Instance;

        public List<string> answeredClanIds = new List<string>();

        void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
        }

        public void SetRequest(string clanId)
        {
            if (!string.IsNullOrEmpty(clanId) && !answeredClanIds.Contains(clanId))
            {
                answeredClanIds.Add(clanId);
            }
        }
    }
}
