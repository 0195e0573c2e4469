/*
 * One day tile of the daily gift track. The controller passes in a status and the tile shows or
 * hides its collected and locked overlays; a click on the tile goes back to the controller's
 * GetGift.
 */
using UnityEngine;
using UnityEngine.UI;

namespace torrelio.ui.mazemilitia
{
[ExecuteInEditMode]
public class DailyGiftItem : MonoBehaviour {

	[Header("References")]
	public Text day;
	public Text GiftInfo;
	public GameObject GiftedPanel;
	public GameObject LockedPanel;

	bool UseLockedPanel;
	DailyGiftController controller;
    void OnEnable () {
       
    }

    /// <summary>
    /// Status 0 is not yet available, 1 is claimable and 2 is collected; any other value leaves the
    /// panels as they were.
    /// </summary>
    public void SetInfo (DailyGiftController Controller, short status = 0, bool _UseLockedPanel = false)
	{
		controller = Controller;
		UseLockedPanel = _UseLockedPanel;
	
		if (status == 0)
		{
			CanNotGetGiftYet();
		}
		else if (status == 1)
		{
			CanGetGift();
		}
		else if (status == 2)
		{
			AllreadyCollected();
		}
	}

	public void OnClickGetGift()
	{
		// Needs SetInfo to have run first, since that is the only place the controller is stored.
		controller.GetGift();
	}

	void CanNotGetGiftYet()
	{
		if (GiftedPanel != null)
		{
			GiftedPanel.SetActive(false);
		}
		// The lock overlay is shown only for future days and only when the controller asks for it;
		// both panels are optional and may be left unassigned.
		if (UseLockedPanel && LockedPanel != null)
		{
			LockedPanel.SetActive(true);
		}
		else if (LockedPanel != null)
		{
			LockedPanel.SetActive(false);
		}
	}
	void CanGetGift()
	{  
		if (GiftedPanel != null)
		{
			GiftedPanel.SetActive(false);
		}
		if (LockedPanel != null)
		{
			LockedPanel.SetActive(false);
		}
	}
	void AllreadyCollected()
	{
		if (GiftedPanel != null)
		{
			GiftedPanel.SetActive(true);
		}
		if (LockedPanel != null)
		{
			LockedPanel.SetActive(false);
		}
	}
}
}
