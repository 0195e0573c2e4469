/*
 * Drives the end-of-round scoreboard. It lists every PlayerManager ranked by kill count, shows the
 * player's level, cash and gold, and switches between this list and the RewardPanel tab. On enable
 * it starts two countdowns through UIManager: one restarts the round behind a screen fade, and the
 * other moves to the rewards tab and may offer a play-again button in quick play. Leveling is
 * resolved in CheckLevelUpgrader, which RewardPanel calls after crediting experience. On disable
 * the panel destroys the listed rows, resets RewardPanel state, cancels the countdowns and
 * releases the atlases and the background image.
 */
using com.ixnenor.mazemilitia;
using MovementEffects;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Ixnenor.MazeMilitia.Gameplaycode;

namespace torrelio.ui.mazemilitia
{
	public class ScoreboardPanel : MonoBehaviour
	{
		public ScoreboardPlayer scoreboardPlayerPrefab;

		public RewardPanel rewardPanel;

		public RectTransform containerTransform;

		public Text gameRestartText;

		public Text levelText;

		public Text playerName;

		public Text cashText;

		public Text goldText;

		public Image levelImage;

		public Slider levelSlider;

		public Image background;

		public Image levelUpImage;

		public Button reward;

		public Button scoreboard;

		public Button playAgainButton;

		public GameObject scoreboardPanel;

		public GameObject levelUpPopup;

		/// <summary>
		/// Level reached on the last level-up; its medal atlas is removed on disable.
		/// </summary>
		private int newLevelAtlas;

		/// <summary>
		/// Level whose medal atlas TopBarValues last loaded; it is used as the path suffix when
		/// that atlas is removed.
		/// </summary>
		private int oldLevelAtlas;

		private List<PlayerManager> sortedPlayerList = new List<PlayerManager>();

		private Atlas medalSpritesAtlas;

		private Atlas medal;

		public Action scoreboardCountDownCompleted;

		/// <summary>
		/// Handles of the two running countdowns. A null handle means that countdown is not
		/// running, and StopRestartCountDown cancels whichever handle is set.
		/// </summary>
		private LTDescr restartLtDescr;

		private LTDescr scoreToBonusLtDescr;

		/// <summary>
		/// Stays true from the first level-up step until the popup is shown, so OldLevel in
		/// PlayerPrefs keeps the level from before the whole run of increments.
		/// </summary>
		private bool oldsave;

		private static Action bgd;

		private void OnScoreBoardCountDownCompleted()
		{
			if (Ixnenor.MazeMilitia.Gameplaycode.GameManager.Instance != null)
			{
				Ixnenor.MazeMilitia.Gameplaycode.GameManager.Instance.RestartRoundAgain();
			}
		}

		public void OnGameRestart()
		{
			MainMenuManager.Instance.mainMenuHeading.gameObject.SetActive(value: false);
			if (restartLtDescr != null)
			{
				DebugHelper.Log("Stopping restart countdown from OnGameReStart");
				StopRestartCountDown();
			}
		}

		public void OnLocalPlayerRespawn()
		{
			if (restartLtDescr != null)
			{
				DebugHelper.Log("Stopping restart countdown from OnLocalplayerRespawned");
				StopRestartCountDown();
			}
		}

		public void PlayAgainButtonClicked()
		{
			playAgainButton.gameObject.SetActive(value: false);
			NetworkManager.Instance.OtherRoomJoinProcess();
		}

		public void ChangeCashText(string cash)
		{
			AudioManager.Instance.PlaySFX("Gold & Cash");
			// Counts up from the displayed number, so the text must already hold an integer;
			// OnEnable sets it from the saved cash.
			LeanTween.value(cashText.gameObject, Convert.ToInt32(cashText.text), float.Parse(cash), 1f).setOnUpdate(delegate(float val)
			{
				int current = (int)val;
				cashText.text = current.ToString();
			});
		}

		public void ChangeGoldText(string gold)
		{
			AudioManager.Instance.PlaySFX("Gold & Cash");
			LeanTween.value(goldText.gameObject, Convert.ToInt32(goldText.text), float.Parse(gold), 1f).setOnUpdate(delegate(float val)
			{
				int current = (int)val;
				goldText.text = current.ToString();
			});
		}

		public void ValueChanged(string propertyname, object value)
		{
			// Only the cash and gold properties are handled; any other name is ignored.
			switch (propertyname)
			{
			case "cash":
				ChangeCashText(value.ToString());
				break;
			case "gold":
				ChangeGoldText(value.ToString());
				break;
			}
		}

		public void OnClickRewardButton()
		{
			Utility.FadeInUiGroup(rewardPanel.GetComponent<CanvasGroup>());
			rewardPanel.gameObject.SetActive(value: true);
			scoreboardPanel.SetActive(value: false);
			Utility.FadeOutUiGroup(scoreboardPanel.GetComponent<CanvasGroup>());
			// The button for the visible tab is made non-interactable, and the button for the
			// other tab is enabled.
			scoreboard.interactable = true;
			reward.interactable = false;
		}

		public void OnClickScoreBoardPanel()
		{
			Utility.FadeOutUiGroup(rewardPanel.GetComponent<CanvasGroup>());
			scoreboardPanel.SetActive(value: true);
			rewardPanel.gameObject.SetActive(value: false);
			Utility.FadeInUiGroup(scoreboardPanel.GetComponent<CanvasGroup>());
			reward.interactable = true;
			scoreboard.interactable = false;
		}

		public void StopRestartCountDown()
		{
			if (restartLtDescr != null)
			{
				// Cancels the countdown by id and clears the handle, so a repeat call skips it.
				LeanTween.cancel(restartLtDescr.uniqueId);
				restartLtDescr = null;
			}
			if (scoreToBonusLtDescr != null)
			{
				LeanTween.cancel(scoreToBonusLtDescr.uniqueId);
				scoreToBonusLtDescr = null;
			}
		}

		public void CheckLevelUpgrader()
		{
			// Spends experience on each level in turn. At level 3 with 250 XP, and thresholds of
			// 100 for level 3 and 120 for level 4, the player ends at level 5 with 30 XP.
			// LevelUpValues needs an entry for the current level. At level 50 the level stops
			// rising, but the loop keeps subtracting while experience reaches the threshold.
			while (DataManager.Instance.Gamedata.Experience >= DataManager.Instance.LevelUpValues[DataManager.Instance.Gamedata.Level])
			{
				if (!oldsave)
				{
					oldsave = true;
					PlayerPrefs.SetInt("OldLevel", DataManager.Instance.Gamedata.Level);
				}
				DataManager.Instance.Gamedata.Experience -= DataManager.Instance.LevelUpValues[DataManager.Instance.Gamedata.Level];
				if (DataManager.Instance.Gamedata.Level <= 49)
				{
					DataManager.Instance.Gamedata.Level++;
				}
			}
			if (oldsave)
			{
				PlayerPrefs.SetInt("NewLevel", DataManager.Instance.Gamedata.Level);
			}
			// The popup appears only when the stored old and new levels differ. At the level cap
			// the two can be equal, and then only the top bar is refreshed.
			if (PlayerPrefs.GetInt("OldLevel") != PlayerPrefs.GetInt("NewLevel") && oldsave)
			{
				oldsave = false;
				newLevelAtlas = DataManager.Instance.Gamedata.Level;
				medal = AtlasManager.Instance.LoadAtlasAtPath("GUI/Medal/" + MainMenuManager.Instance.GetMedalAtlasName(newLevelAtlas));
				medal.AssignSprite(levelUpImage, newLevelAtlas.ToString());
				// oldLevelAtlas still holds the previous level here; the TopBarValues call that
				// follows moves it to the new level.
				AtlasManager.Instance.RemoveAtlas("GUI/Medal/" + oldLevelAtlas);
				TopBarValues();
				LevelUpPopupEnable();
				AWSManager.Instance.SynchronizeCognitoData();
				Analytics.LogEventWithParam("LevelUpgrade", "levelNo", DataManager.Instance.Gamedata.Level);
			}
			else
			{
				TopBarValues();
			}
		}

		public void TutorialInScoreboard()
		{
			OnClickRewardButton();
			StopRestartCountDown();
			gameRestartText.gameObject.SetActive(value: false);
			rewardPanel.twoXClaimButton.gameObject.SetActive(value: false);
		}

		private void StartRestartCountDown()
		{
			gameRestartText.gameObject.SetActive(value: true);
			// When the restart countdown ends, the screen fades in, the round restarts, and the
			// fade out is scheduled one second later.
			restartLtDescr = UIManager.Instance.StartCountDown(DataManager.Instance.timeToWaitAfterRoundLimitReached, SetRestartInTimeText, delegate
			{
				DebugHelper.Log("Scoreboard CountDownCompleted officially");
				ScreenFader.Instance.FadeIn(0.2f, null, delegate
				{
					OnCountDownCompleted();
					this.InvokeAction(delegate
					{
						ScreenFader.Instance.Fadeout();
					}, 1f);
				});
				restartLtDescr = null;
			});
			// When this second countdown ends, the view moves to the rewards tab, which enables
			// RewardPanel and so triggers its claim, and then checks for a play-again option.
			scoreToBonusLtDescr = UIManager.Instance.StartCountDown(DataManager.Instance.timeToWaitScoreToBonusLimitReached, null, delegate
			{
				OnClickRewardButton();
				Timing.RunCoroutine(ShowPlayAgainButton());
				scoreToBonusLtDescr = null;
			});
		}

		private IEnumerator<float> ShowPlayAgainButton()
		{
			// Runs only in quick-join play while connected.
			if (PhotonNetwork.connected && NetworkManager.Instance.IsQuickJoin)
			{
				if (PhotonNetwork.inRoom)
				{
					// After the configured number of consecutive rounds the player leaves the
					// room. The loop then polls once a second, six checks in all; once the player
					// is out of the room, it shows the play-again button and stops the countdowns.
					if (PhotonPropertiesHelper.GetNoOfRoundsPlayedProperty() >= DataManager.Instance.continousRoundsInQuickPlay)
					{
						NetworkManager.Instance.LeaveRoom();
						int count = 0;
						while (count <= 5)
						{
							if (!PhotonNetwork.inRoom)
							{
								playAgainButton.gameObject.SetActive(value: true);
								DebugHelper.Log("Stopping restart countdown from ShowPlayagainbutton and not in room   1");
								StopRestartCountDown();
								gameRestartText.gameObject.SetActive(value: false);
								break;
							}
							count++;
							yield return Timing.WaitForSeconds(1f);
						}
					}
				}
				else
				{
					playAgainButton.gameObject.SetActive(value: true);
					DebugHelper.Log("Stopping restart countdown from ShowPlayagainbutton and not in room    2");
					StopRestartCountDown();
					gameRestartText.gameObject.SetActive(value: false);
				}
			}
		}

		private void OnCountDownCompleted()
		{
			gameRestartText.gameObject.SetActive(value: false);
			restartLtDescr = null;
			scoreToBonusLtDescr = null;
			OnScoreBoardCountDownCompleted();
			// The rows are destroyed 1.5 seconds after the restart.
			this.InvokeAction(LateEmptyContainer, 1.5f);
		}

		private void LateEmptyContainer()
		{
			EmptyContainer();
		}

		private void SetRestartInTimeText(float value)
		{
			Utility.SetTimeInText(value, gameRestartText, null, "Restart In ");
		}

		private void FillContainer()
		{
			PlayerManager[] items = UnityEngine.Object.FindObjectsOfType<PlayerManager>();
			sortedPlayerList = Utility.GetListOfArray(items);
			sortedPlayerList.Sort(new PlayerManagerOrderingClassOnKillCount());
			for (int i = 0; i < sortedPlayerList.Count; i++)
			{
				// The prefab itself is filled in and then cloned, so each row copies the values
				// set just before it. Its first child marks the local player's row.
				scoreboardPlayerPrefab.transform.GetChild(0).gameObject.SetActive(sortedPlayerList[i].IsLocalPlayer());
				scoreboardPlayerPrefab.rankText.text = (i + 1).ToString();
				scoreboardPlayerPrefab.deathText.text = sortedPlayerList[i].playerMissionProgress.NoOfDeaths.ToString();
				scoreboardPlayerPrefab.killsText.text = sortedPlayerList[i].playerMissionProgress.NoOfKills.ToString();
				scoreboardPlayerPrefab.playerNameText.text = sortedPlayerList[i].playerId.PlayerName;
				scoreboardPlayerPrefab.roundsWonText.text = sortedPlayerList[i].playerMissionProgress.NoOfWins.ToString();
				// Coins shown are kills times the per-kill cash plus wins times the per-win cash;
				// 4 kills at 10 and 1 win at 50 give 90.
				scoreboardPlayerPrefab.earnedCoinsText.text = (sortedPlayerList[i].playerMissionProgress.NoOfKills * CurrencyManager.Instance.incrementGameCashOnKill + sortedPlayerList[i].playerMissionProgress.NoOfWins * CurrencyManager.Instance.incrementGameCashOnWinning).ToString();
				Transform transform = UnityEngine.Object.Instantiate(scoreboardPlayerPrefab.gameObject, containerTransform.transform, worldPositionStays: false).transform;
				transform.localScale = Constants.vector3One;
			}
		}

		private void EmptyContainer()
		{
			// Destroy takes effect at the end of the frame, so childCount stays fixed while the
			// second loop walks the children by index.
			ScoreboardPlayer[] componentsInChildren = GetComponentsInChildren<ScoreboardPlayer>();
			for (int i = 0; i < componentsInChildren.Length; i++)
			{
				UnityEngine.Object.Destroy(componentsInChildren[i].gameObject);
			}
			for (int j = 0; j < containerTransform.childCount; j++)
			{
				UnityEngine.Object.Destroy(containerTransform.GetChild(j).gameObject);
			}
		}

		private void TopBarValues()
		{
			oldLevelAtlas = DataManager.Instance.Gamedata.Level;
			// The slider range is the experience needed to leave the current level.
			levelSlider.maxValue = DataManager.Instance.LevelUpValues[oldLevelAtlas];
			levelSlider.value = DataManager.Instance.Gamedata.Experience;
			medalSpritesAtlas = AtlasManager.Instance.LoadAtlasAtPath("GUI/Medal/" + MainMenuManager.Instance.GetMedalAtlasName(oldLevelAtlas));
			medalSpritesAtlas.AssignSprite(levelImage, oldLevelAtlas.ToString());
			levelText.text = "Level " + oldLevelAtlas;
		}

		private void SetTextInUI(string name)
		{
			// Split(null) splits on whitespace, so only the first word of the name is shown, in
			// upper case.
			string[] array = name.Split(null);
			playerName.text = array[0].ToUpper();
		}

		private void LevelUpPopupEnable()
		{
			// Slides the popup in and holds it for three seconds; LevelUpPopupDisable then slides
			// it out and hides it.
			LeanTween.moveLocalY(levelUpPopup, -24f, 0.5f).setOnStart(delegate
			{
				levelUpPopup.SetActive(value: true);
			}).setOnComplete((Action)delegate
			{
				this.InvokeAction(LevelUpPopupDisable, 3f);
			});
		}

		private void LevelUpPopupDisable()
		{
			LeanTween.moveLocalY(levelUpPopup, 55f, 0.5f).setOnComplete((Action)delegate
			{
				levelUpPopup.SetActive(value: false);
			});
		}

		private void ResetAllValues()
		{
			DebugHelper.Log("Stopping restart countdown from resetallvalues");
			StopRestartCountDown();
			rewardPanel.IsGameVictory = false;
			// Clearing rewardAlready lets RewardPanel compute and credit rewards again the next
			// time it is enabled.
			rewardPanel.rewardAlready = false;
			rewardPanel.totalXP = 0f;
			rewardPanel.totalCash = 0;
			rewardPanel.totalGold = 0;
			rewardPanel.xpSlider.value = 0f;
		}

		private void OnEnable()
		{
			rewardPanel.optionBtn.gameObject.SetActive(value: false);
			playAgainButton.gameObject.SetActive(value: false);
			MainMenuManager.Instance.LoadSprite(background, "BG/MainMenuBG");
			BannerEvents.Instance.Check5VictoryBannerEvent();
			BannerEvents.Instance.CheckZeroKillBanner();
			// Opens on the list tab, which deactivates RewardPanel until the reward tab is opened.
			OnClickScoreBoardPanel();
			FillContainer();
			StartRestartCountDown();
			cashText.text = string.Empty + DataManager.Instance.Gamedata.Cash;
			goldText.text = string.Empty + DataManager.Instance.Gamedata.Gold;
			// The top bar is filled here only before rewards have been shown; after a claim,
			// CheckLevelUpgrader refreshes it.
			if (!rewardPanel.rewardAlready)
			{
				TopBarValues();
				SetTextInUI(DataManager.Instance.Gamedata.playerProfile.playerName);
			}
		}

		private void OnDisable()
		{
			EmptyContainer();
			ResetAllValues();
			AtlasManager.Instance.RemoveAtlas("GUI/Medal/" + oldLevelAtlas);
			AtlasManager.Instance.RemoveAtlas("GUI/Medal/" + newLevelAtlas);
			MainMenuManager.Instance.popupPanel1.OnNoButtonClicked();
			MainMenuManager.Instance.UnloadResourceImage(background);
		}
	}
}
