/*
 * Game-mode selection panel. Mode clicks set CurrentGamemode and push the mode into
 * GameModeManager and GameManager.gametype. OnGamemodeShieldImage also highlights the button whose
 * object name matches the mode. Each enable resets to DeathMatch with description 1, and Next
 * fades over to the game data panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Ixnenor.MazeMilitia.Gameplaycode;
using torrelio.ui.mazemilitia;

namespace com.ixnenor.mazemilitia
{
public class OnlineModeSelectPanel : MonoBehaviour
{
    [Header("Arrays")]
    public Text descriptionText;
    public Button[] ModeButtons;

    [HideInInspector]
    public string selectedModeName;

    [Header("References")]
    public string CurrentGamemode;

    /// <summary>
    /// Indexed directly by DescriptionModeWise, so only 0 to 2 are valid; a larger index throws.
    /// </summary>
    private List<string> Description = new List<string>() 
        { 
            "The ultimate test of your survival skills, no re-spawing here.\nBe the last one alive and cross the exit gate to win the round.",
            "You're all on your own, kill as many as you can. \nPlayer with the highest score at the end of the round wins.",
            "2x Damage for all the weapons. All-Vs-All.\nPlayer with the highest score at the the end of the round wins."
        };

    /// <summary>
    /// Optional listener; OnGameModeSelected skips the call when nothing is attached.
    /// </summary>
    public Action<GameMode> gameModeSelected;
    void OnGameModeSelected(GameMode gameMode)
    {
        if(gameModeSelected != null)
        {
            gameModeSelected(gameMode);
        }
    }

    void OnEnable()
    {
        CurrentGamemode = null;
        // Description 1 is the one shown alongside the DeathMatch default.
        DescriptionModeWise(1);
        OnGamemodeShieldImage("DeathMatch");
    }

    public void EnableInUi()
    {
		// Back returns to the create/join panel and hides this one.
		MainMenuManager.Instance.SetBackButtonPressEvent (delegate 
			{
				UIManager.Instance.online_CreateJoinPanel.EnableInUi ();
				DisableInUi ();
			}, true);
	
        this.gameObject.SetActive(true);
    }

    public void DisableInUi()
    {
        this.gameObject.SetActive(false);
    }

    public void DescriptionModeWise(int description)
    {
        descriptionText.text = Description[description];
    }

    public void OnGamemodeButtonClicked(string onClickButton)
    {
        CurrentGamemode = onClickButton;
        SetGameType(onClickButton);
    }

    public void OnGamemodeShieldImage(string onClickButton)
    {
        CurrentGamemode = onClickButton;
        SetGameType(onClickButton);

        // A button's object name must equal the mode string. Its first child acts as the
        // highlight, on for the match and off for the rest.
        for (int i = 0; i < ModeButtons.Length; i++)
        {
            if (ModeButtons[i].name == onClickButton)
            {
                selectedModeName = onClickButton;
                ModeButtons[i].gameObject.transform.GetChild(0).gameObject.SetActive(true);
            }
            else
            {
                ModeButtons[i].gameObject.transform.GetChild(0).gameObject.SetActive(false);
            }

        }
    }

    public void SetGameType(string gamemode)
    {
        // SetGameMode runs first, then GetGameModeBy resolves the same string into the value
        // stored on GameManager.
        GameModeManager.Instance.SetGameMode(gamemode);
        GameManager.Instance.gametype = GameModeManager.Instance.GetGameModeBy(gamemode);
    }

    public void OnClickNextButton()
    {
        ScreenFader.Instance.StartFadeInOut(0.1f, 0.5f,
        null, () =>
        {
            DisableInUi();
            UIManager.Instance.online_GameDataSetPanel.EnableInUi();
        });
    }
}
}
