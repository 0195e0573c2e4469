/*
 * Types fullText into the attached Text one character at a time each time the object is enabled.
 * After a 0.2-second pause, one more character is shown every 0.015 seconds. Disabling the
 * component blanks the text again.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace torrelio.ui.mazemilitia
{
    public class TypeWritterEffect : MonoBehaviour
    {
        Text text;
        public string fullText;
        float delay = 0.015f;
        string currentText = " ";

        void Awake()
        {
            text = GetComponent<Text>();
        }

        void OnEnable()
        {
            text.text = "";
            StartCoroutine(ShowText());
        }

        void OnDisable()
        {
            text.text = "";
            currentText = "";
        }

        IEnumerator ShowText()
        {
            yield return new WaitForSeconds(0.2f);
            // The bound is inclusive, so the last step shows the whole string. "Hi" shows "", then
            // "H", then "Hi".
            for (int i = 0; i <= fullText.Length; i++)
            {
                currentText = fullText.Substring(0, i);
                text.text = currentText;
                yield return new WaitForSeconds(delay);
            }
        }
    }
}
