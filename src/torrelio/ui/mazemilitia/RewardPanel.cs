/*
 * Shows the end-of-match rewards and credits them to the saved game data. On its first enable
 * after a reset, the panel loads the scoreboard atlas and picks the victory or round amounts. It
 * then adds kill XP and any XP booster, animates the values, and schedules the claim one second
 * later. The double-claim path shows an ad, and its callback credits the same amounts a second
 * time and displays doubled totals. The rewardAlready flag is cleared by
 * ScoreboardPanel.ResetAllValues, so this sequence runs once per scoreboard showing even when the
 * tabs are switched back and forth.
 */
using Amazon.CognitoSync.SyncManager;
using System;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Ixnenor.MazeMilitia.Gameplaycode;

namespace torrelio.ui.mazemilitia
{
	public class RewardPanel : MonoBehaviour
	{
		public Slider xpSlider;

		public Text xpText;

		public Text goldText;

		public Text cashText;

		public Text expTextStatus;

		public Image CalimBG;

		public Image DoubleClaimBG;

		public Image gameStatusImage;

		public Button twoXClaimButton;

		public Button optionBtn;

		[HideInInspector]
		public bool IsGameVictory;

		/// <summary>
		/// Set on first enable so that returning to this tab does not recompute or credit the
		/// rewards again.
		/// </summary>
		[HideInInspector]
		public bool rewardAlready;

		public FlashAnimation[] animations;

		[HideInInspector]
		public float totalXP;

		[HideInInspector]
		public int totalGold;

		[HideInInspector]
		public int totalCash;

		private Atlas gameEndScreen;

		private void OnEnable()
		{
			// Loaded before SetMatchStatusImage, which takes the status sprite from this atlas; it
			// is released in OnDisable.
			gameEndScreen = AtlasManager.Instance.LoadAtlasAtPath("GUI/ScoreBoard");
			if (!rewardAlready)
			{
				optionBtn.gameObject.SetActive(value: true);
				twoXClaimButton.gameObject.SetActive(value: true);
				xpText.transform.localScale = Constants.vector3Zero;
				goldText.transform.localScale = Constants.vector3Zero;
				cashText.transform.localScale = Constants.vector3Zero;
				rewardAlready = true;
				SetMatchStatusImage();
				// Rewards are credited through InvokeAction after one second, without waiting for
				// a button press.
				this.InvokeAction(OnClaimButtonClicked, 1f);
				StartAnim();
			}
		}

		private void OnDisable()
		{
			AtlasManager.Instance.RemoveAtlas("GUI/ScoreBoard");
		}

		private void StartAnim()
		{
			// Uses fixed indices, so animations needs at least three entries.
			animations[0].StartAnimation();
			animations[1].StartAnimation();
			animations[2].StartAnimation();
		}

		private void setValues(int xp, int gold, int cash)
		{
			// Kill XP plus the base amount, then each active booster applies in turn. With
			// perKillXp 10, 3 kills and xp 20 the base is 50; the 150 booster gives 75, and if the
			// 200 booster is also active the result is 150. Each booster step truncates to an int,
			// and the status text ends as the last booster that applied.
			totalXP = DataManager.Instance.perKillXp * GameManager.Instance.LocalPlayer.playerMissionProgress.NoOfKills + xp;
			expTextStatus.text = "XP Booster Disabled";
			if (DataManager.Instance.Gamedata.playerProfile.hasXp150BoostActivated)
			{
				totalXP = (int)(totalXP * 1.5f);
				expTextStatus.text = "+150% Booster";
			}
			if (DataManager.Instance.Gamedata.playerProfile.hasXp200BoostActivated)
			{
				totalXP = (int)(totalXP * 2f);
				expTextStatus.text = "+200% Booster";
			}
			xpText.text = totalXP.ToString();
			LeanTween.value(xpSlider.gameObject, 0f, totalXP, 1f).setOnUpdate(UpdateDamageSlider).setEase(LeanTweenType.linear);
			totalGold = gold;
			goldText.text = totalGold.ToString();
			totalCash = cash;
			cashText.text = totalCash.ToString();
		}

		private void UpdateDamageSlider(float val)
		{
			xpSlider.value = val;
		}

		/// <summary>
		/// Changes only the display: the extra credit comes from the OnClaimButtonClicked call made
		/// just before this one.
		/// </summary>
		private void After2xBonus()
		{
			xpText.text = (totalXP * 2f).ToString();
			LeanTween.value(xpSlider.gameObject, totalXP, totalXP * 2f, 1f).setOnUpdate(UpdateDamageSlider).setEase(LeanTweenType.linear);
			goldText.text = (totalGold * 2).ToString();
			cashText.text = (totalCash * 2).ToString();
		}

		public void SetMatchStatusImage()
		{
			if (IsGameVictory)
			{
				gameEndScreen.AssignSprite(gameStatusImage, "Victory");
				setValues(DataManager.Instance.victoryXp, DataManager.Instance.victoryGold, DataManager.Instance.victoryCash);
			}
			else
			{
				gameEndScreen.AssignSprite(gameStatusImage, "GameEnd");
				setValues(DataManager.Instance.roundXp, DataManager.Instance.roundGold, DataManager.Instance.roundCash);
				if (BannerEvents.Instance.bannerVictory > 0)
				{
					BannerEvents.Instance.bannerVictory = 0;
				}
			}
			CalimBG.gameObject.SetActive(value: true);
			DoubleClaimBG.gameObject.SetActive(value: false);
		}

		public void OnClaimButtonClicked()
		{
			// Hardcore mode credits half of each total, truncated, so 75 XP becomes 37. Leveling
			// and saving follow through CheckLevelUpgrader and SaveGameData.
			DataManager.Instance.Gamedata.Experience += (int)(totalXP * ((GameModeManager.Instance.gameMode == GameMode.HardcoreMode) ? 0.5f : 1f));
			DataManager.Instance.Gamedata.Cash += (int)(totalCash * ((GameModeManager.Instance.gameMode == GameMode.HardcoreMode) ? 0.5f : 1f));
			DataManager.Instance.Gamedata.Gold += (int)(totalGold * ((GameModeManager.Instance.gameMode == GameMode.HardcoreMode) ? 0.5f : 1f));
			CurrencyManager.Instance.WonRound();
			BannerEvents.Instance.CheckPlayerBuyGun();
			MainMenuManager.Instance.scoreboardPanel.CheckLevelUpgrader();
			DataManager.Instance.SaveGameData(compulsary: true);
		}

		public void CheckAdAvailable()
		{
			// In an online room, or while hosting a server, the double claim is offered only if an
			// interstitial is ready; otherwise it depends on a rewarded video.
			if (PhotonNetwork.connected && PhotonNetwork.inRoom)
			{
				twoXClaimButton.gameObject.SetActive(HeyzapAdManager.Instance.IsInterstitialAvailable());
			}
			else if (NetworkServer.active)
			{
				twoXClaimButton.gameObject.SetActive(HeyzapAdManager.Instance.IsInterstitialAvailable());
			}
			else
			{
				twoXClaimButton.gameObject.SetActive(HeyzapAdManager.Instance.IsRewardVideoAvailable());
			}
		}

		public void On2xBonusProcess()
		{
			// Credits the same totals again, so together with the automatic claim the player
			// receives twice the base amounts.
			OnClaimButtonClicked();
			After2xBonus();
			CalimBG.gameObject.SetActive(value: false);
			DoubleClaimBG.gameObject.SetActive(value: true);
			Analytics.LogEvent("Dbonus_RC");
			twoXClaimButton.gameObject.SetActive(value: false);
		}

		public void OnX2ClaimButtonClicked()
		{
			// Uses the same branch split as CheckAdAvailable; the bonus is applied only from the
			// ad callback.
			if (PhotonNetwork.connected && PhotonNetwork.inRoom)
			{
				HeyzapAdManager.Instance.ViewInterstitialAd((Action)delegate
				{
					On2xBonusProcess();
				});
			}
			else if (NetworkServer.active)
			{
				HeyzapAdManager.Instance.ViewInterstitialAd((Action)delegate
				{
					On2xBonusProcess();
				});
			}
			else
			{
				HeyzapAdManager.Instance.ViewRewardBasedVideo((Action)delegate
				{
					On2xBonusProcess();
				});
			}
		}
	}
}
