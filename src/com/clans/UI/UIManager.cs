/*
 * Holds the scene's panel references behind a static Instance; the first Awake to run claims it.
 */
namespace com.clans.UI
{
	using UnityEngine;

	public class UIManager : MonoBehaviour
	{
		public static UIManager Instance;
		[Header("Game Panels")]
		public StartPanel startPanel;
		public HeaderPanel headerPanel;
		public ClanPanel clanPanel;

		void Awake()
		{
			if (Instance == null)
			{
				Instance = this;
			}
		}
	}
}
