/*
 * Keeps a static Instance, set by the first Awake and left unchanged by later copies, together
 * with the tutorialGamePlay reference and the step counter that TutorialSwitchCash raises.
 * PlayerAimCallback turns aiming into steps: at step 1, aiming at targetPlayer[0] fires case 2,
 * and at step 3, aiming at targetPlayer[1] fires case 4.
 */
using UnityEngine;
using Ixnenor.MazeMilitia.Gameplaycode;
namespace torrelio.ui.mazemilitia
{
    /// <summary>
    /// Description - This class is called when Tutorial  on /off <br/>
    /// Main thing for tutorial
    /// </summary>
    public class TutorialManager :  MonoBehaviour
    {
        #region all Fields

        #region public Variables
        public static TutorialManager Instance;
        public TutorialGamePlay tutorialGamePlay;
        public int tutorialStepNumber;
        #endregion

        #endregion

        #region all private methods
        void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }

        }
        #endregion

        #region public calllbacks

        public void PlayerAimCallback(PlayerManager targetPlayer)
        {
            if (tutorialStepNumber == 1 && targetPlayer == tutorialGamePlay.targetPlayer[0])
            {
                tutorialGamePlay.TutorialSwitchCash(2);
            }
            else if (tutorialStepNumber == 3 && targetPlayer == tutorialGamePlay.targetPlayer[1])
            {
                tutorialGamePlay.TutorialSwitchCash(4);
            }
            // Hidden on every aim report; TutorialGamePlay's LateUpdate shows it again while a
            // target is tracked.
            tutorialGamePlay.targetPlayerArrow.gameObject.SetActive(false);
        }
        #endregion

    }

}
