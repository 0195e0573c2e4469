/*
 * Holds the current match settings (game mode, room type and maze) and adds currency received by
 * notification. The first instance becomes Instance and reschedules the inactivity reminders two
 * seconds after Awake. The static currency methods parse text amounts and add them to the saved
 * game data.
 */
using torrelio.ui.mazemilitia;
using System.Collections;
using UnityEngine;

namespace com.ixnenor.mazemilitia
{
    public class GameManager : MonoBehaviour
    {
        #region Variables Declaration

        public static GameManager Instance;

        public Ixnenor.MazeMilitia.Gameplaycode.GameMode gametype;

        public RoomType roomtype;

        public bool isMazeFilterEnable = false;
        private string _mazename;
        public string Mazename
        {
            get { return _mazename; }
            set
            {
                _mazename = value;
                Ixnenor.MazeMilitia.Gameplaycode.DataManager.Instance.gameStartData.MazeName = _mazename;
                Ixnenor.MazeMilitia.Gameplaycode.DataManager.Instance.broadcastData.mazeName = _mazename;
            }
        }

        public MazeType mazeType = MazeType.warehouse;

        #endregion

        #region MonoBehaviourLife Cycle

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
                StartCoroutine(OnStart());
            }
        }

        #endregion

        #region MonoBehaviourLife Cycle Helper

        private IEnumerator OnStart()
        {
            // Rescheduling cancels the previous reminders first, so each launch restarts the
            // 48-hour and later countdowns.
            yield return new WaitForSeconds(2);

            LNBase.ScheduleNonPlayingNotification();
        }
        #endregion

        #region Functions

        public static void SetGameGoldCurrency(string gold)
        {
            DebugHelper.Log("Gold Game Currency Add From Notification is : " + gold);
            // int.Parse throws on text that is not a whole number or that overflows an int, and a
            // negative value subtracts. These methods use the torrelio DataManager, not the
            // Ixnenor one that Mazename writes to.
            DataManager.Instance.Gamedata.Gold += int.Parse(gold);
        }

        public static void SetGameCashCurrency(string cash)
        {
            DebugHelper.Log("Cash Game Currency Add From Notification is : " + cash);
            DataManager.Instance.Gamedata.Cash += int.Parse(cash);
        }

        public static void SetGameCurrency(string gold, string cash)
        {
            DebugHelper.Log("Gold&cash Game Currency Add From Notification is : " + gold + "&" + cash);
            DataManager.Instance.Gamedata.Gold += int.Parse(gold);
            DataManager.Instance.Gamedata.Cash += int.Parse(cash);
        }

        #endregion
    }
}
