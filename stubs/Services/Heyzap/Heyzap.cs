// Stand-in for the Heyzap ads SDK (Heyzap): fetched ads become available, shows report their states to the display listener on later frames; counts in heyzap.json.
using System;
using System.Collections.Generic;
using ServiceStandIns;

namespace Heyzap
{
    internal class HeyzapState
    {
        public const string FileName = "heyzap.json";

        public string publisherId;
        public bool noFill = false;
        public bool watchToEnd = true;
        public Dictionary<string, bool> available = new Dictionary<string, bool>();
        public Dictionary<string, int> fetches = new Dictionary<string, int>();
        public Dictionary<string, int> shows = new Dictionary<string, int>();
        public bool bannerShown;
        public string bannerPosition;

        public static T Update<T>(Func<HeyzapState, T> change)
        {
            return ServiceState.Update<HeyzapState, T>(FileName, change);
        }

        public void Count(Dictionary<string, int> counts, string kind)
        {
            int n;
            counts.TryGetValue(kind, out n);
            counts[kind] = n + 1;
        }
    }

    public static class HeyzapAds
    {
        public const int FLAG_NO_OPTIONS = 0;

        public delegate void AdDisplayListener(string state, string tag);

        public static void Start(string publisherId, int options)
        {
            HeyzapState.Update(s => s.publisherId = publisherId);
        }
    }

    // Fetch/IsAvailable/Show shared by the full-screen formats (a fetch fills unless heyzap.json says noFill): Show reports "show", then the closing states, one frame apart.
    internal class FullScreenAd
    {
        private readonly string _kind;
        private readonly bool _incentivized;
        public HeyzapAds.AdDisplayListener Listener;

        public FullScreenAd(string kind, bool incentivized)
        {
            _kind = kind;
            _incentivized = incentivized;
        }

        public void Fetch()
        {
            HeyzapState.Update(s =>
            {
                s.Count(s.fetches, _kind);
                if (!s.noFill) s.available[_kind] = true;
                return !s.noFill;
            });
        }

        public bool IsAvailable()
        {
            bool available;
            return ServiceState.Load<HeyzapState>(HeyzapState.FileName).available.TryGetValue(_kind, out available) && available;
        }

        public void Show()
        {
            bool watched = false;
            bool shown = HeyzapState.Update(s =>
            {
                bool available;
                if (!s.available.TryGetValue(_kind, out available) || !available) return false;
                s.available[_kind] = false;
                s.Count(s.shows, _kind);
                watched = s.watchToEnd;
                return true;
            });
            if (!shown)
            {
                Report("failed", 1);
                return;
            }
            Report("show", 1);
            if (_incentivized)
            {
                Report(watched ? "incentivized_result_complete" : "incentivized_result_incomplete", 2);
                Report("hide", 3);
            }
            else
            {
                Report("hide", 2);
            }
        }

        private void Report(string state, int frames)
        {
            ServiceCallbackRunner.Post(() =>
            {
                HeyzapAds.AdDisplayListener listener = Listener;
                if (listener != null) listener(state, "default");
            }, frames);
        }
    }

    public static class HZIncentivizedAd
    {
        private static readonly FullScreenAd Ad = new FullScreenAd("incentivized", true);

        public static void Fetch() { Ad.Fetch(); }
        public static bool IsAvailable() { return Ad.IsAvailable(); }
        public static void Show() { Ad.Show(); }
        public static void SetDisplayListener(HeyzapAds.AdDisplayListener listener) { Ad.Listener = listener; }
    }

    public static class HZInterstitialAd
    {
        private static readonly FullScreenAd Ad = new FullScreenAd("interstitial", false);

        public static void Fetch() { Ad.Fetch(); }
        public static bool IsAvailable() { return Ad.IsAvailable(); }
        public static void Show() { Ad.Show(); }
        public static void SetDisplayListener(HeyzapAds.AdDisplayListener listener) { Ad.Listener = listener; }
    }

    public class HZBannerShowOptions
    {
        public enum AdMobSize
        {
            BANNER
        }

        public enum FacebookSize
        {
            BANNER_HEIGHT_50
        }

        public string Position { get; set; }
        public AdMobSize SelectedAdMobSize { get; set; }
        public FacebookSize SelectedFacebookSize { get; set; }
    }

    public static class HZBannerAd
    {
        private static HeyzapAds.AdDisplayListener _listener;

        public static void ShowWithOptions(HZBannerShowOptions options)
        {
            bool filled = HeyzapState.Update(s =>
            {
                if (s.noFill) return false;
                s.bannerShown = true;
                s.bannerPosition = options.Position;
                s.Count(s.shows, "banner");
                return true;
            });
            string state = filled ? "loaded" : "error";
            ServiceCallbackRunner.Post(() =>
            {
                if (_listener != null) _listener(state, "default");
            });
        }

        public static void SetDisplayListener(HeyzapAds.AdDisplayListener listener)
        {
            _listener = listener;
        }

        public static void Hide()
        {
            HeyzapState.Update(s => s.bannerShown = false);
        }

        public static void Destroy()
        {
            HeyzapState.Update(s =>
            {
                s.bannerShown = false;
                s.bannerPosition = null;
                return true;
            });
        }
    }
}
