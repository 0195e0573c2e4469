/*
 * Activates the queued popup that has the lowest sequence number. Sequences holds the known
 * popups. GetPopupOfName matches each queued name against it, and OpenPopupInSequence passes the
 * chosen panel's activation and its removal from popups to InvokeAction with 0.5f, one popup per
 * call.
 */
using System.Collections.Generic;
using UnityEngine;
using Ixnenor.MazeMilitia.Gameplaycode;

public class PopupSequencer : MonoBehaviour {

    //what kind of popups are there

    [System.Serializable]
    public struct PopupDetails : System.IEquatable<PopupDetails>
    {
        public string popupName;
        public int sequenceNo;
        public GameObject popupPanel;

        /// <summary>
        /// Matching is by name only, and a null or empty name never matches. List.IndexOf uses this
        /// through IEquatable, so sequenceNo and popupPanel play no part in lookup.
        /// </summary>
        public bool Equals(PopupDetails other)
        {
            return !string.IsNullOrEmpty(other.popupName) && other.popupName == this.popupName;
        }
    }

    public List<PopupDetails> Sequences = new List<PopupDetails>();


    //what popups should be opened right now
    public List<string> popups = new List<string>();

    public PopupDetails GetPopupOfName(string name)
    {
        PopupDetails tempPopup = new PopupDetails();
        tempPopup.popupName = name;

        int index = Sequences.IndexOf(tempPopup);

        if (index != -1)
        {
            return Sequences[index];
        }

        // An unknown name yields a default entry with a null name, which callers treat as not
        // found.
        return default(PopupDetails);
    }
   
    public void OpenPopupInSequence()
    {
        if (popups.Count > 0)
        {
            PopupDetails popup = default(PopupDetails);
            int min = int.MaxValue;

            for (int i = 0; i < popups.Count; i++)
            {
                PopupDetails currentPopup = GetPopupOfName(popups[i]);
                // Example: with queue ["B","A"], A at 1 and B at 3, A is chosen. Ties keep the
                // earlier queued name, and unknown names fail the name check.
                if (currentPopup.sequenceNo < min && !string.IsNullOrEmpty(currentPopup.popupName))
                {
                    min = currentPopup.sequenceNo;
                    popup = currentPopup;
                }
            }

            if (!string.IsNullOrEmpty(popup.popupName))
            {
                this.InvokeAction(() =>
                {
                    popup.popupPanel.SetActive(true);
                    // Removes only the first queued occurrence of this name.
                    popups.Remove(popup.popupName);
                }, 0.5f);
                

            }

        }
    }

  
}
