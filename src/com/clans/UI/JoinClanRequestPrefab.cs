/*
 * Shows one incoming clan join request with its clan and sender names. Accepting joins the clan.
 * Both answers delete the app request and pass the clan id to FBClanRequestReader.SetRequest.
 */
using UnityEngine;
using UnityEngine.UI;
using com.clans.server;
using ixnenor.mazemilitia;
using com.clans.facebook;
using com.ixnenor.mazemilitia;

namespace com.clans.UI
{
    public class JoinClanRequestPrefab : MonoBehaviour
    {
        [Header("UI Panel")]
        public Text ClanNameText;
        public Text PlayerNameText;

        [Space(25)]
        [Header("UI Data")]
        public string clanId;
        public string clanName;
        public string memberName;
        public string apprequestid;

        public void SetData()
        {
            ClanNameText.text = clanName;
            PlayerNameText.text = memberName;
        }

        /// <summary>
        /// The join request is sent before the app request is deleted.
        /// </summary>
        public void OnYesButtonClicked()
        {
            ClanManager.Instance.JoinClan(UserProfileInfo.UID, clanId);
            FBAppRequestDelete.Instance.DeleteRequest(apprequestid);
            FBClanRequestReader.Instance.SetRequest(clanId);
        }

        /// <summary>
        /// Does the same cleanup as accepting, but without joining.
        /// </summary>
        public void OnNoButtonClicked()
        {
            FBAppRequestDelete.Instance.DeleteRequest(apprequestid);
            FBClanRequestReader.Instance.SetRequest(clanId);
        }
    }
}
