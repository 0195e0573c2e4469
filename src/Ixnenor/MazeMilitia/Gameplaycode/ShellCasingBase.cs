/*
 * Abstract base for shell casing components; it adds no members of its own.
 */
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public abstract class ShellCasingBase : MonobehaviorBase
    {
    }
}
