/*
 * Mirrors local game data into the AWS manager's Cognito player dataset. On Start it subscribes to
 * scene loads and to the first-time-login event. Each time the "Mainmenu" scene loads, a
 * value-changed listener is attached to the game data after a delay, and a flag keeps that to a
 * single subscription. Each later change is saved as text and synchronized on its own background
 * thread, but only when player data exists and the user is authorized. On a first login it writes
 * the current stats under short keys, flags the collections, and synchronizes. OnDestroy removes
 * all of these subscriptions.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class AWSCognitoDatabaseManager : MonoBehaviour
    {
        /// <summary>
        /// Set once the listener is attached, so later Mainmenu loads don't add a second
        /// subscription to the value-changed event.
        /// </summary>
        bool _registered;

        /// <summary>
        /// Last name and value accepted by OnDataValueChanged. The parameterless SaveDataToDataSet
        /// overload reads them, and because they are static every instance shares them.
        /// </summary>
        static string _propertyName;
        static object _propertyValue;
        void Start()
        {
            SceneManager.sceneLoaded += OnSceneLoaded;
            AWSManager.Instance.firstTimeUserLoggedIn += FirstTimeUserLoggedIn;
        }

        void OnDestroy()
        {
            SceneManager.sceneLoaded -= OnSceneLoaded;
            UnRegisterMethods();
            AWSManager.Instance.firstTimeUserLoggedIn -= FirstTimeUserLoggedIn;
        }

        void RegisterMethods()
        {
            if (!_registered)
            {
                torrelio.ui.mazemilitia.DataManager.Instance.Gamedata.RegisterDataValueChangedEvent(OnDataValueChanged);
                _registered = true;
            }
        }

        void UnRegisterMethods()
        {
            torrelio.ui.mazemilitia.DataManager.Instance.Gamedata.DeRegisterDataValueChangedEvent(OnDataValueChanged);
        }

        void OnDataValueChanged(string propName, object value)
        {
            // A change that arrives before the dataset exists is dropped, not queued, and it is
            // not replayed later.
            if (AWSManager.Instance.playerData == null)
            {
                return;
            }

            if (AWSManager.Instance.isUserAuthorized)
            {
                _propertyName = propName;
                _propertyValue = value;
                // The lambda captures this call's arguments. The thread therefore saves this exact
                // pair, even if a later change overwrites the static fields before the thread
                // runs.
                new System.Threading.Thread(() => SaveDataToDataSet(propName, value)).Start();
            }
            else
            {
                return;
            }
        }

        void SaveDataToDataSet()
        {
            SaveDataToDataSet(_propertyName, _propertyValue);
        }

        /// <summary>
        /// The value is stored as its ToString text, so a null value throws here, on the worker
        /// thread.
        /// </summary>
        void SaveDataToDataSet(string propName, object value)
        {
            AWSManager.SaveDataToDataSet(propName, value.ToString());
            AWSManager.Instance.SynchronizeCognitoData(null, false);
        }

        /// <summary>
        /// Seeds the dataset from the device's current local values and then forces a sync with
        /// true, where per-change saves pass false.
        /// </summary>
        void FirstTimeUserLoggedIn(string uid)
        {
            AWSManager.Instance.playerData.Put("cash", torrelio.ui.mazemilitia.DataManager.Instance.Gamedata.Cash.ToString());
            AWSManager.Instance.playerData.Put("gold", torrelio.ui.mazemilitia.DataManager.Instance.Gamedata.Gold.ToString());
            AWSManager.Instance.playerData.Put("kill", torrelio.ui.mazemilitia.DataManager.Instance.Gamedata.Kills.ToString());
            AWSManager.Instance.playerData.Put("win", torrelio.ui.mazemilitia.DataManager.Instance.Gamedata.Victories.ToString());
            AWSManager.Instance.playerData.Put("dth", torrelio.ui.mazemilitia.DataManager.Instance.Gamedata.Deaths.ToString());
            AWSManager.Instance.playerData.Put("gp", torrelio.ui.mazemilitia.DataManager.Instance.Gamedata.GamesPlayed.ToString());
            AWSManager.Instance.playerData.Put("days", torrelio.ui.mazemilitia.DataManager.Instance.Gamedata.DayCount.ToString());
            AWSManager.Instance.playerData.Put("med", torrelio.ui.mazemilitia.DataManager.Instance.Gamedata.MedKit.ToString());
            AWSManager.Instance.playerData.Put("mDay", torrelio.ui.mazemilitia.DataManager.Instance.Gamedata.DbMaxDayCount.ToString());
            AWSManager.Instance.playerData.Put("fUp", torrelio.ui.mazemilitia.DataManager.Instance.Gamedata.FreeGunUpgrade.ToString());
            AWSManager.Instance.playerData.Put("xp", torrelio.ui.mazemilitia.DataManager.Instance.Gamedata.Experience.ToString());
            AWSManager.Instance.playerData.Put("sb", torrelio.ui.mazemilitia.DataManager.Instance.Gamedata.IsUserGetSignUpBonus.ToString());
            AWSManager.Instance.playerData.Put("lvl", torrelio.ui.mazemilitia.DataManager.Instance.Gamedata.Level.ToString());
            // The DateTime is stored as its ToBinary 64-bit value in decimal text. Reading it back
            // means parsing a long and calling DateTime.FromBinary.
            AWSManager.Instance.playerData.Put("lgdt", torrelio.ui.mazemilitia.DataManager.Instance.Gamedata.LastGiftDateTime.ToBinary().ToString());
            AWSManager.Instance.playerData.Put("sb", torrelio.ui.mazemilitia.DataManager.Instance.Gamedata.IsUserGetSignUpBonus.ToString());
            // These calls run ahead of the final synchronization, so their effects on the gun
            // lists and per-item tables come before it.
            torrelio.ui.mazemilitia.DataManager.Instance.Gamedata.Unlockgun.OnListChangedReturnsCommaSeperated();
            torrelio.ui.mazemilitia.DataManager.Instance.Gamedata.Unlockplayer.OnListChangedReturnsCommaSeperated();
            torrelio.ui.mazemilitia.DataManager.Instance.Gamedata.RentgunsList.OnListChangedReturnsCommaSeperated();
            torrelio.ui.mazemilitia.DataManager.Instance.Gamedata.upgradeLevel.MakeAllEntriesDirty();
            torrelio.ui.mazemilitia.DataManager.Instance.Gamedata.killCount.MakeAllEntriesDirty();
            torrelio.ui.mazemilitia.DataManager.Instance.Gamedata.ammoCount.MakeAllEntriesDirty();
            AWSManager.Instance.SynchronizeCognitoData(null, true);
        }

        void OnSceneLoaded(Scene scene, LoadSceneMode loadSceneMode)
        {
            // The scene name must match exactly, including case.
            if (scene.name == "Mainmenu")
            {
                // Registration runs one second after the scene loads, through the delayed-invoke
                // extension, rather than inside this callback.
                MonoBehaviourExtension.InvokeAction(this, RegisterMethods, 1f);
            }
        }
    }
}
