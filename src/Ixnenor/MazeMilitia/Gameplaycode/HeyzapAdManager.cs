/*
 * Wraps the Heyzap SDK for banner, interstitial and rewarded video ads. Callers pass completion
 * actions that are stored in fields, and the SDK display listeners run each stored action once and
 * then clear it. Audio is muted while an ad shows and unmuted by the listeners, and ads are
 * fetched again after they close or fail so that another one is ready. When no video is available,
 * a request falls back to an interstitial with the same callbacks. In the editor no ad is shown
 * and the completion action runs at once.
 */
using UnityEngine;
using Heyzap;
using System;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class HeyzapAdManager : MonoBehaviour
    {
        public static HeyzapAdManager Instance;

        /// <summary>
        /// Holds the action for the video being shown; it is per instance, while the interstitial
        /// and incomplete-video actions are static.
        /// </summary>
        Action completedRewardBasedVideo;
        public static Action completeInterstitialSeen;

        public delegate void RewardVideoSeen();
        public static RewardVideoSeen incompleteRewardVideoClosed;

        void OnCompletedRewardBasedVideo()
        {
            if (completedRewardBasedVideo != null)
            {
                completedRewardBasedVideo();
                // Clearing after invoking keeps a single completion from rewarding twice if the
                // listener fires again.
                completedRewardBasedVideo = null;
            }
        }

        void OnCompleteInterstitialSeen()
        {
            if (completeInterstitialSeen != null)
            {
                completeInterstitialSeen();
                completeInterstitialSeen = null;
            }
        }

        void OnIncompletedRewardBasedVideoClosed()
        {
            if (incompleteRewardVideoClosed != null)
            {
                incompleteRewardVideoClosed();
                incompleteRewardVideoClosed = null;
            }
        }


        public void HzIncentivizedAdDisplayListener(string adState, string adTag)
        {
            // Every result unmutes audio and starts a fetch for the next video before the
            // callbacks run.
            AudioManager.Instance.MuteAudio(false);
            RequestRewardBasedVideo();
            if (adState.Equals("incentivized_result_complete"))
            {
                OnCompletedRewardBasedVideo();
                // Only a fully watched video counts toward the sync threshold in
                // OnRewardVideoAdWatched.
                OnRewardVideoAdWatched();
            }
            else if (adState.Equals("incentivized_result_incomplete"))
            {
                OnIncompletedRewardBasedVideoClosed();
            }
        }

        public void HzBannerAdDisplayListener(string adState, string adTag)
        {
            if (adState == "loaded")
            {
            }
            if (adState == "error")
            {
            }
            if (adState == "click")
            {
            }
        }


        public void HzInterstitialAdDisplayListener(string adState, string adTag)
        {
            // Audio is unmuted for every state except "show", including states that need no other
            // handling.
            if (!adState.Equals("show")) AudioManager.Instance.MuteAudio(false);

            if (adState.Equals("show"))
            {
            }
            if (adState.Equals("hide"))
            {
                // On "hide" the next interstitial is fetched before the stored completion action
                // runs.
                RequestInterstitial();
                OnCompleteInterstitialSeen();
            }
            if (adState.Equals("failed"))
            {
                RequestInterstitial();
            }
            if (adState.Equals("available"))
            {
            }
            if (adState.Equals("fetch_failed"))
            {
                RequestInterstitial(); 
            }
            if (adState.Equals("audio_starting"))
            {
            }
            if (adState.Equals("audio_finished"))
            {
            }

        }

        public void ShowInterstitialAd()
        {
            HZInterstitialAd.Show();
            // The listener is attached after Show is called.
            HZInterstitialAd.SetDisplayListener(HzInterstitialAdDisplayListener);
        }

        public bool IsRewardVideoAvailable()
        {
            return HZIncentivizedAd.IsAvailable();
        }

        public bool IsInterstitialAvailable()
        {
            return HZInterstitialAd.IsAvailable();
        }

        public void BannerAd()
        {
            HZBannerAd.ShowWithOptions(new HZBannerShowOptions
            {
                Position = "bottom",
                SelectedAdMobSize = HZBannerShowOptions.AdMobSize.BANNER,
                SelectedFacebookSize = HZBannerShowOptions.FacebookSize.BANNER_HEIGHT_50
            });

            HZBannerAd.SetDisplayListener(HzBannerAdDisplayListener);
        }

        public void HideBanner()
        {
            HZBannerAd.Hide();
        }

        public void DestroyBanner()
        {
            HZBannerAd.Destroy();
        }

        public void ViewRewardBasedVideo()
        {
            // The listener is attached even when no video is available, so it receives later state
            // changes.
            if (HZIncentivizedAd.IsAvailable())
            {
                AudioManager.Instance.MuteAudio(true);
                DebugHelper.Log("Video available");
                HZIncentivizedAd.Show();                
            }
            HZIncentivizedAd.SetDisplayListener(HzIncentivizedAdDisplayListener);
        }

        /// <summary>
        /// The outcome depends on the situation: in the editor oncomplete runs immediately, with an
        /// available video it is stored for the listener, and otherwise the interstitial path is
        /// tried with both callbacks.
        /// </summary>
        public void ViewRewardBasedVideo(Action oncomplete = null, Action videoNotAvailableAction = null)
        {
            if (!Application.isEditor)
            {
                if (oncomplete != null)
                {
                    completedRewardBasedVideo = oncomplete;
                }

                if (HZIncentivizedAd.IsAvailable())
                {
                    // With no arguments this resolves to the parameterless overload, because C#
                    // prefers the overload without optional parameters, so it does not call
                    // itself.
                    ViewRewardBasedVideo();
                }
                else
                {
                    // The stored video callback is cleared so that the interstitial's listener
                    // alone owns oncomplete.
                    if (oncomplete != null) completedRewardBasedVideo = null;
                    ViewInterstitialAd(oncomplete, videoNotAvailableAction);
                    RequestRewardBasedVideo();
                }
            }
            else if (oncomplete != null)
            {
                oncomplete();
            }
           
        }

        /// <summary>
        /// Follows the same pattern for interstitials: the action is stored when one is available,
        /// and otherwise a fetch starts, the stored action is dropped and videoNotAvailableAction
        /// runs.
        /// </summary>
        public void ViewInterstitialAd(Action oncomplete = null, Action videoNotAvailableAction = null)
        {
            if (!Application.isEditor)
            {
                if (oncomplete != null)
                {
                    completeInterstitialSeen = oncomplete;
                }

                if (HZInterstitialAd.IsAvailable())
                {
                    AudioManager.Instance.MuteAudio(true);
                    HZInterstitialAd.Show();
                }
                else
                {
                    RequestInterstitial();
                    // When oncomplete is null, an action stored earlier in the static field is
                    // left in place.
                    if (oncomplete != null) completeInterstitialSeen = null;
                    if (videoNotAvailableAction != null)
                    {
                        videoNotAvailableAction();
                    }
                }

                HZInterstitialAd.SetDisplayListener(HzInterstitialAdDisplayListener);
            }
            else if (oncomplete != null)
            {
                oncomplete();
            }
        }

        void OnRewardVideoAdWatched()
        {
            // The count is kept in PlayerPrefs across sessions; with a threshold of 3 the third
            // completed video calls SyncOnVideoAd and resets the count to 0.
            int count = PlayerPrefs.GetInt("rewardVideo", 0);
            count = count + 1;
            if (count >= UpdateChecker.Instance.VideoWatchCountForSync)
            {
                DebugHelper.Log("Syncing from VideoAd");
                AWSManager.Instance.SyncOnVideoAd();
                count = 0;
            }

            PlayerPrefs.SetInt("rewardVideo", count);
        }

        void RequestRewardBasedVideo()
        {
            HZIncentivizedAd.Fetch();
        }

        void RequestInterstitial()
        {
            HZInterstitialAd.Fetch();
        }

        void Awake()
        {
            Utility.InitializeSingleton(ref Instance, this, true);
        }


        void Start()
        {
            HeyzapAds.Start("YOUR_HEYZAP_PUBLISHER_ID", HeyzapAds.FLAG_NO_OPTIONS);
            // Both ad types are fetched at startup so that an ad can be available on the first
            // request.
            RequestRewardBasedVideo();
            RequestInterstitial();
        }
    }
}
