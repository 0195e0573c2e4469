/*
 * Plays the gun-upgrade result popup: a circle fills first, then the damage and fire-rate sliders
 * tween from the gun's current level values to its next level values. SetUpgradeValueValues finds
 * the gun's GunWeaponUpgrader among the gun select buttons and captures those four numbers. It
 * must run before the circle fill ends, because the slider tweens read them at that moment.
 * GunUpgardedSuceesfully sets the message, the gun image and the gun name used later. When the
 * damage tween finishes, ChangePopup closes the popup if the gun is already equipped, and
 * otherwise swaps the sliders for an equip button.
 */
using UnityEngine;
using UnityEngine.UI;

namespace torrelio.ui.mazemilitia
{
    public class GunUpgradePopup : MonoBehaviour
    {
        public Image gunImage;
        public Image circleImage;

        public Slider damageSlider;
        public Slider firerateSlider;
        public GameObject SlidersObject;
        public GameObject equipedButton;

        public Text descriptionText;

        float crtDamage;
        float crtFireRate;

        float updateDamage;
        float updatefireRate;

        public float completeAnimationTime = 1;
        public float completeSliderTime = 1;
        string gName;

        GunWeaponUpgrader weaponUpgrader;
        void OnEnable()
        {
            circleImage.gameObject.SetActive(true);
            SlidersObject.SetActive(true);
            equipedButton.SetActive(false);

            // Starts from empty so each opening animates the fill from zero.
            circleImage.fillAmount = 0;

            CircleImageFill();

        }

        void OnDisable()
        {
            circleImage.fillAmount = 0;

            crtDamage = 0;
            crtFireRate = 0;

            updateDamage = 0;
            updatefireRate = 0;

            // Releases the gun sprite that GunUpgardedSuceesfully loaded into gunImage.
            MainMenuManager.Instance.UnloadResourceImage(gunImage);
        }

        public void SetUpgradeValueValues(string gunName)
        {
            damageSlider.maxValue = DataManager.Instance.damageAbsolute;
            firerateSlider.maxValue = DataManager.Instance.fireRateAbsolute;


            // If several buttons match gunName, the last one wins. If none match, weaponUpgrader
            // keeps the upgrader from an earlier call.
            for (int i = 0; i < MainMenuManager.Instance.gunSelectPanel.gunsButtons.Length; i++)
            {
                if (MainMenuManager.Instance.gunSelectPanel.gunsButtons[i].name == gunName)
                {
                    weaponUpgrader = MainMenuManager.Instance.gunSelectPanel.gunsButtons[i].GetComponent<GunWeaponUpgrader>();
                    // Reloads the data so the upgrade level and ammo reflect the saved game data
                    // before the values are read.
                    weaponUpgrader.LoadData();
                }
            }

            crtDamage = weaponUpgrader.GetCurrentLevelUpgradeParameters().damage;
            crtFireRate = weaponUpgrader.GetCurrentLevelUpgradeParameters().fireRate;

            // At the top level GetNextUpgradeParameters returns the current entry, so the sliders
            // end where they start.
            updateDamage = weaponUpgrader.GetNextUpgradeParameters().damage;
            updatefireRate = weaponUpgrader.GetNextUpgradeParameters().fireRate;

            damageSlider.value = crtDamage;
            firerateSlider.value = crtFireRate;

        }
        public void GunUpgardedSuceesfully(string msg , string gunName)
        {
            descriptionText.text = msg;
            MainMenuManager.Instance.LoadSprite(gunImage, "GunImage/" + gunName);
            MainMenuManager.Instance.PanelScaleOne(transform.GetChild(0).gameObject);
            gName = gunName;
        }

        void CircleImageFill()
        {
            // The fill runs from 0 to 1 over completeAnimationTime; the slider tweens only start
            // once it completes.
            LeanTween.value(circleImage.gameObject, 0f, 1f, completeAnimationTime).setOnUpdate(FillCircleImage).setOnComplete(()=> {
                AfterCompleteAnimation();
            });
        }

        void FillCircleImage(float val)
        {
            circleImage.fillAmount = val;
        }

        void AfterCompleteAnimation()
        {
            // Only the damage tween calls ChangePopup. Both tweens use completeSliderTime and a
            // linear ease, so they finish together.
            LeanTween.value(damageSlider.gameObject, crtDamage, updateDamage, completeSliderTime).setOnUpdate(UpdateDamageSlider).setEase(LeanTweenType.linear).setOnComplete(ChangePopup);
            LeanTween.value(firerateSlider.gameObject, crtFireRate, updatefireRate, completeSliderTime).setOnUpdate(UpdateFireRateSlider).setEase(LeanTweenType.linear);
        }

        void UpdateDamageSlider(float val)
        {
            damageSlider.value = val;
        }

        void UpdateFireRateSlider(float val)
        {
            firerateSlider.value = val;
        }

        void ChangePopup()
        {
            // An equipped gun (primary or secondary) needs no equip prompt, so the popup simply
            // closes.
            if(DataManager.Instance.Gamedata.equipedPrimaryGunName == gName)
            {
                gameObject.SetActive(false);
                return;
            }
            else if(DataManager.Instance.Gamedata.equipedSecondaryGunName == gName)
            {
                gameObject.SetActive(false);
                return;
            }
            circleImage.gameObject.SetActive(false);
            SlidersObject.SetActive(false);
            equipedButton.SetActive(true);

            descriptionText.text = "You have successfully upgraded " + gName + " and is now ready to be used in battle.";
         }

        /// <summary>
        /// Hands the equip action to the gun select panel, then closes the popup.
        /// </summary>
        public void EquipedButtonClick()
        {
            MainMenuManager.Instance.gunSelectPanel.EquipedButtonPressed();
            gameObject.SetActive(false);
        }
    }
}
