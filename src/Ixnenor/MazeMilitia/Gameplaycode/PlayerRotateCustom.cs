/*
 * Empty component with no fields or methods of its own.
 */
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class PlayerRotateCustom : MonoBehaviour
    {
    }
}
