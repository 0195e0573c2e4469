/*
 * Central scene singleton holding references to the online, LAN and menu panels, which other
 * components reach through UIManager.Instance. Its methods forward button presses to
 * NetworkManager and the Facebook request helpers, run LeanTween countdowns and switch which panel
 * is active.
 */
using UnityEngine;
using UnityEngine.UI; // Required when Using UI elements.

using System;
using System.Collections.Generic;

using Ixnenor.MazeMilitia.Gameplaycode;
using torrelio.ui.mazemilitia;
namespace com.ixnenor.mazemilitia{ 
	public class UIManager : MonoBehaviour {

		#region Singleton
		public static UIManager Instance;
		#endregion

		#region Inspector Variables

		[Space, Header("Online Panels")]
		public OnlineCreateJoinPanel online_CreateJoinPanel;
		public OnlineModeSelectPanel online_ModeSelectPanel;
		public OnlineGameDataSetPanel online_GameDataSetPanel;
		public OnlinePlayerListPanel online_playerListPanel;
		public OnlineInviteFriendPanel online_JoinGamePanel;
		public OnlineInviteFriendPanel online_InviteFriendListPanel;
		public OnlineJoinPopupPanel online_JoinPopupPanel;
		public OnlineTeamSelectionPanel online_TeamSelectionPanel;
		public PreOnlineStatusHandler online_preStatusHandler;

		public MainMenuManager mainmenu;
		public MainmenuHeading mainmenuHeadding;	
		public DailyGiftController dailyGiftBonus;

		[Space, Header("LAN Panels")]
		public LANCreateJoinPanel lan_CreateJoinPanel;
		public LANJoinGamePanel lan_JoinGamePanel;
		public LANModeSelectPanel lan_ModeSelectPanel;
		public LANGameDataSetPanel lan_GameDataSetPanel;
		public LANPlayerListPanel lan_PlayerListPanel;
		public LANTeamSelectionPanel lan_TeamSelectionPanel;

		[Space]
		public torrelio.ui.mazemilitia.UIBackgroundCameraController uiBackGroundCameraControllerScript;
		#endregion

		#region Variables
		public List<GameObject> allPanelsReferences = new List<GameObject>();
		#endregion
		
		#region MonoBehaviour CallBacks
		void Awake()
		{
			if (Instance == null) {
				Instance = this;
			}
		}
		#endregion
		
		#region Public Methods

		/// <summary>
		/// Tweens a float from time down to 0 over time seconds, passing each value to
		/// onUpdateAction; for time 10, the callback sees 10 falling to 0 over ten seconds, then
		/// onCompletionAction runs. Callers can cancel the countdown through the returned LTDescr.
		/// </summary>
		public LTDescr StartCountDown(float time, Action<float> onUpdateAction, Action onCompletionAction) {
			return LeanTween.value (this.gameObject, onUpdateAction, time, 0, time).setOnComplete (onCompletionAction);
		}

		public void OnInviteFBButtonClicked(){
			FBRequest.RequestFriend ();
		}

		public void OnDeleteButtonClicked(){
			FBAppRequestDelete.Instance.DeleteAllRequest ();
		}

		public void OnCreateButtonClicked()
		{
			NetworkManager.Instance.CreatePrivateRoom();
		}
		
		public void OnLeaveRoomButtonClicked()
		{
			NetworkManager.Instance.LeaveRoom(null);
		}
		
		/// <summary>
		/// Activates panelObject only if it is in allPanelsReferences, and deactivates every other
		/// non-null entry. A panel missing from the list keeps its current state while all listed
		/// panels are turned off.
		/// </summary>
		public void Enable_Particular_Object_At_A_Time(GameObject panelObject)
		{
			for(int i = 0; i < allPanelsReferences.Count; i++)
			{
				if(allPanelsReferences[i] == panelObject)
				{
					panelObject.SetActive(true);
				}
				else if(allPanelsReferences[i] != null)
				{
					allPanelsReferences[i].SetActive(false);
				}
			}
		}
		#endregion
		
	}
}
