/*
 * Turns the item's InAppType into one IAPurchaser purchase call when the item is selected, each
 * buying a fixed cash and gold bundle. Values with no case do nothing.
 */
using UnityEngine;

namespace torrelio.ui.mazemilitia
{
    public class InAppPurchaseItem : MonoBehaviour
    {
        public InAppType InAppValue;

        public void OnSelectItem()
        {
            // InAppPurchaseUI calls this on the component of the button object it stored, so the
            // enum value set on each button decides which product is bought.
            switch (InAppValue)
            {
                case InAppType.OneDoller:
                    IAPurchaser.Instance.Buy5000Cash250Gold();
                    break;
                case InAppType.TwoDoller:
                    IAPurchaser.Instance.Buy12000Cash600Gold();
                    break;
                case InAppType.FiveDoller:
                    IAPurchaser.Instance.Buy32000Cash1600Gold();
                    break;
                case InAppType.TenDoller:
                    IAPurchaser.Instance.Buy80000Cash4000Gold();
                    break;
                case InAppType.TwentyDoller:
                    IAPurchaser.Instance.Buy200000Cash10000Gold();
                    break;
                case InAppType.FourtyDoller:
                    IAPurchaser.Instance.Buy500000Cash25000Gold();
                    break;
                case InAppType.EightyDoller:
                    IAPurchaser.Instance.Buy1200000Cash60000Gold();
                    break;
                case InAppType.HundredDoller:
                    IAPurchaser.Instance.Buy1600000Cash80000Gold();
                    break;
                default:
                    break;
            }
        }
    }
}
