// Stand-in for Facebook's Audience Network SDK for Unity (AudienceNetwork): banner AdView,
// InterstitialAd and RewardedVideoAd. There is never an ad: LoadAd reports "No fill" through the
// ...DidFailWithError callback at once, and Show does nothing.
using System;
using UnityEngine;

namespace AudienceNetwork
{
    public enum AdSize
    {
        BANNER_HEIGHT_50
    }

    public enum AdPosition
    {
        TOP,
        BOTTOM,
        CUSTOM
    }

    public class AdView
    {
        public Action AdViewDidLoad { get; set; }
        public Action<string> AdViewDidFailWithError { get; set; }
        public Action AdViewWillLogImpression { get; set; }
        public Action AdViewDidClick { get; set; }

        public AdView(string placementId, AdSize size)
        {
        }

        /// <summary>Nothing to attach to: the ad never shows.</summary>
        public void Register(GameObject gameObject)
        {
        }

        /// <summary>Reports "No fill" through AdViewDidFailWithError.</summary>
        public void LoadAd()
        {
            if (AdViewDidFailWithError != null)
            {
                AdViewDidFailWithError("No fill");
            }
        }

        public void Show(AdPosition position)
        {
        }

        public void Show(double y)
        {
        }

        /// <summary>Nothing to release: no ad was ever loaded.</summary>
        public void Dispose()
        {
        }
    }

    public class InterstitialAd
    {
        public Action InterstitialAdDidLoad { get; set; }
        public Action<string> InterstitialAdDidFailWithError { get; set; }
        public Action InterstitialAdWillLogImpression { get; set; }
        public Action InterstitialAdDidClick { get; set; }

        public InterstitialAd(string placementId)
        {
        }

        /// <summary>Nothing to attach to: the ad never shows.</summary>
        public void Register(GameObject gameObject)
        {
        }

        /// <summary>Reports "No fill" through InterstitialAdDidFailWithError.</summary>
        public void LoadAd()
        {
            if (InterstitialAdDidFailWithError != null)
            {
                InterstitialAdDidFailWithError("No fill");
            }
        }

        public void Show()
        {
        }

        /// <summary>Nothing to release: no ad was ever loaded.</summary>
        public void Dispose()
        {
        }
    }

    public class RewardedVideoAd
    {
        public Action RewardedVideoAdDidLoad { get; set; }
        public Action<string> RewardedVideoAdDidFailWithError { get; set; }
        public Action RewardedVideoAdDidClick { get; set; }
        public Action RewardedVideoAdDidClose { get; set; }
        public Action rewardedVideoAdComplete { get; set; }
        public Action rewardedVideoAdWillLogImpression { get; set; }

        public RewardedVideoAd(string placementId)
        {
        }

        /// <summary>Nothing to attach to: the ad never shows.</summary>
        public void Register(GameObject gameObject)
        {
        }

        /// <summary>Reports "No fill" through RewardedVideoAdDidFailWithError.</summary>
        public void LoadAd()
        {
            if (RewardedVideoAdDidFailWithError != null)
            {
                RewardedVideoAdDidFailWithError("No fill");
            }
        }

        public void Show()
        {
        }

        /// <summary>Nothing to release: no ad was ever loaded.</summary>
        public void Dispose()
        {
        }
    }
}
