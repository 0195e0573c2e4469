/*
 * Declares an empty component with no behaviour of its own.
 */
using UnityEngine;

namespace com.clans.UI
{
    public class HeaderPanel : MonoBehaviour
    {
    }
}
