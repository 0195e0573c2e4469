/*
 * Holds the member panel reference for the my-clan screen.
 */
using UnityEngine;
namespace com.clans.UI
{
    public class MyClanPanel : MonoBehaviour
    {
        [Header("My Clan Panels")]
        public MyClanMemberPanel myClanMemberPanel;
    }
}
