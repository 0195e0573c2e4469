/*
 * Writes Photon's detailed connection state into this object's Text component every frame.
 */
using UnityEngine;
using UnityEngine.UI;
namespace com.clans.utility
{
    public class Status : MonoBehaviour
    {
        private void Update()
        {
            this.GetComponent<Text>().text = "Status:" + PhotonNetwork.connectionStateDetailed;
        }
    }
}
