/*
 * Weapon-specific subtype that adds nothing to AnimationClipsOverrider.
 */
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class WeaponAnimationClipsOverrider : AnimationClipsOverrider
    {
    }
}
