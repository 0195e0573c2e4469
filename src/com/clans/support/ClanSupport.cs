using System.Collections.Generic;
using UnityEngine;

namespace com.clans.support
{
    /// <summary>
    /// The clan logos: a clan's icon id is its index in ClanLogo.
    /// </summary>
    public class ClanSupport : MonoBehaviour
    {
        public static ClanSupport Instance;

        public List<Sprite> ClanLogo = new List<Sprite>();

        void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
        }
    }
}
