/*
 * Clicking a logo button copies its pictureNumber into the create-clan panel for the next
 * CreateClan call.
 */
using UnityEngine;

namespace com.clans.UI
{
    public class CreateLogoPrefab : MonoBehaviour
    {
        public int pictureNumber;

        public void OnLogoButtonClicked()
        {
            UIManager.Instance.clanPanel.createClanPanel.pictureNumber = pictureNumber;
        }
    }
}
