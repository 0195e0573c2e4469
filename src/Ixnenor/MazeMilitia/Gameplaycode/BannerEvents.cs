/*
 * Banners shown on the round's end screens: bannerVictory counts the victories in a row (the menu
 * adds one per won match and the reward panel clears it on a loss), and at bannerVictoryLimit a
 * victory-streak banner is shown and the count starts again. A round ended without a kill is
 * remembered by SetZeroKill and answered by an encouraging banner, and after claiming rewards the
 * player is told when the cash now buys a gun not yet unlocked. Banners use the menu's popup.
 */
using torrelio.ui.mazemilitia;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class BannerEvents
    {
        private static BannerEvents _instance;

        public int bannerVictory;

        private bool _zeroKill;

        public static BannerEvents Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new BannerEvents();
                }
                return _instance;
            }
        }

        public void SetZeroKill()
        {
            _zeroKill = true;
        }

        public void Check5VictoryBannerEvent()
        {
            if (bannerVictory >= torrelio.ui.mazemilitia.DataManager.Instance.bannerVictoryLimit)
            {
                bannerVictory = 0;
                ShowBanner(torrelio.ui.mazemilitia.DataManager.Instance.bannerVictoryLimit + " victories in a row! Keep it up, soldier!");
            }
        }

        public void CheckZeroKillBanner()
        {
            if (_zeroKill)
            {
                _zeroKill = false;
                ShowBanner("No kills this round. Upgrade your gun and take them down next time!");
            }
        }

        public void CheckPlayerBuyGun()
        {
            GameData gameData = torrelio.ui.mazemilitia.DataManager.Instance.Gamedata;
            foreach (WeaponUpgradeData weapon in WeaponUpgradeDataHolder.Instance.weaponUpgradeDataList)
            {
                bool isGun = weapon.weaponCategory == WeaponCategory.Primary || weapon.weaponCategory == WeaponCategory.Secondary;
                int price = weapon.defaultParameters.price;
                if (isGun && price > 0 && price <= gameData.Cash && !gameData.Unlockgun.Contains(weapon.name))
                {
                    ShowBanner("You have enough cash to buy the " + weapon.name + "!");
                    return;
                }
            }
        }

        private void ShowBanner(string message)
        {
            if (MainMenuManager.Instance != null && MainMenuManager.Instance.popupPanel1 != null)
            {
                MainMenuManager.Instance.popupPanel1.SetAtlasPopupValue(message, string.Empty, true, false);
                MainMenuManager.Instance.popupPanel1.OpenPopup();
            }
        }
    }
}
