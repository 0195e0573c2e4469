/*
 * Declares a MonoBehaviour that adds no fields or behavior.
 */
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class EnemyShooting : MonoBehaviour
    {
    }
}
