/*
 * Shows a countdown for a temporarily unlocked player outfit named after this object, reading its
 * deadline from the "unlocktime" save key. When the deadline has passed or the countdown ends,
 * LockItem deletes the key, drops the name from Unlockplayer and selects the standard outfit. Each
 * enable re-checks the saved deadline.
 */
namespace torrelio.ui.mazemilitia
{
    using MovementEffects;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;
    
    public class PlayerUnlockTimer : MonoBehaviour
    {
        public Text timerText;
        private void OnEnable()
        {
            Timing.RunCoroutine(InternetTimeChecker());
        }
        IEnumerator<float> InternetTimeChecker()
        {
            // Waits one frame before reading saved data.
            yield return 0;
            if (ES2.Exists("unlocktime" + gameObject.name))
            {
                gameObject.SetActive(true);
                var unlockTime = DataManager.Instance.LoadData<DateTime>("unlocktime" + gameObject.name);

                if (InternetTime.CurrentUtcTime >= unlockTime)
                {
                    LockItem(this.gameObject.name);
                }
                else
                {
                    Timing.RunCoroutine(Starttimer(unlockTime));
                }
            }
            else
            {
                // No saved deadline means no active unlock, so the object and its label are
                // hidden.
                gameObject.SetActive(false);
                timerText.gameObject.SetActive(false);
            }
        }

        IEnumerator<float> Starttimer(DateTime time)
        {
            while (time > InternetTime.CurrentUtcTime)
            {
                var temp = time.ToLocalTime() - InternetTime.CurrentUtcTime.ToLocalTime();

                // Stops once any component turns negative, which also ends the loop if the
                // deadline passes between checks.
                if (temp.Hours >= 0 && temp.Minutes >= 0 && temp.Seconds >= 0)
                {
                    timerText.text = "Time Left : " + string.Format("{0:00} : {1:00} : {2:00} ", temp.Hours, temp.Minutes, temp.Seconds);
                    yield return Timing.WaitForSeconds(1f);
                }
                else
                {
                    break;
                }
            }
            LockItem(this.gameObject.name);
        }

        public void LockItem(string itemname)
        {
            DebugHelper.Log("Lock player...");

            ES2.Delete("unlocktime" + itemname);
            if (DataManager.Instance.Gamedata.Unlockplayer.Contains(itemname))
            {
                DataManager.Instance.Gamedata.Unlockplayer.Remove(itemname);
            }

            // Selects the standard outfit button, and if the expiring outfit is the equipped one,
            // also calls EquipedButtonPressed on the panel.
            MainMenuManager.Instance.equipmentPanel.PlayerSelectButton("StandardOutfit");

            if (DataManager.Instance.Gamedata.equipedPlayerName == itemname)
            {
                MainMenuManager.Instance.equipmentPanel.EquipedButtonPressed();
            }
            gameObject.SetActive(false);
            timerText.gameObject.SetActive(false);
        }
    }
}
