/*
 * Ranks PlayerManager instances by kill count. Ties go to the higher kill-to-death ratio, or to
 * fewer deaths when a death count is zero. Results are inverted, so an ascending sort lists the
 * top player first.
 */
using System.Collections;
using System.Collections.Generic;



namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class PlayerManagerOrderingClassOnKillCount : IComparer<PlayerManager>
    {
            public PlayerManagerOrderingClassOnKillCount()
            {

            }

            /// <summary>
            /// The first argument binds to y and the second to x. For 5 kills against 3 kills, the
            /// result is 3.CompareTo(5) = -1, so the five-kill player sorts first.
            /// </summary>
            public int Compare(PlayerManager y, PlayerManager x)
            {
                int retVal = 0;

                if (x.playerMissionProgress.NoOfKills == y.playerMissionProgress.NoOfKills)
                {
                    // Ratios decide only when both death counts are nonzero. With 4 kills each and
                    // deaths of 2 and 0, the zero-death player sorts first.
                    if (x.playerMissionProgress.NoOfDeaths != 0 && y.playerMissionProgress.NoOfDeaths != 0)
                    {
                        retVal = (((float)x.playerMissionProgress.NoOfKills / (float)x.playerMissionProgress.NoOfDeaths)).CompareTo(((float)y.playerMissionProgress.NoOfKills / (float)y.playerMissionProgress.NoOfDeaths));
                    }
                    else if (x.playerMissionProgress.NoOfDeaths > y.playerMissionProgress.NoOfDeaths)
                    {
                        retVal = -1;
                    }
                    else if (x.playerMissionProgress.NoOfDeaths < y.playerMissionProgress.NoOfDeaths)
                    {
                        retVal = 1;
                    }
                    else
                    {
                        retVal = 0;
                    }
                }
                else
                {
                    retVal = ((x.playerMissionProgress.NoOfKills).CompareTo(y.playerMissionProgress.NoOfKills));
                }
                return retVal;
            }
    }
}
