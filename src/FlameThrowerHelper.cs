/*
 * Swaps a local player's controls between normal shooting and the flamethrower, and cleans up both
 * flamethrower views when the player dies. MaroVaroAvyo(true) turns auto shoot off, stops the
 * first aimer, may start the second aimer and shows the flamethrower fire button in place of the
 * aim button; MaroVaroAvyo(false) undoes all of this. The input trigger is cached on each switch,
 * so the death handler can only stop aimers once a switch has happened. Start and OnDestroy add
 * and remove the death handlers in pairs, the pre-death one only for the local player.
 */
using torrelio.ui.mazemilitia;
using UnityEngine;
using Ixnenor.MazeMilitia.Gameplaycode;

public class FlameThrowerHelper : MonoBehaviour
{
    public PlayerManager player;
    public flamethrower flamethrower;
    public flamethrowerThirdPerson flamethrowerThirdPerson;
    public bool isFps;

    /// <summary>
    /// Cached from player.inputTrigger on each switch and stays null until the first one.
    /// </summary>
    private WeaponsInputTrigger _inputTrigger;

    /// <summary>
    /// Stops both aimers and lets each flamethrower view react; either view may be unset.
    /// </summary>
    void OnPlayerDiedEvent()
    {
        if (_inputTrigger)
        {
            _inputTrigger.StopAimer();
            _inputTrigger.StopAimer1();
        }

        if (flamethrower)
            flamethrower.OnPlayerDied();

        if (flamethrowerThirdPerson)
            flamethrowerThirdPerson.OnPlayerDied();
    }

    /// <summary>
    /// Restores the normal aim button before death so the flamethrower fire button is not left
    /// showing.
    /// </summary>
    void OnPrePlayerDiedEvent()
    {
        if (MainMenuManager.Instance)
        {
            MainMenuManager.Instance.inGamePlayui.aimButton.gameObject.SetActive(true);
            MainMenuManager.Instance.inGamePlayui.flamethrowerFireButton.gameObject.SetActive(false);
        }
    }

    public void MaroVaroAvyo(bool enable)
    {
        if (enable)
            FlameThrowerNoVaroAvyo();
        else
            FlamethrowerNoVaroPatyo();
    }

    void FlameThrowerNoVaroAvyo()
    {
        if (player && player.playerId.IsLocalPlayer())
        {
            player.SwitchOnAutoShoot(false);

            _inputTrigger = player.inputTrigger;
            if (_inputTrigger)
                _inputTrigger.StopAimer();

            if (isFps)
            {
                // The FPS branch tests the third-person trigger and clears the first-person one;
                // the else branch does the reverse.
                if (flamethrowerThirdPerson != null && flamethrowerThirdPerson.triggerString == "Fire")
                {
                    flamethrower.triggerString = string.Empty;
                    if (_inputTrigger)
                        _inputTrigger.StartAimer1();
                }
            }
            else
            {
                if (flamethrower != null && flamethrower.triggerString == "Fire")
                {
                    flamethrowerThirdPerson.triggerString = string.Empty;
                    if (_inputTrigger)
                        _inputTrigger.StartAimer1();
                }
            }


            if (MainMenuManager.Instance)
            {
                MainMenuManager.Instance.inGamePlayui.aimButton.gameObject.SetActive(false);
                MainMenuManager.Instance.inGamePlayui.flamethrowerFireButton.gameObject.SetActive(true);
            }
        }
    }

    void FlamethrowerNoVaroPatyo()
    {
        if (player && player.playerId.IsLocalPlayer())
        {
            player.SwitchOnAutoShoot(true);

            _inputTrigger = player.inputTrigger;
            if (_inputTrigger)
                _inputTrigger.StopAimer1();

            if (MainMenuManager.Instance)
            {
                MainMenuManager.Instance.inGamePlayui.aimButton.gameObject.SetActive(true);
                MainMenuManager.Instance.inGamePlayui.flamethrowerFireButton.gameObject.SetActive(false);
            }
        }
    }

    void Start()
    {
        if (player)
        {
            player.playerDied += OnPlayerDiedEvent;

            if (player.playerId.IsLocalPlayer())
                player.prePlayerDiedEvent += OnPrePlayerDiedEvent;
        }
    }

    void OnDestroy()
    {
        if (player)
        {
            player.playerDied -= OnPlayerDiedEvent;

            if (player.playerId.IsLocalPlayer())
                player.prePlayerDiedEvent -= OnPrePlayerDiedEvent;
        }
    }
}
