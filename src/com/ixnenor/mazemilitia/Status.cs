/*
 * Every frame, writes Photon's detailed connection state into the Text component on the same
 * GameObject, prefixed with "Status:".
 */
using UnityEngine;
using UnityEngine.UI;

namespace com.ixnenor.mazemilitia
{
    public class Status : MonoBehaviour
    {

        void Update()
        {
            GetComponent<Text>().text = "Status:" + PhotonNetwork.connectionStateDetailed;
        }

    }
}
