/*
 * Named integer counter with an optional Tag for batch updates; equality compares PName only.
 */
using UnityEngine;
using System;

namespace Assets.Script.AchievementManagers
{
	[Serializable]
	public class Property : IEquatable<Property>
	{
		public string PName;
		public int PValue;
		public string Tag;

		public bool Equals(Property other)
		{
			if (other == null)
				return false;
			return (other.PName == PName);
		}
	}
}
