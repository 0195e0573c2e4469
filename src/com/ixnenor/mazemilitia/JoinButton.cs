/*
 * Handles accepting or declining one incoming invitation: either a Facebook request identified by
 * id, or another kind identified by room name and username. Accepting marks the room private and
 * selects the play mode. It then joins at once when already in the lobby, or otherwise connects to
 * the invitation's region and joins when NetworkManager raises JoinedButtonAction. Both accept and
 * decline remove the invitation from FBAppRequestReader's lists, lower the matching counter and
 * destroy this button.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using torrelio.ui.mazemilitia;
using Ixnenor.MazeMilitia.Gameplaycode;

namespace com.ixnenor.mazemilitia{
	public class JoinButton : MonoBehaviour {
		
		public string roomname;
		public string id;
		public bool isFBRequest;

		public string username;
		public string playmode;

		public string regionCode;

		public void YesButtonClicked() {
			
			GameManager.Instance.roomtype = RoomType.Private;
			NetworkManager.Instance.IsPlay = true;

			if (PhotonNetwork.connected && PhotonNetwork.insideLobby) {
				
				UIManager.Instance.online_ModeSelectPanel.OnGamemodeButtonClicked(playmode);
				JoinedButtonClicked ();

			} else {
				
				UIManager.Instance.online_ModeSelectPanel.OnGamemodeButtonClicked(playmode);
				// The join is deferred: JoinedButtonClicked runs once NetworkManager invokes
				// JoinedButtonAction after connecting. regionCode must name a CloudRegionCode
				// value.
				NetworkManager.Instance.JoinedButtonAction += JoinedButtonClicked;

				DebugHelper.Log ("Joining region : " + regionCode);
				torrelio.ui.mazemilitia.MainMenuManager.Instance.OnMultiplayerButtonPressAction(Utility.ToEnum<CloudRegionCode>(regionCode));
			}
		}
		
		private void JoinedButtonClicked()
		{
			if(isFBRequest)
			{
				if(!string.IsNullOrEmpty(roomname) && !string.IsNullOrEmpty(id))
				{
					NetworkManager.Instance.IsPlay = true;
					NetworkManager.Instance.JoinInvitedRoom(roomname);
					FBAppRequestReader.Instance.DeleteRequestFromList(id);
					FBAppRequestDelete.Instance.DeleteRequest(id);
					
					// Counters are lowered only while both are above zero, so they never go
					// negative.
					if(FBAppRequestReader.Instance.TotalRequestCounter > 0 && FBAppRequestReader.Instance.TotalFBrequest > 0)
					{
						FBAppRequestReader.Instance.TotalFBrequest --;
					}					
					Destroy(this.transform.gameObject);
				}
			}
			else
			{
				if(!string.IsNullOrEmpty(roomname) && FBAppRequestReader.Instance.roomnameList.Contains(roomname))
				{
					
					NetworkManager.Instance.IsPlay = true;
					NetworkManager.Instance.JoinInvitedRoom(roomname);
					
					// playmodeList and regionList are parallel to roomnameList, so their entries
					// are removed at the room's index before the room name itself is removed.
					// Reversing that order would make IndexOf return -1 and RemoveAt throw.
					FBAppRequestReader.Instance.playmodeList.RemoveAt(FBAppRequestReader.Instance.roomnameList.IndexOf(roomname));
					FBAppRequestReader.Instance.regionList.RemoveAt(FBAppRequestReader.Instance.roomnameList.IndexOf(roomname));
					FBAppRequestReader.Instance.roomnameList.Remove(roomname);
					
					PlayerPrefs.SetString("PrivateRoomname", roomname);
					FBAppRequestReader.Instance.DeleteRequestFromList(username);
										
					if(FBAppRequestReader.Instance.TotalRequestCounter > 0 && FBAppRequestReader.Instance.TotalFCMrequest > 0)
					{
						FBAppRequestReader.Instance.TotalFCMrequest --;
					}
					Destroy(this.transform.gameObject);
				}
			}
		}
		
		public void NoButtonClicked() {
			OnDeclineButtonClicked();
		}
		
		private void OnDeclineButtonClicked()
		{
			// A Facebook request is declined whenever id is not null, even if it is empty. Other
			// invitations are removed from the parallel lists only when the room name is still
			// listed; otherwise the button stays.
			if(isFBRequest)
			{
				if(id != null)
				{
					FBAppRequestDelete.Instance.DeleteRequest(id);
					FBAppRequestReader.Instance.DeleteRequestFromList(id);

					if(FBAppRequestReader.Instance.TotalRequestCounter > 0 && FBAppRequestReader.Instance.TotalFBrequest > 0)
					{
						FBAppRequestReader.Instance.TotalFBrequest --;
					}
					
					Destroy(this.transform.gameObject);
				}
			}
			else
			{
				if(!string.IsNullOrEmpty(roomname))
				{
					FBAppRequestReader.Instance.DeleteRequestFromList(username);

					if(FBAppRequestReader.Instance.roomnameList.Contains(roomname))
					{
						FBAppRequestReader.Instance.playmodeList.RemoveAt(FBAppRequestReader.Instance.roomnameList.IndexOf(roomname));
						FBAppRequestReader.Instance.regionList.RemoveAt(FBAppRequestReader.Instance.roomnameList.IndexOf(roomname));
						FBAppRequestReader.Instance.roomnameList.Remove(roomname);
						
						if(FBAppRequestReader.Instance.TotalRequestCounter > 0 && FBAppRequestReader.Instance.TotalFCMrequest > 0)
						{
							FBAppRequestReader.Instance.TotalFCMrequest --;
						}
						Destroy(this.transform.gameObject);					
					}						
				}				
			}
		}
	}
}
