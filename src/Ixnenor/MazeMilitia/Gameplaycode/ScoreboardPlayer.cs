/*
 * Holds the text fields of one scoreboard row (rank, name, kills, deaths, rounds won and earned
 * coins) for other code to fill.
 */
using com.ixnenor.mazemilitia;
using UnityEngine;
using UnityEngine.UI;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    /// <summary>
    /// Player Component in the leaderboard panel.
    /// </summary>
    public class ScoreboardPlayer : MonoBehaviour
    {
        public Text rankText;
        public Text playerNameText;
        public Text killsText;
        public Text deathText;
        public Text roundsWonText;
        public Text earnedCoinsText;
    }
}
