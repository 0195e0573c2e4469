/*
 * Tracks rented guns by saving each rental's end time under "unlocktime" plus the gun name, the
 * same prefix PlayerUnlockTimer reads. UnlockItem saves the end and starts the CheckRentTimer on
 * any matching gun button. LockItem deletes the key, removes the gun from the unlock and rent
 * lists, restores a previous or default equipped gun, saves, and refreshes the gun select panel
 * when it is open. After Start's two end-of-frame waits, InternetTimeChecker locks every rented
 * gun whose end time has passed.
 */
namespace torrelio.ui.mazemilitia
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using MovementEffects;

    public class TimerConnection : MonoBehaviour
    {
        /// <summary>
        /// Set by the first instance to wake; later instances leave it unchanged.
        /// </summary>
        public static TimerConnection Instance;

        void Awake()
        {
            if (Instance == null)
                Instance = this;
        }

        /// <summary>
        /// Waits past two end-of-frame points before running the expiry sweep.
        /// </summary>
        IEnumerator Start()
        {
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            Timing.RunCoroutine(InternetTimeChecker());
        }
        // To unlock gun
        public void UnlockItem(string itemname, DateTime unlocktime)
        {
            SaveUnlockItem(itemname, unlocktime);

            // Every button whose name matches gets its timer restarted; buttons without a
            // CheckRentTimer are skipped.
            for (int i = 0; i < MainMenuManager.Instance.gunSelectPanel.gunsButtons.Length; i++)
            {
                if (MainMenuManager.Instance.gunSelectPanel.gunsButtons[i].name == itemname)
                {
                    CheckRentTimer checkRentTimer = MainMenuManager.Instance.gunSelectPanel.gunsButtons[i].GetComponent<CheckRentTimer>();
                    if (checkRentTimer != null)
                    {
                        checkRentTimer.StartRentTime(unlocktime);
                    }
                }
            }
        }

        //To lock gun
        public void LockItems(List<string> items)
        {
            // A null list is ignored.
            if (items != null)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    LockItem(items[i]);
                }
            }
        }
        //To lock gun
        public void LockItem(string itemname)
        {
            DeleteUnlockItem(itemname);
        }
        
        /// <summary>
        /// The key built here must match the one DeleteUnlockItem deletes and the sweeps check.
        /// </summary>
        void SaveUnlockItem(string name, DateTime unlocktime)
        {
            // Save unlock time
            DataManager.Instance.SaveData(unlocktime, "unlocktime" + name);
        }
        void DeleteUnlockItem(string name)
        {
            // delete unlock time
            ES2.Delete("unlocktime" + name);
            if (DataManager.Instance.Gamedata.Unlockgun.Contains(name))
            {
                DataManager.Instance.Gamedata.Unlockgun.Remove(name);
            }

            if (DataManager.Instance.Gamedata.RentgunsList.Contains(name))
            {
                DataManager.Instance.Gamedata.RentgunsList.Remove(name);
            }

            // If the expiring gun is the equipped secondary, the previously equipped secondary is
            // restored, or "P26" when none is recorded. The primary slot below works the same way
            // with "HK45".
            if (DataManager.Instance.Gamedata.equipedSecondaryGunName == name)
            {
                if (!string.IsNullOrEmpty(DataManager.Instance.Gamedata.preEquipedSecondaryGunName))
                {
                    DataManager.Instance.Gamedata.equipedSecondaryGunName = DataManager.Instance.Gamedata.preEquipedSecondaryGunName;
                }
                else
                {
                    DataManager.Instance.Gamedata.equipedSecondaryGunName = "P26";
                }

            }
            if (DataManager.Instance.Gamedata.equipedPrimaryGunName == name)
            {
                if (!string.IsNullOrEmpty(DataManager.Instance.Gamedata.preEquipedPrimaryGunName))
                {
                    DataManager.Instance.Gamedata.equipedPrimaryGunName = DataManager.Instance.Gamedata.preEquipedPrimaryGunName;
                }
                else
                {
                    DataManager.Instance.Gamedata.equipedPrimaryGunName = "HK45";
                }

            }
            DataManager.Instance.SaveGameData();
            // The panel refresh runs only while the panel is active in the hierarchy.
            if (MainMenuManager.Instance.gunSelectPanel.gameObject.activeInHierarchy)
            {
                MainMenuManager.Instance.gunSelectPanel.GunLockImageManager();
                // Re-reads the equipped gun named by the panel's third gun label.
                MainMenuManager.Instance.gunSelectPanel.GetEquipedGun(MainMenuManager.Instance.gunSelectPanel.gunText[2].text);
                MainMenuManager.Instance.gunSelectPanel.GunSelectPanelButtons(true, false, false, true,true);
                MainMenuManager.Instance.gunSelectPanel.RentTimeeText.gameObject.SetActive(false);
            }
        }

        IEnumerator<float> LocalTimeChecker()
        {
            yield return 0;
            yield return 0;
            for (int i = 0; i < DataManager.Instance.Gamedata.RentgunsList.Count; i++)
            {
                if (ES2.Exists("unlocktime" + DataManager.Instance.Gamedata.RentgunsList[i]))
                {
                    var unlockTime = DataManager.Instance.LoadData<DateTime>("unlocktime" + DataManager.Instance.Gamedata.RentgunsList[i]);

                    // Compares saved ends against the device's UTC clock rather than InternetTime.
                    if (DateTime.UtcNow >= unlockTime)
                    {
                        LockItem(DataManager.Instance.Gamedata.RentgunsList[i]);
                    }
                }
            }
        }

        IEnumerator<float> InternetTimeChecker()
        {
            yield return 0;
            yield return 0;
            for (int i = 0; i < DataManager.Instance.Gamedata.RentgunsList.Count; i++)
            {
                if (ES2.Exists("unlocktime" + DataManager.Instance.Gamedata.RentgunsList[i]))
                {
                    var unlockTime = DataManager.Instance.LoadData<DateTime>("unlocktime" + DataManager.Instance.Gamedata.RentgunsList[i]);

                    if (InternetTime.CurrentUtcTime >= unlockTime)
                    {
                        LockItem(DataManager.Instance.Gamedata.RentgunsList[i]);
                        // LockItem removes the gun from RentgunsList, shifting later entries down
                        // one, so the index steps back to check the entry that moved into slot i.
                        // For example, with [A,B], locking A at i=0 leaves [B], and i-- followed
                        // by i++ revisits index 0.
                        i--;
                    }
                }
            }
        }
    }
}
