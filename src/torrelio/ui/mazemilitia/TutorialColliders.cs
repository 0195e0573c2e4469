/*
 * Relays trigger hits to the tutorial: when a collider tagged "Player" enters, the inspector-set
 * numbers value goes to TutorialSwitchCash on TutorialManager.Instance's tutorialGamePlay, so each
 * trigger placed in the scene fires one tutorial case, and other tags are ignored.
 */
using Ixnenor.MazeMilitia.Gameplaycode;
using UnityEngine;
namespace torrelio.ui.mazemilitia
{
	/// <summary>
	/// Tutorial Colliders
	/// </summary>

	public class TutorialColliders: MonoBehaviour
	{
		#region public variables
		public int numbers;
        #endregion
		#region private variables

        #endregion

        #region UnityCallbacks
       
        #endregion

        #region public callbacks 
		public void OnTriggerEnter(Collider other)
        {
            if(other.gameObject.tag ==  "Player")
            {
                TutorialManager.Instance.tutorialGamePlay.TutorialSwitchCash(numbers);
            }
        }
        #endregion
        #region public methods

        #endregion

        #region private methods
        #endregion

        #region public static methods
        #endregion
    }   
}
