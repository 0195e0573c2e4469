/*
 * Describes a hosted game for the lobby: its name, capacity, mode, maze and player counts. It can
 * be packed as JSON or as a comma-separated string, and DeserializeBroadcastData reads back the
 * string form. Setting JoinedPlayerCount or AvailablePlayerCount through their properties also
 * invokes the matching callback. Writing the public fields directly does not.
 */
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    [System.Serializable]
    public class BroadcastData
    {
        public string gameName = string.Empty;
        public int joinedPlayerCount = 0;
        public int availablePlayerCount = 0;
        public int maxPlayers = 2;
        public string gameMode = GameMode.DeathMatch.ToString();
        public string mazeName = string.Empty;

        public System.Action<int> joinedValueChanged;
        public System.Action<int> availbleValueChanged;

        void OnJoinedValueChanged(int value)
        {
            if (joinedValueChanged != null)
            {
                joinedValueChanged(value);
            }
        }

        void OnAvailableValueChanged(int value)
        {
            if (availbleValueChanged != null)
            {
                availbleValueChanged(value);
            }
        }

        public int JoinedPlayerCount
        {
            get { return joinedPlayerCount; }
            set
            {
                joinedPlayerCount = value;
                OnJoinedValueChanged(joinedPlayerCount);
            }
        }

        public int AvailablePlayerCount
        {
            get { return availablePlayerCount; }
            set
            {
                availablePlayerCount = value;
                OnAvailableValueChanged(availablePlayerCount);
            }
        }

        public static string SerializeBroadcastData(BroadcastData broadcastData)
        {
            return JsonUtility.ToJson(broadcastData);
        }

        public string SerializeBroadcastData()
        {
            // The field order must match DeserializeBroadcastData. For example, a game "Arena" for
            // 4 players in DeathMatch on WarehouseMaze, with 2 available and 1 joined, gives
            // "Arena,4,DeathMatch,WarehouseMaze,2,1".
            return gameName + "," + maxPlayers + "," + gameMode + "," + mazeName + "," + availablePlayerCount + "," +
                   JoinedPlayerCount;
        }

        public static BroadcastData DeserializeBroadcastData(string broacastDataJsonString)
        {
            BroadcastData broadcastData = new BroadcastData();
            // Expects exactly the six fields written by the instance SerializeBroadcastData, not
            // the JSON from the static overload. A missing field throws when it is indexed, and a
            // non-numeric count throws in int.Parse.
            string[] datas = broacastDataJsonString.Split(',');
            broadcastData.gameName = datas[0];
            broadcastData.maxPlayers = int.Parse(datas[1]);
            broadcastData.gameMode = datas[2];
            broadcastData.mazeName = datas[3];
            broadcastData.AvailablePlayerCount = int.Parse(datas[4]);
            broadcastData.JoinedPlayerCount = int.Parse(datas[5]);
            return broadcastData;
        }
    }
}
