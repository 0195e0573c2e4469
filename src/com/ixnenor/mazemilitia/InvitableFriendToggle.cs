/*
 * A row in a friend list that shows one friend's name and online or offline status, or in join
 * mode the room's game type. It turns toggle and button presses into invitations or room joins.
 * SetData lays out the row from the public fields. OnToggleChanged sends a Facebook app request to
 * friends without the game, does nothing in join mode, and otherwise adds or removes the friend id
 * in the invite panel's selection. A successful request raises the friend's saved priority and
 * marks the row as invited.
 */
using UnityEngine;
using UnityEngine.UI;

namespace com.ixnenor.mazemilitia{
	public class InvitableFriendToggle : MonoBehaviour {
		public string fid;
		public string fname;
		public string url;
		public int fpriority;
		public bool isGameInstalled;
		public string StatusString;

		[Space(10)]
		[Header("Friend Playing Game now")]
		public bool iWantToJoinMyFriend;
		public string roomName;
		public string noOfPlayerInRoom; // current  /maxPlayer
		public string gameType;

		[Space(10)]
		public Toggle toggle;
		public UnityEngine.UI.Text statusText;
		public UnityEngine.UI.Text playerNameText;
		public UnityEngine.UI.Text gameModeText;
		public Image onlineImage;
		public Image offlineImage;
		public RawImage profilePic;
		public Color onlineColor;
		public Color offlineColor;
		public Color inviteColor;
		
		/// <summary>
		/// Fields must be filled before the row is enabled, and the layout is applied only when url
		/// is set.
		/// </summary>
		void OnEnable () {
			toggle = GetComponentInChildren<Toggle>();

			if(!string.IsNullOrEmpty(url)){
				StartSetData();
			}
		}

		public void StartSetData(){
			SetData();
		}

		void SetData () {

			if(playerNameText != null){
				if(onlineImage != null){
					playerNameText.text = fname;
				}else{
					// Rows without an online image show only the first whitespace-separated word
					// of the name, so a two-word name shows just its first word.
					string[] names = fname.Split();
					playerNameText.text = names[0];
				}
			}

			if(isGameInstalled){
				if(statusText != null){
					if(StatusString == "ONLINE"){
						statusText.color = onlineColor;
						onlineImage.gameObject.SetActive(true);
						offlineImage.gameObject.SetActive(false);
					}else{
						statusText.color = offlineColor;
						offlineImage.gameObject.SetActive(true);
						onlineImage.gameObject.SetActive(false);
					}
				}
			}else{
				if(statusText != null){	
					statusText.color = inviteColor;
					offlineImage.gameObject.SetActive(false);
					onlineImage.gameObject.SetActive(false);
				}
			}
			
			if (iWantToJoinMyFriend && isGameInstalled) {
				// In join mode the row hides itself when the friend is in no room, and the game
				// type is written only if the row stays visible.
				this.gameObject.SetActive(!string.IsNullOrEmpty(roomName));

				if(gameModeText != null && this.gameObject.activeInHierarchy){
					gameModeText.text = gameType;
				}
			}
			
			if(statusText != null){
				// The status text is hidden in join mode, but its text is still updated.
				statusText.gameObject.SetActive(!iWantToJoinMyFriend);
				statusText.text = StatusString;
			}
		}

		/// <summary>
		/// The toggle is forced back off for friends without the game and in join mode, so it stays
		/// on only for installed friends being selected. The selection list and waitingFriends are
		/// kept in step and never get duplicates.
		/// </summary>
		public void OnToggleChanged(){
			if(!isGameInstalled){
				toggle.isOn = false;
				OnSendInvitationButtonClicked();
			}else if(isGameInstalled && iWantToJoinMyFriend){
				toggle.isOn = false;
			}else{
				if(toggle.isOn){
					if(!UIManager.Instance.online_InviteFriendListPanel.CurrentSelectedFCMFriend.Contains(fid))
						UIManager.Instance.online_InviteFriendListPanel.CurrentSelectedFCMFriend.Add(fid);
					
					if(!UIManager.Instance.online_InviteFriendListPanel.waitingFriends.ContainsKey(fid))
						UIManager.Instance.online_InviteFriendListPanel.waitingFriends.Add(fid, fname);		
				}else{
					if(UIManager.Instance.online_InviteFriendListPanel.CurrentSelectedFCMFriend.Contains(fid))
						UIManager.Instance.online_InviteFriendListPanel.CurrentSelectedFCMFriend.Remove(fid);
					
					if(UIManager.Instance.online_InviteFriendListPanel.waitingFriends.ContainsKey(fid))
						UIManager.Instance.online_InviteFriendListPanel.waitingFriends.Remove(fid);
				}
			}
		}

		public void OnSendInvitationButtonClicked(){
			string title = string.Empty;
			string message = string.Empty;
			string data = string.Empty;
			System.Collections.Generic.List<string> tempList = new System.Collections.Generic.List<string>();

			tempList.Add(fid);
			title = "Maze Militia Challenge";
			message = "Challenge you to play with me!!!";
			// The request data is the current room name and the region code, joined by a comma.
			data = NetworkManager.Instance.Roomname + "," + torrelio.ui.mazemilitia.DataManager.Instance.Gamedata.gameSettings.regionCode.ToString();
			
			Facebook.Unity.FB.AppRequest(
				message: message,
				to: tempList,
				filters: null,
				excludeIds: null,
				maxRecipients: null,
				data: data,
				title: title,
				callback: AppRequestCallback
				);

			tempList.Clear();
		}

		/// <summary>
		/// Errors and cancelled requests are only logged. On success, every saved friend with this
		/// fid has FPriority raised by one, the data is saved, and the row switches to the invite
		/// color with the text INVITED.
		/// </summary>
		private void AppRequestCallback(Facebook.Unity.IAppRequestResult result){
			if (result.Error != null)
			{
				DebugHelper.LogError(result.Error);
				return;
			}
			
			object obj;
			if (result.ResultDictionary.TryGetValue ("cancelled", out obj))
			{
				DebugHelper.Log("Request cancelled");
			}
			else if (result.ResultDictionary.TryGetValue ("request", out obj))
			{
				FBInvitableFriendsData fBInvitableFriendsData = FBInvitableFriendsData.Load();

				for (int i = 0; i < fBInvitableFriendsData.Friends.Length; i++)
				{
					if (fid == fBInvitableFriendsData.Friends[i].FId )
					{
						fBInvitableFriendsData.Friends[i].FPriority += 1;
					}
				}
				fBInvitableFriendsData.Save(fBInvitableFriendsData);

				if(statusText != null){	
					statusText.color = inviteColor;						
					statusText.text = "INVITED";
					onlineImage.gameObject.SetActive(false);
					offlineImage.gameObject.SetActive(false);
				}
				
				DebugHelper.Log("Request sent");
			}
		}
		
		/// <summary>
		/// Selects the friend's game type before joining by room name. The callback passed to the
		/// join panel shows Room Full on this row.
		/// </summary>
		public void OnJoinButtonClicked(){
			if(!string.IsNullOrEmpty(roomName)){
				UIManager.Instance.online_ModeSelectPanel.OnGamemodeButtonClicked(gameType);
				
				//Online Join Panel
				UIManager.Instance.online_CreateJoinPanel.OnJoinFriendRoom(roomName,
				                                                           () => {
					JoinedRoomFull();
				});
			}
		}
		
		public void JoinedRoomFull(){
			if(statusText != null){	
				statusText.gameObject.SetActive(true);
				statusText.color = Color.white;						
				statusText.text = "Room Full";
			}
		}
	}
}
