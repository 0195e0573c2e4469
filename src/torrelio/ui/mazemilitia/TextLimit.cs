using Ixnenor.MazeMilitia.Gameplaycode;
using UnityEngine;
using UnityEngine.UI;

namespace torrelio.ui.mazemilitia
{
	/// <summary>
	/// This class is responsible for setting the limit on the text and it will add two dots after the word.
	/// </summary>
	public class TextLimit : MonoBehaviour
	{
		public Text Name_text;

		public int text_Limit = 8;
		/// <summary>
		/// This method will get the text component.
		/// </summary>
		void Awake ()
		{
			Name_text = GetComponent<Text> ();
		}
		/// <summary>
		/// This method will be called when game object is active and it will set the limit on the text. 
		/// </summary>
		void OnEnable ()
		{
			if (Name_text.text.Length > text_Limit)
			{
				Name_text.text = Name_text.text.Substring(0,text_Limit) +"..";
			}
		}
	}
}
