/*
 * Static wrappers around Firebase Analytics for login, clicks, screen actions, item selection,
 * numeric values and gun events. The screen-specific helpers all go through LogClick, which sends
 * the item under Firebase's item-name parameter. The gun helpers go through LogGunEvents. The
 * dictionary overloads break one call into a separate event for each entry. None of the methods
 * keep state, so they can be called in any order.
 */
using com.ixnenor.mazemilitia;
using Firebase.Analytics;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms.Impl;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class Analytics
    {
        /// <summary>
        /// Logs Firebase's predefined login event with no parameters.
        /// </summary>
        public static void LoginEvent()
        {
            FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventLogin);
        }
        /// <summary>
        /// Logs an event with the given name and no parameters.
        /// </summary>
        public static void LogEvent(string propertyName)
        {
            FirebaseAnalytics.LogEvent(propertyName);
        }

        /// <summary>
        /// Sends itemName under Firebase's item-name parameter with the given event name. Every
        /// screen-specific click helper below goes through here.
        /// </summary>
        public static void LogClick(string clickEventName, string itemName)
        {
            FirebaseAnalytics.LogEvent(clickEventName, FirebaseAnalytics.ParameterItemName, itemName);
        }

        /// <summary>
        /// Logs a numeric value, such as the number of purchases that were made in a session.
        /// </summary>
        /// <param name="eventName">The name of the event to log.</param>
        /// <param name="value">The number to log.</param>
        public static void LogCummulativeValue(string eventName, int value)
        {
            // Sent under Firebase's standard value parameter, which is the same key the dictionary
            // overloads use.
            FirebaseAnalytics.LogEvent(eventName, FirebaseAnalytics.ParameterValue, value);
        }

        /// <summary>
        /// Logs a dictionary object, such as uses of a specific gun and headgear..
        /// </summary>
        /// <param name="eventName">The name of the event to log.</param>
        /// <param name="values">The values to log.</param>
        public static void LogCummulativeValue(string eventName, Dictionary<string, int> values)
        {
            // Each entry becomes its own event with the same event name, carrying the key as the
            // item name and the count as the value. An empty dictionary logs nothing.
            for (int i = 0; i < values.Count; i++)
            {
                Parameter[] keys1 = {
                            new Parameter(FirebaseAnalytics.ParameterItemName,values.ElementAt(i).Key),
                            new Parameter(FirebaseAnalytics.ParameterValue, values.ElementAt(i).Value)
                        };
                FirebaseAnalytics.LogEvent(eventName, keys1);
            }
        }

        /// <summary>
        /// Logs a dictionary object, such as uses of a specific gun and headgear in number of times they're used.
        /// </summary>
        /// <param name="eventName">The name of the event to log.</param>
        /// <param name="values">The values to log.</param>
        public static void LogCummulativeValue(string eventName, Dictionary<string, float> values)
        {
            // Same as the integer version: one event per entry, with the float sent as the value,
            // and nothing logged for an empty dictionary.
            for (int i = 0; i < values.Count; i++)
            {
                Parameter[] parameter = {
                            new Parameter(FirebaseAnalytics.ParameterItemName,values.ElementAt(i).Key),
                            new Parameter(FirebaseAnalytics.ParameterValue, values.ElementAt(i).Value)
                        };
                FirebaseAnalytics.LogEvent(eventName, parameter);
            }
        }

        /// <summary>
        /// Logs a decimal value, such as the time a specific gun or headgear was used.
        /// </summary>
        /// <param name="eventName">The name of the event to log.</param>
        /// <param name="value">The value to log.</param>
        public static void LogCummulativeValue(string eventName, float value)
        {
            // A float value goes to the same value parameter as the integer overload.
            FirebaseAnalytics.LogEvent(eventName, FirebaseAnalytics.ParameterValue, value);
        }

        /// <summary>
        /// If the user did any item related activity.
        /// </summary>
        /// <param name="itemName">The name of the item.</param>
        public static void LogItemSelection(string itemName)
        {
            // Uses Firebase's predefined select-content event and puts the item name in the
            // content parameter.
            FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventSelectContent, FirebaseAnalytics.ParameterContent, itemName);
        }

        ///<summary>
        ///This gives us the itemNumber on click like itemPurchase and give that key and parameter.
        ///</summary>
        ///<param name="clickEventName">The name of the event to log.</param>
        ///<param name="itemNo">itemNumber of which it should log</param>
        public static void LogItemSelection(string clickEventName, int itemNo)
        {
            // The number is sent under the item-name parameter, with the caller's event name.
            FirebaseAnalytics.LogEvent(clickEventName, FirebaseAnalytics.ParameterItemName, itemNo);
        }

        /// <summary>
        /// To keep track of how many time a user interacts with a screen.
        /// </summary>
        /// <param name="screenName">The name of the screen.</param>
        public static void LogScreenView(string screenName)
        {
            LogClick("ScreenView", screenName);
        }

        /// <summary>
        /// Adding a parameter to log.
        /// </summary>
        /// <param name="name">The name of the event.</param>
        /// <param name="parameterName">The name of the parameter.</param>
        /// <param name="paramValue">The value of the parameter.</param>
        public static void LogEventWithParam(string name, string parameterName, double paramValue)
        {
            // Each LogEventWithParam overload passes its arguments straight to Firebase, so name
            // rules and limits are Firebase's.
            FirebaseAnalytics.LogEvent(name, parameterName, paramValue);
        }

        /// <summary>
        /// Adding a parameter to log.
        /// </summary>
        /// <param name="name">The name of the event.</param>
        /// <param name="parameterName">The name of the parameter.</param>
        /// <param name="paramValue">The value of the parameter.</param>
        public static void LogEventWithParam(string name, string parameterName, int paramValue)
        {
            FirebaseAnalytics.LogEvent(name, parameterName, paramValue);
        }

        /// <summary>
        /// Adding a parameter to log.
        /// </summary>
        /// <param name="name">The name of the event.</param>
        /// <param name="parameterName">The name of the parameter.</param>
        /// <param name="paramValue">The value of the parameter.</param>
        public static void LogEventWithParam(string name, string parameterName, string paramValue)
        {
            FirebaseAnalytics.LogEvent(name, parameterName, paramValue);
        }

        /// <summary>
        /// Log that the user has clicked on an UI item on the dashboard screen.
        /// </summary>
        public static void LogDashboardScreenItemClick(string itemName)
        {
            // The click is logged only while the main menu manager exists and its object is active
            // in the hierarchy. Otherwise the call does nothing.
            if (torrelio.ui.mazemilitia.MainMenuManager.Instance != null && torrelio.ui.mazemilitia.MainMenuManager.Instance.gameObject.activeInHierarchy)
            {
                LogClick("DashboardClick", itemName);
            }
        }
        /// <summary>
        /// Log that the user has click a UI item.
        /// </summary>
        public static void LogRespawnScreenItemClick(string itemName)
        {
            LogClick("RespawnScreenItemClick", itemName);
        }

        /// <summary>
        /// Log that the user has clicked on an UI item on the equipment screen.
        /// </summary>
        public static void LogEquipmentScreenItemClick(string itemName)
        {
            LogClick("EquipmentScreenItemClick", itemName);
        }

        /// <summary>
        /// Log that the user has clicked on an UI item on the Feed screen.
        /// </summary>
        public static void LogFeedItemClick(string itemName)
        {
            LogClick("FeedItemClick", itemName);
        }

        /// <summary>
        /// Log that the user has clicked on an UI item on the ingame scene.
        /// </summary>
        public static void LogInGameItemClick(string itemName)
        {
            LogClick("InGameItemClick", itemName);
        }

        /// <summary>
        /// Use this when a gun is purchased.
        /// </summary>
        /// <param name="gunName">Gun name.</param>
        /// <param name="level">Player level.</param>
        public static void LogGunPurchase(string gunName, int level)
        {
            // The level goes through GetLevelName into a bucket label before LogGunEvents is
            // called.
            LogGunEvents("gunPurchase", GetLevelName(level), gunName);
        }

        /// <summary>
        /// Use this when a gun is upgraded.
        /// </summary>
        public static void LogGunUpgrade(string gunName, int level)
        {
            LogGunEvents("gunUpgrade", GetLevelName(level), gunName);
        }

        /// <summary>
        /// Use this when a gun is equipped.
        /// </summary>
        public static void LogEquippedGun(string gunName, int level)
        {
            LogGunEvents("gunEquiped", GetLevelName(level), gunName);
        }

        /// <summary>
        /// The event carries a single parameter, gunName, under the given event name.
        /// </summary>
        private static void LogGunEvents(string eventName, string levelName, string gunName)
        {
            LogEventWithParam(eventName, "gunName", gunName);
        }

        /// <summary>
        /// Puts a player level into a bucket label: 1–10 is "0_10", 11–13 is "11_13", 14–16 is
        /// "14_16", 17–21 is "17_21" and 22–49 is "22_50". For example, level 12 gives "11_13".
        /// Levels of 0 or less, or 50 and above, match no branch and return the empty string set at
        /// the start.
        /// </summary>
        private static string GetLevelName(int level)
        {
            string levelName = string.Empty;
            if (level > 0 && level < 11)
            {
                levelName = "0_10";
            }
            else if (level > 10 && level < 14)
            {
                levelName = "11_13";
            }
            else if (level > 13 && level < 17)
            {
                levelName = "14_16";
            }
            else if (level > 16 && level < 22)
            {
                levelName = "17_21";
            }
            else if (level > 21 && level < 50)
            {
                levelName = "22_50";
            }
            return levelName;
        }
    }
}
