/*
 * Holds the player upgrade table as a ScriptableObject singleton, loaded lazily from Resources.
 * Lookups build a probe PlayerUpgradeData carrying only a name or only an id, and rely on
 * List.IndexOf calling the IEquatable Equals below. The matching list entry is returned, or null
 * when there is none.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace torrelio.ui.mazemilitia
{
    [Serializable]
    public class PlayerUpgradeDataHolder : ScriptableObject
    {
        private static PlayerUpgradeDataHolder instance;

        public List<PlayerUpgradeData> playerUpgradeDataList = new List<PlayerUpgradeData>();

        public static PlayerUpgradeDataHolder Instance
        {
            get
            {
                if (instance == null)
                {
                    // Loads the asset named "PlayerDataHolder" from a Resources folder. If that
                    // asset is absent, an empty in-memory instance is created so callers never get
                    // null.
                    instance = Resources.Load("PlayerDataHolder") as PlayerUpgradeDataHolder;
                    if (instance == null)
                    {
                        instance = CreateInstance<PlayerUpgradeDataHolder>();
                    }
                }
                return instance;
            }
        }

        public PlayerUpgradeData GetPlayerUpgradeDataOf(string playerName)
        {
            // The probe only carries the search key. IndexOf returns the first list entry that
            // Equals accepts.
            PlayerUpgradeData playerUpgradeData = new PlayerUpgradeData();
            playerUpgradeData.name = playerName;
            var indexOfPlayerUpgradeData = playerUpgradeDataList.IndexOf(playerUpgradeData);
            if (indexOfPlayerUpgradeData != -1)
                return playerUpgradeDataList[indexOfPlayerUpgradeData];
            else
                return null;
        }

        public PlayerUpgradeData GetPlayerUpgradeDataOf(byte playerId)
        {
            PlayerUpgradeData playerUpgradeData = new PlayerUpgradeData();
            // The probe's name stays null, so only playerId takes part in the comparison.
            playerUpgradeData.playerId = playerId;
            var indexOfPlayerUpgradeData = playerUpgradeDataList.IndexOf(playerUpgradeData);
            if (indexOfPlayerUpgradeData != -1)
                return playerUpgradeDataList[indexOfPlayerUpgradeData];
            else
                return null;
        }
    }

    [Serializable]
    public class PlayerUpgradeData : IEquatable<PlayerUpgradeData>
    {
        public string name;

        public PlayerUpgradeParameters defaultParameters = new PlayerUpgradeParameters();

        [UnityToolbag.Reorderable]
        public List<PlayerUpgradeParameters> weaponUpgradeParameters = new List<PlayerUpgradeParameters>();
        public PlayerUnlockParameters weaponUnlockParameters = new PlayerUnlockParameters();
        /// <summary>
        /// Defaults to 255, the largest byte value.
        /// </summary>
        public byte playerId = byte.MaxValue;

        public bool Equals(PlayerUpgradeData other)
        {
            // Two entries are equal when the other's name is non-empty and matches this name, or
            // when their playerId values match. The name check is skipped for a null or empty
            // name.
            return (other != null) && ((!string.IsNullOrEmpty(other.name) && other.name == this.name) || other.playerId == this.playerId);
        }
    }

    [Serializable]
    public class PlayerUpgradeParameters
    {
        public int price;
    }

    [Serializable]
    public class PlayerUnlockParameters
    {
        public int price;
    }
}
