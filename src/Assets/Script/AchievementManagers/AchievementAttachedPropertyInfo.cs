/*
 * One condition of an achievement: a property name, a threshold, a comparison rule and a status
 * flag. Equality uses PName alone, so List.Contains can find a condition by name.
 */
using System;
namespace Assets.Script.AchievementManagers
{
	[Serializable]
	public class AchievementAttachedPropertyInfo : IEquatable<AchievementAttachedPropertyInfo>
	{
		public string PName;
		public int PActivationValue;
		public bool PActivationStatus;
		public PropertyActivationRule PActivationRule;

		public enum PropertyActivationRule
		{
			LESS_THAN = 0,
			GREATER_THAN = 1,
			GREATER_THAN_OR_EQUAL_TO = 2,
			LESS_THAN_OR_EQUAL_TO = 3,
			EQUAL_TO = 4
		}

		public bool Equals(AchievementAttachedPropertyInfo other)
		{
			if (other == null)
				return false;
			return (other.PName == PName);
		}


	}
}
