/*
 * A popup that closes with a shrink animation. When disabled, it empties its own name list and
 * FBAppRequestReader's room and user name lists, and destroys the request entries tracked in
 * currentRequestList.
 */
using torrelio.ui.mazemilitia;
using System.Collections.Generic;
using UnityEngine;
using Ixnenor.MazeMilitia.Gameplaycode;

namespace com.ixnenor.mazemilitia
{
    public class LANJoinPopupPanel : MonoBehaviour
    {
        #region ScrollData

        public Transform content;
        public GameObject InvitedFriendPrefab;

        public List<string> requestedAppid = new List<string>();

        #endregion

        #region Private Members

        List<string> ulist = new List<string>();
        private List<GameObject> currentRequestList = new List<GameObject>();

        #endregion

        
        #region Unity Methods

        void OnDisable()
        {
            ulist.Clear();
            FBAppRequestReader.Instance.roomnameList.Clear();
            FBAppRequestReader.Instance.usernameList.Clear();
            for(int i=0;i<currentRequestList.Count;i++)
            {
                Destroy(currentRequestList[i].gameObject);
            }
            currentRequestList.Clear();
        }
        #endregion

        /// <summary>
        /// Scales the first child to half size over 0.2 seconds with a cubic ease and deactivates
        /// the panel only when the tween completes, so the OnDisable cleanup runs after the
        /// animation.
        /// </summary>
        public void OnBakeButtonPressed()
        {
            LeanTween.scale(gameObject.transform.GetChild(0).gameObject, Constants.vector3One * 0.5f, 0.2f).setEase(LeanTweenType.easeInOutCubic).setOnComplete(()=> { gameObject.SetActive(false); });
        }
    }
}
