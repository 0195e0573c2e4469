/*
 * Compares PlayerManager instances by kills plus wins, ascending. A player with 3 kills and 2 wins
 * (5) sorts before one with 4 kills and 2 wins (6).
 */
using System.Collections;
using System.Collections.Generic;
using System;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class PlayerManagerOrderingClassOnPlayerProgress : IComparer<PlayerManager>
    {
        public PlayerManagerOrderingClassOnPlayerProgress()
        {        
        }

        public int Compare(PlayerManager x, PlayerManager y)
        {
            return ((x.playerMissionProgress.NoOfKills + x.playerMissionProgress.NoOfWins)).CompareTo((y.playerMissionProgress.NoOfKills + y.playerMissionProgress.NoOfWins));
        }
    }
}
