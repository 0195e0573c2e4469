/*
 * Reward type and amount that are handed to achievement-completion listeners.
 */
using UnityEngine;
using System;

namespace Assets.Script.AchievementManagers
{
	[Serializable]
	public class Reward
	{
		public RewardName RName;
		public int Amount;

		public enum RewardName
		{
			Gold = 0,
			Life = 1,
			Cash = 2,
			CLANGUN = 3,
		}
	}
}
