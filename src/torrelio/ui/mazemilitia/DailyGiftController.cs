/*
 * Runs a daily login reward track whose day counter and last-claim time are kept in DataManager's
 * game data. On enable it sets the labels for days 4, 13 and 19 according to whether the pro pack
 * was bought, then loads the counter and the child items. Start compares internet time with the
 * last claim to decide whether a gift can be taken, and may claim it straight away. SetInfos then
 * marks each item as locked, claimable or collected. GetGift, which is also reached from an item's
 * click, raises OnUserWantGift, advances the counter, saves and refreshes.
 */
using torrelio.ui.mazemilitia;
using UnityEngine;
using System;
using UnityEngine.UI;
using System.Collections.Generic;

namespace torrelio.ui.mazemilitia
{
public class DailyGiftController : MonoBehaviour
{
	[Header("References")]
	public Magnification MagnificationScript;
	public DateTime LastGiftDateTime;
	public Action<int> OnUserWantGift;
	public Button ClaimButton;
	public bool LockInActiveGifts; 
	/// <summary>
	/// Index of the next gift day; every item whose index is below it is shown as collected.
	/// </summary>
	int DaysCount;

	GameObject MotuButtonObject;
	List<DailyGiftItem> items = new List<DailyGiftItem>();

	/// <summary>
	/// Set only by Start and cleared after a claim; it gates both the claim button and GetGift.
	/// </summary>
	bool CanUserGetGift;

	public Image day4P;
	public Image day4M;

	public Image day13P;
	public Image day13R;

	public Image day19P;
	public Image day19G;

	public Text day4;
	public Text day13;
	public Text day19;
	void OnEnable()
	{
		if (DataManager.Instance.Gamedata.playerProfile.hasPropackPurchased)
		{
			day4.text = "Med-Kit";
			day13.text = "RemoterC4";
			day19.text = "Special TsKIB S00 SVU";


			SetImageInDay(false, true, false, true, false, true);

		}
		else
		{

			day4.text = "Pro-Pack";
			day13.text = "Pro-Pack";
			day19.text = "Pro-Pack";
			SetImageInDay(true, false, true, false, true, false);
		}
		Load();
	}

	public void Start()
	{
	}
	void SetImageInDay(bool day4p, bool day4m, bool day13p, bool day13r, bool day19p, bool day19g)
	{
		day4P.gameObject.SetActive(day4p);
		day4M.gameObject.SetActive(day4m);

		day13P.gameObject.SetActive(day13p);
		day13R.gameObject.SetActive(day13r);

		day19P.gameObject.SetActive(day19p);
		day19G.gameObject.SetActive(day19g);
	}

	void Save()
	{
		DataManager.Instance.Gamedata.DayCount = DaysCount;
		DataManager.Instance.Gamedata.LastGiftDateTime = LastGiftDateTime;
		DataManager.Instance.SaveGameData();
	}

	void Load()
	{
		// Items are collected from the children and added only if not already known, so enabling
		// again does not add duplicates.
		DailyGiftItem[] tempItems = transform.GetComponentsInChildren<DailyGiftItem>();

		for (int i = 0; i < tempItems.Length; i++)
		{
			if (!items.Contains(tempItems[i]))
			{
				items.Add(tempItems[i]);
			}
		}
		DaysCount = DataManager.Instance.Gamedata.DayCount;
		LastGiftDateTime = DataManager.Instance.Gamedata.LastGiftDateTime;
	}

	void SetInfos()
	{
		for (int i = 0; i < items.Count; i++)
		{
			short statues = 0;
			// With DaysCount 2 and a gift available, items 0 and 1 get status 2 (collected), item
			// 2 gets 1 (claimable) and items 3 and up get 0.
			if (DaysCount == i && CanUserGetGift)
			{
				statues = 1;
			}
			else if (DaysCount > i)
			{
				statues = 2;
			}
			items[i].SetInfo(this, statues, LockInActiveGifts);


		}


	}


	public void Start(Action<int> callback, int _MaxDayCount = 28, string[] giftInfos = null)
	{
		if (callback != null)
			OnUserWantGift = callback;

		DateTime time = DateTime.UtcNow;

		time = InternetTime.CurrentUtcTime;

		// A MinValue time means no internet time was available; the counter is shown as 0 with
		// nothing claimable, and nothing is saved.
		if (time == DateTime.MinValue)
		{
			DaysCount = 0;
			CanUserGetGift = false;
			SetInfos();
			return;
		}

		time = time.ToLocalTime();


		// Only calendar dates in local time are compared. If the last claim was yesterday or
		// earlier the gift is available; if it was today it is not, and the panel's parent is
		// hidden.
		if (time.AddDays(-1).Day == LastGiftDateTime.Day && time.AddDays(-1).Month == LastGiftDateTime.Month && time.AddDays(-1).Year == LastGiftDateTime.Year)
		{
			CanUserGetGift = true;

			if (DataManager.Instance.Gamedata.DbMaxDayCount != DataManager.Instance.maxDayDailyBonus)
			{
				GetGift();
				gameObject.transform.parent.gameObject.SetActive(false);
			}
		}
		else if (time.Day == LastGiftDateTime.Day && time.Month == LastGiftDateTime.Month && time.Year == LastGiftDateTime.Year)
		{
			CanUserGetGift = false;
			gameObject.transform.parent.gameObject.SetActive(false);
		}
		else
		{
			CanUserGetGift = true;
			if (DataManager.Instance.Gamedata.DbMaxDayCount != DataManager.Instance.maxDayDailyBonus)
			{
				GetGift();
				gameObject.transform.parent.gameObject.SetActive(false);
			}
		}

		SetInfos();
	}
	private void Update()
	{
		// DaysCount is compared with the registered button's name, so the claim button shows only
		// when, for example, DaysCount is 3, the button is named "3" and a gift is available.
		// MotoGameObject must have run before the first Update.
		if (DaysCount.ToString() == MotuButtonObject.name && CanUserGetGift)
		{
			ClaimButton.gameObject.SetActive(true);
			 
		}
		else
		{ 
			ClaimButton.gameObject.SetActive(false);
		}
	}

	public void MotoGameObject(GameObject motuButton)
	{

		MotuButtonObject = motuButton;
	}
	public void GetGift()
	{
		// Needs MotuButtonObject set through MotoGameObject. The listener is removed before it is
		// added, so repeated calls leave ClaimGift attached only once.
		if (DaysCount.ToString() == MotuButtonObject.name && CanUserGetGift)
		{
			ClaimButton.onClick.RemoveListener(ClaimGift);
			ClaimButton.onClick.AddListener(ClaimGift);
			if (CanUserGetGift)
			{

				if (OnUserWantGift != null)
					OnUserWantGift(DaysCount);



				DaysCount++;

				// When the counter reaches DbMaxDayCount it wraps to 0 and the maximum is replaced
				// by minDayDailyBonus; with a maximum of 7, claiming day index 6 makes the count 7
				// and resets it to 0.
				if (DaysCount == DataManager.Instance.Gamedata.DbMaxDayCount)
				{
					DataManager.Instance.Gamedata.DbMaxDayCount = DataManager.Instance.minDayDailyBonus;
					DaysCount = 0;
				}

				// Local time is stored here, and Start compares it with internet time converted to
				// local time.
				LastGiftDateTime = DateTime.Now;
				CanUserGetGift = false;
			}

			Save();
			SetInfos();
			LNBase.ScheduleDailyBonus();
		}
	}



	private void ClaimGift()
	{
		MotuButtonObject.GetComponent<DailyGiftItem>().OnClickGetGift();
	}

	public void OnCloseButtonClicked()
	{
		gameObject.transform.parent.gameObject.SetActive(false);
		MainMenuManager.Instance.popupSequencers.OpenPopupInSequence();
	}

}
}
