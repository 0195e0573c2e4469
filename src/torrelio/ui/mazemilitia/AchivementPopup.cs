/*
 * Shows a reward popup for newly unlocked achievements and pays the pending gold as soon as it
 * opens. OnEnable reads the pending amount from PlayerPrefs and closes at once when there is none.
 * Otherwise SetDetails builds one row per unlocked name, starts a timed reveal coroutine and pays
 * the reward. A rewarded video can then pay the same amount a second time, shown as double.
 * Closing destroys the rows and hands control to the main menu's popup sequencer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MovementEffects;
using Ixnenor.MazeMilitia.Gameplaycode;

namespace torrelio.ui.mazemilitia
{
    public class AchivementPopup : MonoBehaviour
    {
        public GameObject oneAchievement;
        public ScrollRect achievementStore;
        public Image CalimBG, DoubleClaimBG;
        public Button twoXBonusBtn;
        public Text goldValue;

        /// <summary>
        /// Kept after PlayerPrefs is zeroed so the video bonus can pay the same amount again: with
        /// 50 pending, 50 is paid on open and 50 more after the video, shown as 100.
        /// </summary>
        private int achivementEarning;

        void OnEnable()
        {
            achivementEarning = PlayerPrefs.GetInt("AchivementGift", 0);
            if (achivementEarning <= 0)
            {
                // Deactivating here also runs OnDisable, so the popup sequence moves on even when
                // nothing is shown.
                gameObject.SetActive(false);
                return;
            }
            AudioManager.Instance.PlaySFX("Level Up");
            SetDetails();
        }
        void OnDisable()
        {
            ClearAchivements();
            MainMenuManager.Instance.popupSequencers.OpenPopupInSequence();
        }

        void ClearAchivements()
        {
            if (achievementStore.content.childCount > 0)
            {
                // Destroy is deferred to the end of the frame, so childCount does not shrink
                // during the loop and every row is released and removed.
                for (int i = 0; i < achievementStore.content.childCount; i++)
                {
                    MainMenuManager.Instance.UnloadResourceImage(achievementStore.content.GetChild(i).transform.GetChild(0).GetComponent<Image>());
                    Destroy(achievementStore.content.GetChild(i).gameObject);
                }
            }
        }

        void SetDetails()
        {
            CalimBG.gameObject.SetActive(true);
            DoubleClaimBG.gameObject.SetActive(false);
            goldValue.text = "<size=12>x</size>  " + achivementEarning;
            // Rows must be built before OnClaimButtonClick, which clears the unlocked-name list
            // they are read from.
            AchivementInstantiat(achievementStore);
            OnClaimButtonClick();
        }

        void AchivementInstantiat(ScrollRect objectName)
        {
            for (int i = 0; i < DataManager.Instance.Gamedata.unlockedAchievementsName.Count; i++)
            {
                GameObject temp = Instantiate(oneAchievement, objectName.content.transform);
                MainMenuManager.Instance.LoadSprite(temp.transform.GetChild(0).GetComponent<Image>(), "Achievement/" + DataManager.Instance.Gamedata.unlockedAchievementsName[i]);
                temp.transform.GetChild(1).GetComponent<Text>().text = "" + DataManager.Instance.Gamedata.unlockedAchievementsName[i].ToUpper();
                temp.transform.localScale = Constants.vector3One;
                temp.SetActive(true);
            }
            Timing.RunCoroutine(AchivementsShow());
        }
        IEnumerator<float> AchivementsShow()
        {
            // Reveals one row at a time: it activates the row's children, starts its flash, then
            // waits 0.9 s, so with three rows the last starts about 1.8 s after the first.
            for (int i = 0; i < achievementStore.content.childCount; i++)
            {
                for (int j = 0; j < achievementStore.content.GetChild(i).childCount; j++)
                    achievementStore.content.GetChild(i).GetChild(j).gameObject.SetActive(true);

                achievementStore.content.GetChild(i).GetComponent<FlashAnimation>().StartAnimation();
                yield return Timing.WaitForSeconds(0.9f); 
            }
        }

        #region Claim double
        void After2xClaim()
        {
            goldValue.text = "<size=12>x</size>  " + achivementEarning * 2;
            twoXBonusBtn.gameObject.SetActive(false);
            DoubleClaimBG.gameObject.SetActive(true);
            CalimBG.gameObject.SetActive(false);
        }

        #endregion

        void OnClaimButtonClick()
        {
            // Adds the reward, empties the unlocked-name list, zeroes the pending amount and
            // saves. The field is left unchanged, so a second call pays the same amount again.
            DataManager.Instance.Gamedata.Gold += achivementEarning;
            DataManager.Instance.Gamedata.unlockedAchievementsName.Clear();
            PlayerPrefs.SetInt("AchivementGift", 0);
            DataManager.Instance.SaveGameData(false);
        }
        public void OnCloseButtonClick()
        {
            gameObject.SetActive(false);
        }

        public void On2xClaimButtonClick()
        {
            // The first callback runs after the video succeeds and pays the second share. The
            // second shows a single-OK popup with no image when no video can be played.
            HeyzapAdManager.Instance.ViewRewardBasedVideo(() =>
            {
                Analytics.LogEvent("Dbonus_AU");
                After2xClaim();
                OnClaimButtonClick();
            },
                () =>
                {
                    MainMenuManager.Instance.popupPanel1.SetAtlasPopupValue("Video inventory not available, Please try later.", null, true, false, false, false, "OK");
                    MainMenuManager.Instance.popupPanel1.OpenPopup();
                });
        }
    }
}
