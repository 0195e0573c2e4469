/*
 * Supplies default player abilities: damage passes through unchanged, and opening gates and
 * respawning are both allowed.
 */
using UnityEngine;
using Ixnenor.MazeMilitia.Gameplaycode;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
public class SimplePlayerAbilityParameters : IPlayerAbilityParameters
{
	public float GetApplicableDamage(float damage)
	{
		return damage;
	}

	public bool CanPlayerOpenGate()
	{
		return true;
	}

	public bool IsRespawnable()
	{
		return true;
	}
}
}
