/*
 * Serializable achievement record holding a name, a category, an unlocked flag, a completion
 * counter, the property conditions it needs and the rewards it grants. Equals compares AName only,
 * so List.Contains and IndexOf can find an achievement through a blank instance that carries just
 * the name.
 */
using System.Collections.Generic;
using System;
namespace Assets.Script.AchievementManagers
{
	[Serializable]
	public class Achievement : IEquatable<Achievement>
	{
		public string AName;
		public string Category;
		public bool AUnlocked;
		public int Counter;
		public List<AchievementAttachedPropertyInfo> APropertyNames = new List<AchievementAttachedPropertyInfo>();
		public List<Reward> Rewards = new List<Reward>();

		/// <summary>
		/// Compares PValue with the threshold using the given rule. For example, PValue 5 with
		/// threshold 3 under GREATER_THAN gives true; a rule value outside the enum reaches default
		/// and yields false.
		/// </summary>
		public bool IsActive(Property property, int pActivationValue, AchievementAttachedPropertyInfo.PropertyActivationRule pActivationRule)
		{
			var state = false;
			switch (pActivationRule)
			{
				case AchievementAttachedPropertyInfo.PropertyActivationRule.EQUAL_TO:
					state = property.PValue == pActivationValue;
					break;
				case AchievementAttachedPropertyInfo.PropertyActivationRule.GREATER_THAN:
					state = property.PValue > pActivationValue;
					break;
				case AchievementAttachedPropertyInfo.PropertyActivationRule.LESS_THAN:
					state = property.PValue < pActivationValue;
					break;
				case AchievementAttachedPropertyInfo.PropertyActivationRule.GREATER_THAN_OR_EQUAL_TO:
					state = property.PValue >= pActivationValue;
					break;
				case AchievementAttachedPropertyInfo.PropertyActivationRule.LESS_THAN_OR_EQUAL_TO:
					state = property.PValue <= pActivationValue;
					break;
				default:
					break;
			}
			return state;
		}

		public bool Equals(Achievement other)
		{
			if (other == null)
				return false;
			return (other.AName == AName);
		}

	}
}
