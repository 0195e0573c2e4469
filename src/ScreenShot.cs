/*
 * Fills a player profile summary card with the profile picture, a shortened ID, the name, the
 * level medal, match stats, the weapon with the most kills and the unlocked primary and secondary
 * guns. OnEnable loads the background sprite and then calls StartSetData. StartSetData loads the
 * medal and gun atlases before the helpers that assign sprites from them. OnDisable releases both
 * atlases, hides the gun slots, empties the gun-name list and unloads the background texture, so
 * the next enable starts from a blank card.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Script.AchievementManagers;
using com.ixnenor.mazemilitia;
using torrelio.ui.mazemilitia;
using System.Collections.Generic;

public class ScreenShot : MonoBehaviour
{
    public Text playerNameText;
    public Text playerIDText;
    public Text playerLevelText;
    public Text killValueText;
    public Text completedAchivementCountText;
    public Text roundPlayedText;
    public Text roundWonText;
    public Image BGImage;

    public RawImage profilePicture;
    public Image levelImage;
    public Image bestWeapon;
    public Image[] unlockedGunsImage;

    /// <summary>
    /// Only overwritten when UserProfileInfo.UID is non-null, so a value from an earlier enable is
    /// kept if the UID later becomes null.
    /// </summary>
    string playerid;
    int startIndex;
    int length;
    /// <summary>
    /// Number of trailing UID characters shown on the card.
    /// </summary>
    int idLength = 6;
    /// <summary>
    /// Filled on each enable by FilterUnlockedGun and cleared in OnDisable, so names do not pile up
    /// across enables.
    /// </summary>
    List<string> unlockedGunName = new List<string>();

    private Atlas medalSpritesAtlas;
    private Atlas weaponAtlas;

    torrelio.ui.mazemilitia.WeaponCategory weaponCategory;

    void OnEnable()
    {
        BGImage.sprite = null;
        MainMenuManager.Instance.LoadSprite(BGImage, "BG/ScreenShotBG");
        StartSetData();
    }
    void OnDisable()
    {
        // Builds the atlas path the same way StartSetData does, from the current level, so the
        // medal atlas loaded there is the one removed here.
        AtlasManager.Instance.RemoveAtlas("GUI/Medal/" + MainMenuManager.Instance.GetMedalAtlasName(DataManager.Instance.Gamedata.Level));
        AtlasManager.Instance.RemoveAtlas("GUI/GunWeapons");
        for (int i = 0; i < unlockedGunsImage.Length; i++)
        {
            unlockedGunsImage[i].gameObject.SetActive(false);
        }
        unlockedGunName.Clear();
        // The sprite is kept in a local before the Image is cleared, so its texture can still be
        // reached and unloaded.
        var bgSprite = BGImage.sprite;
        BGImage.sprite = null;
        Resources.UnloadAsset(bgSprite.texture);
        MainMenuManager.Instance.UnloadResourceImage(BGImage);
    }
    public void StartSetData()
    {

        // A logged-in Facebook user gets the stored profile picture; anyone else gets the guest
        // picture.
        if (Facebook.Unity.FB.IsLoggedIn)
        {
            profilePicture.texture = UserProfileInfo.ProfilePicture;
        }
        else
        {
            profilePicture.texture = UserProfileInfo.GuestPicture;
        }

        if (UserProfileInfo.UID != null)
        {
            playerid = UserProfileInfo.UID;
        }
        if (playerid != null)
        {
            // Shows at most the last six characters. A 10-character UID gives startIndex 4 and
            // length 6, so its last six characters are shown. A 3-character UID gives startIndex 0
            // and length 3, so the whole UID is shown.
            if (playerid.Length < idLength)
            {
                startIndex = 0;
                length = playerid.Length;
            }
            else
            {
                startIndex = playerid.Length - idLength;
                length = idLength;
            }

            playerIDText.text = "ID : " + UserProfileInfo.UID.Substring(startIndex, length);
        }
        playerNameText.text = "" + DataManager.Instance.Gamedata.playerProfile.playerName;
        int _level = DataManager.Instance.Gamedata.Level;
        playerLevelText.text = "Level " + _level;
        // The medal atlas is chosen from the level, and the sprite inside it is named by the level
        // number (level 12 looks up "12").
        medalSpritesAtlas = AtlasManager.Instance.LoadAtlasAtPath("GUI/Medal/" + MainMenuManager.Instance.GetMedalAtlasName(_level));
        medalSpritesAtlas.AssignSprite(levelImage, _level.ToString());
        // Each stat uses Unity rich-text tags: a size-20 caption, a line break, then the value in
        // bold at size 26.
        roundPlayedText.text = "<size=20>Round Played</size>\n<b><size=26>" + DataManager.Instance.Gamedata.GamesPlayed + "</size></b>";
        killValueText.text = "<size=20>Kills</size>\n<b><size=26>" + DataManager.Instance.Gamedata.Kills + "</size></b>";
        completedAchivementCountText.text = "<size=20>Achivements</size>\n<b><size=26>" + AchievementManager.Instance.GetCompletedAchievementCount() + "</size></b>";
        roundWonText.text = "<size=20>Round Won</size>\n<b><size=26>" + DataManager.Instance.Gamedata.Victories + "</size></b>";
        // Must be loaded before GetBestWeapon and FilterUnlockedGun, because both assign sprites
        // from weaponAtlas.
        weaponAtlas = AtlasManager.Instance.LoadAtlasAtPath("GUI/GunWeapons");
        GetBestWeapon();
        FilterUnlockedGun();
    }

    void FilterUnlockedGun()
    {
        // Two passes over the same list put every primary gun ahead of every secondary gun,
        // whatever order Unlockgun stores them in. Guns in any other category are left out.
        for (int i = 0; i < DataManager.Instance.Gamedata.Unlockgun.Count; i++)
        {
            var weaponUpgradeParameters = WeaponUpgradeDataHolder.Instance.GetWeaponUpgradeDataOf(DataManager.Instance.Gamedata.Unlockgun[i]);
            weaponCategory = weaponUpgradeParameters.weaponCategory;
            if (weaponCategory == WeaponCategory.Primary)
            {
                unlockedGunName.Add(DataManager.Instance.Gamedata.Unlockgun[i]);
            }

        }
        for (int i = 0; i < DataManager.Instance.Gamedata.Unlockgun.Count; i++)
        {
            var weaponUpgradeParameters = WeaponUpgradeDataHolder.Instance.GetWeaponUpgradeDataOf(DataManager.Instance.Gamedata.Unlockgun[i]);
            weaponCategory = weaponUpgradeParameters.weaponCategory;
            if (weaponCategory == WeaponCategory.Secondary)
            {
                unlockedGunName.Add(DataManager.Instance.Gamedata.Unlockgun[i]);
            }
        }
        // With six or more names, every image slot is filled by index. With fewer, only that many
        // slots are shown, and the rest stay hidden from the last OnDisable.
        if (unlockedGunName.Count >= 6)
        {
            for (int i = 0; i < unlockedGunsImage.Length; i++)
            {
                unlockedGunsImage[i].gameObject.SetActive(true);
                weaponAtlas.AssignSprite(unlockedGunsImage[i], unlockedGunName[i]);
            }
        }
        else
        {
            for (int i = 0; i < unlockedGunName.Count; i++)
            {
                unlockedGunsImage[i].gameObject.SetActive(true);
                weaponAtlas.AssignSprite(unlockedGunsImage[i], unlockedGunName[i]);
            }
        }

    }


    void GetBestWeapon()
    {
        // Stays null when the kill-count list is empty, so FindKeyOfMaxValue is only called when
        // there is at least one entry.
        string maxKey = null;
        if (DataManager.Instance.Gamedata.killCount.customList.Count > 0)
        {
            maxKey = DataManager.Instance.Gamedata.killCount.FindKeyOfMaxValue();
        }
        // A null or empty key hides the best-weapon slot instead of assigning a sprite.
        if (!string.IsNullOrEmpty(maxKey))
        {
            bestWeapon.gameObject.SetActive(true);
            weaponAtlas.AssignSprite(bestWeapon, maxKey);
        }
        else
        {
            bestWeapon.gameObject.SetActive(false);
        }
    }
}
