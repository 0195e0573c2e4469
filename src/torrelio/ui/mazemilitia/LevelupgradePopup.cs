/*
 * Shows the level-up reward. When enabled it scales in and fills the medal, the level and the
 * totalCash and totalGold amounts; after startGunAnimation seconds it starts the gun animation and
 * grants the reward. rewardGranted makes the reward pay once, through whichever of the timer or
 * disabling comes first. Disabling also zeroes the totals and opens the next queued popup.
 * Watching a rewarded video adds one more copy of the reward, which is how the doubled amount is
 * paid.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Ixnenor.MazeMilitia.Gameplaycode;

namespace torrelio.ui.mazemilitia
{
    public class LevelupgradePopup : MonoBehaviour
    {
        /// <summary>
        /// Must be set before the popup is enabled; OnDisable resets both to 0 after granting.
        /// </summary>
        [HideInInspector] public int totalCash = 0;
        [HideInInspector] public int totalGold = 0;

        [Header("Arrays")]
        public int[] BonusCaseValue;
        public int[] BonusGoldValue;

        [Header("References")]
        public Text CaseValueText;
        public Text GoldValueText;
        public Text newLevelText;
        public Image MedalImage;
        public Image congoImage;
        public Image CalimBG;
        public Image DoubleClaimBG;
        public Button twoXBonusBtn;
        public GameObject gunAnimation;
        public  float startGunAnimation = 2.5f;

        private Atlas medalSpritesAtlas;
        private bool rewardGranted;

        public void OpenPopup()
        {
            medalSpritesAtlas = AtlasManager.Instance.LoadAtlasAtPath("GUI/Medal/" + MainMenuManager.Instance.GetMedalAtlasName(PlayerPrefs.GetInt("NewLevel")));
            medalSpritesAtlas.AssignSprite(MedalImage, PlayerPrefs.GetInt("NewLevel").ToString());
            newLevelText.text = "Level " + PlayerPrefs.GetInt("NewLevel");
            CaseValueText.text = "<size=12>x</size> " + totalCash;
            GoldValueText.text = "<size=12>x</size> " + totalGold;
            CalimBG.gameObject.SetActive(true);
            DoubleClaimBG.gameObject.SetActive(false);
            twoXBonusBtn.gameObject.SetActive(true);
        }

        void After2xClaim()
        {
            CaseValueText.text = "<size=12>x</size> " + (totalCash * 2);
            GoldValueText.text = "<size=12>x</size> " + (totalGold * 2);
            twoXBonusBtn.gameObject.SetActive(false);
            DoubleClaimBG.gameObject.SetActive(true);
            CalimBG.gameObject.SetActive(false);
        }

        #region Default Methods

        void OnEnable()
        {
            // OpenPopup runs when the scale-in tween starts, so the texts read totalCash and
            // totalGold at that moment.
            LeanTween.scale(gameObject.transform.GetChild(0).gameObject, Constants.vector3One, 0.2f).setEase(LeanTweenType.easeInOutCubic).setOnStart(delegate () { OpenPopup(); });
            AudioManager.Instance.PlaySFX("Level Up");

            PlayerPrefs.SetInt("OldLevel", PlayerPrefs.GetInt("NewLevel"));
            rewardGranted = false;

            this.InvokeAction(GunAnimationStart, startGunAnimation);
        }

        void OnDisable()
        {
            AtlasManager.Instance.RemoveAtlas("GUI/Medal/" + MainMenuManager.Instance.GetMedalAtlasName(PlayerPrefs.GetInt("NewLevel")));
            MedalFadeOut();
            // Grants the reward if the gun-animation timer has not yet done so, so closing early
            // still pays once.
            if (!rewardGranted) OnClickClaimButton();
            rewardGranted = true;
            totalCash = 0;
            totalGold = 0;
            gunAnimation.SetActive(false);

            //If another popup is available in Queue 
            MainMenuManager.Instance.popupSequencers.OpenPopupInSequence();
        }

        #endregion

        void MedalFadeOut()
        {
            Color c = MedalImage.color;
            c.a = 0.5f;
            MedalImage.color = c;
        }
        /// <summary>
        /// Adds one copy of the totals and saves; it does not check rewardGranted itself.
        /// </summary>
        void OnClickClaimButton()
        {
            DataManager.Instance.Gamedata.Cash += totalCash;
            DataManager.Instance.Gamedata.Gold += totalGold;
            DataManager.Instance.SaveGameData(false);
        }

        public void OnX2BonusButtonClicked()
        {
            // On video success the doubled amounts are shown and one extra copy is added. This
            // call does not set rewardGranted, so with totalCash 100 the base grant and this one
            // together pay 200. On failure a notice popup opens instead.
            HeyzapAdManager.Instance.ViewRewardBasedVideo(() => {
                After2xClaim();
                OnClickClaimButton();
                Analytics.LogEvent("Dbonus_LU");
            }, () => {
                MainMenuManager.Instance.popupPanel1.SetAtlasPopupValue("Video inventory not available, Please try later.", null, true, false, false, false, "OK");
                MainMenuManager.Instance.popupPanel1.OpenPopup();
            });
        }

        public void OnCloseButtonClick()
        {
            // Scales down to half size over 0.2 seconds, then deactivates the object, which runs
            // OnDisable.
            LeanTween.scale(gameObject.transform.GetChild(0).gameObject, Constants.vector3One / 2f, 0.2f).setEase(LeanTweenType.easeInOutCubic).setOnComplete((Action)delegate () { gameObject.SetActive(false); });
        }

        private void GunAnimationStart()
        {
            gunAnimation.SetActive(true);
            if (!rewardGranted) OnClickClaimButton();
            rewardGranted = true;
        }
    }
}
