/*
 * Holds the host's match settings and carries them as JSON. Changes to round time and mission
 * credits made through their properties invoke subscriber callbacks. Setting MazeName also points
 * the lobby's play scene at the matching scene. OnRoundLimitReached sends the current credit value
 * to the same subscribers again.
 */
using Prototype.NetworkLobby;
using System;
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    [System.Serializable]
    public class GameStartData
    {

        /// <summary>
        /// Callbacks for round time and mission credit changes. They are not included in the JSON
        /// that JsonUtility produces.
        /// </summary>
        public System.Action<int> roundTimeChangedAction;
        public System.Action<int> missionCreditChangedAction;

        public int noOfBots = 0;
        public string mazeName = "WarehouseMaze";
        public int missionCredits = 800;
        public int buyTime = 10;
        public int freezeTime = 5;
        public int roundLimit = 1;
        public int noOfPlayers = 5;
        public int roundTime = 2;

        public GameStartData()
        {
            InstanceID = Guid.NewGuid();
        }

        /// <summary>
        /// A fresh Guid for each constructed object. Because it is a property, it is not part of
        /// the JSON.
        /// </summary>
        public Guid InstanceID { get; private set; }

        void OnRoundTimeChanged(int roundTime)
        {
            if (roundTimeChangedAction != null)
            {
                roundTimeChangedAction(roundTime);
            }
        }

        void OnMissionCreditChanged(int missionCredit)
        {
            if (missionCreditChangedAction != null)
            {
                missionCreditChangedAction(missionCredit);
            }
        }

        public int NoOfPlayers
        {
            get { return noOfPlayers; }
            set
            {
                // Unlike the other setters, this one notifies no one.
                noOfPlayers = value;
            }
        }

        public int RoundTime
        {
            get { return roundTime; }
            set
            {
                roundTime = value;
                OnRoundTimeChanged(roundTime);
            }
        }

        public int MissionCredits
        {
            get { return missionCredits; }
            set
            {
                missionCredits = value;
                OnMissionCreditChanged(missionCredits);
            }
        }

        public string MazeName
        {
            get { return mazeName; }
            set
            {
                mazeName = value;
                if (LobbyManager.s_Singleton)
                {
                    // The scene name is the maze name plus "Lan", so "WarehouseMaze" becomes
                    // "WarehouseMazeLan".
                    LobbyManager.s_Singleton.playScene = mazeName + "Lan";
                }

            }


        }

        public static string SerializeGameStartData(GameStartData gameStartData)
        {
            return JsonUtility.ToJson(gameStartData);
        }

        public string SerializeGameStartData()
        {
            return JsonUtility.ToJson(this);
        }

        public static GameStartData DeserializeGameStartData(string gameStartDataJsonString)
        {
            // Only the public fields come back from the JSON; the callbacks stay unset on the
            // result.
            return JsonUtility.FromJson<GameStartData>(gameStartDataJsonString);
        }

        public void OnRoundLimitReached()
        {
            OnMissionCreditChanged(missionCredits);
        }


    }
}
