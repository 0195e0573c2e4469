/*
 * Answers whether the device can reach the internet, from Application.internetReachability:
 * connected at all, over the mobile data network, or over Wi-Fi/LAN.
 */
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class InternetConnectionChecker
    {
        private static InternetConnectionChecker _instance;

        public static InternetConnectionChecker Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new InternetConnectionChecker();
                }
                return _instance;
            }
        }

        public static bool IsDeviceConnectedToNetwork()
        {
            return Application.internetReachability != NetworkReachability.NotReachable;
        }

        public static bool IsDataConnectionOn()
        {
            return Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork;
        }

        public bool IsWifiConnectedForAndroid()
        {
            return Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork;
        }
    }
}
