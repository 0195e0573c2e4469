/*
 * Fills one news slide at Awake from a pipe-separated string chosen by newsScreen (1 to 4). It
 * sets the title, description, button label, target link, and which YouTube images show. The watch
 * button opens that link and logs a click.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Gameplaycode = Ixnenor.MazeMilitia.Gameplaycode;

namespace torrelio.ui.mazemilitia
{
	// used to populate news in the newsFeed Screen
public class NewsScreens : MonoBehaviour {

		public int newsScreen = 1;
		public Text titleText;
		public Text descriptionText;
		public Text watchButtonText;
		public Text iconLessWatchButtonText;
		public Image youtubLogo;
		public Image youtubeIcon;

		private string buttonURL;
		private string logoBoolean;
		private string[] newsInfo;

		// Use this for initialization
		void Awake () {
			// newsScreen must already be set when Awake runs; values 1 to 4 select FeedPage1Links
			// to FeedPage4Links.
			switch(newsScreen)
			{
			case 1:
				newsInfo = UpdateChecker.Instance.FeedPage1Links.Split('|');
				break;
			case 2:
				newsInfo = UpdateChecker.Instance.FeedPage2Links.Split('|');
				break;
			case 3:
				newsInfo = UpdateChecker.Instance.FeedPage3Links.Split('|');
				break;
			case 4:
				newsInfo = UpdateChecker.Instance.FeedPage4Links.Split('|');
				break;
			}

			newsScreenSet ();
		}

		public void newsScreenSet()
		{
		// Expects at least five fields: title|description|button label|URL|two-character flag. The
		// label goes to both button texts because only one of them is shown.
		titleText.text = newsInfo[0];
		descriptionText.text = newsInfo[1];
		watchButtonText.text = newsInfo[2];
		iconLessWatchButtonText.text = newsInfo[2];
		buttonURL = newsInfo[3];
		logoBoolean=newsInfo[4];

			// The first flag character controls the logo; the second controls the icon and the
			// labelled button text. With "10" the logo shows, the icon hides and the icon-less
			// label is used. Any other value leaves visibility unchanged.
			switch(logoBoolean)
			{
			//on false
				case "00":
					youtubLogo.gameObject.SetActive(false);
					youtubeIcon.gameObject.SetActive(false);
					watchButtonText.gameObject.SetActive(false);
					iconLessWatchButtonText.gameObject.SetActive(true);
					break;
			//on true
				case "11":
					youtubLogo.gameObject.SetActive(true);
					youtubeIcon.gameObject.SetActive(true);
					watchButtonText.gameObject.SetActive(true);
					iconLessWatchButtonText.gameObject.SetActive(false);
					break;

				case "10":
					youtubLogo.gameObject.SetActive(true);
					youtubeIcon.gameObject.SetActive(false);
					watchButtonText.gameObject.SetActive(false);
					iconLessWatchButtonText.gameObject.SetActive(true);
					break;

				case "01":
					youtubLogo.gameObject.SetActive(false);
					youtubeIcon.gameObject.SetActive(true);
					watchButtonText.gameObject.SetActive(true);
					iconLessWatchButtonText.gameObject.SetActive(false);
					break;
			}
		}
	//Called from UI
		public void OnWatchButtonClick()
		{
			Gameplaycode.Analytics.LogFeedItemClick ("WatchButton");
			Application.OpenURL(buttonURL);
		}
}
}
