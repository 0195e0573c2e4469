/*
 * Checks that a saved game written under the game's key and password before boot shows its cash
 * and gold in the main menu heading.
 */
using torrelio.ui.mazemilitia;
using UnityEngine;
using Xunit;

public class BootTests : GameTest
{
    [Fact]
    public void ReturningPlayerBootsToMainMenuWithSavedCashAndGold()
    {
        PlayerPrefs.SetInt("Tutorial", 1);
        GameData saved = new GameData();
        saved.Initialize();
        saved.Cash = 250;
        saved.Gold = 30;
        ES2.Save(saved, "gamedata", new ES2Settings { encrypt = true, encryptionPassword = Scenes.SavePassword });

        BootToMainMenu();

        Assert.True(MainMenuManager.Instance.isActiveAndEnabled);
        // The heading shows the amounts as plain digits.
        Assert.Equal("250", MainMenuManager.Instance.mainMenuHeading.cashText.text);
        Assert.Equal("30", MainMenuManager.Instance.mainMenuHeading.goldText.text);
    }
}
