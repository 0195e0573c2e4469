// Stand-in for AlphaRaycaster (alpha-tested UI hit detection): the component and its mode only; touches come from the host, not from rendered pixels.
using UnityEngine;

public class AlphaRaycaster : MonoBehaviour
{
    public bool SelectiveMode;
}
