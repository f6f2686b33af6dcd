/*
 * Wraps the Facebook SDK and Audience Network in static methods for a banner, a rewarded video and
 * an interstitial ad, plus app-event logging. Start initializes the SDK, whose completion
 * activates the app and preloads the rewarded and interstitial ads. Each Load method builds a
 * fresh ad object registered on GameManager.instance, and the SDK callbacks record the outcome in
 * static flags that the Show methods read. The Show methods call the caller's callback either at
 * once, when no ad can be shown, or from an ad event. Ads load only on Android and iPhone;
 * elsewhere the loads report results without calling the SDK.
 */
using Facebook.Unity;
using AudienceNetwork;
using UnityEngine.Events;
using System.Collections.Generic;
using UnityEngine;

namespace Lantavik.ZombieGame
{
    public class FBAds : MonoBehaviour
    {

        /// <summary>
        /// Gates most of the diagnostic logs in this class.
        /// </summary>
        public static bool debug = true;

        protected static AdView bannerAd;
        /// <summary>
        /// Set only by the banner callbacks; ShowBannerAd checks this flag rather than the ad
        /// reference.
        /// </summary>
        protected static bool bannerAdLoaded = false;

        protected static RewardedVideoAd rewardedVideoAd;
        /// <summary>
        /// True means a rewarded ad can be shown now; ShowRewardedVideoAd clears it, so each loaded
        /// ad is used once.
        /// </summary>
        public static bool rewardedVideoAvailable = false;
        /// <summary>
        /// True once the last load has finished, whether it succeeded or failed, so callers can
        /// stop waiting even when no ad arrived.
        /// </summary>
        public static bool rewardedVideoLoadCompleted = false;
        /// <summary>
        /// Re-armed on each show and cleared by the first ad event to reach it, so the reward
        /// callback and the follow-up load run once per show.
        /// </summary>
        private static bool rewardedVideoSemaphoreAvailable = true;

        protected static InterstitialAd interstitialAd;
        protected static bool interstitialAdLoaded = false;

        protected static string rewardedVideoPlacementAndroid = "YOUR_REWARDED_VIDEO_PLACEMENT_ID_ANDROID";
        protected static string rewardedVideoPlacementiOS = "YOUR_REWARDED_VIDEO_PLACEMENT_ID_IOS";
        protected static string bannerPlacementAndroid = string.Empty;
        protected static string bannerPlacementiOS = string.Empty;
        protected static string interstitialPlacementAndroid = "YOUR_INTERSTITIAL_PLACEMENT_ID_ANDROID";
        protected static string interstitialPlacementiOS = "YOUR_INTERSTITIAL_PLACEMENT_ID_IOS";

        private void Awake()
        {
        }

        /**
         * Basic stuff
         **/
        public static void Start()
        {
            // If the SDK is already up, only the app activation runs again. Otherwise Init runs
            // asynchronously, and OnFBInitComplete does the activation and the ad preloading once
            // it finishes.
            if (FB.IsInitialized)
            {
                FB.ActivateApp();
            } else
            {
                // Initialize the Facebook SDK
                FB.Init(delegate () {
                    OnFBInitComplete();
                });
            }

        }
                

        /**
         * Banner Ad
         **/

        // In Unity, call this to load an ad.
        public static void LoadBannerAd()
        {

            // Drops the previous banner before building a new one, so ShowBannerAd does nothing
            // until the new banner's load callback fires.
            bannerAd = null;
            bannerAdLoaded = false;
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                string placementID = bannerPlacementAndroid;

                // An empty placement ID skips creating the banner, leaving it unloaded.
                if (placementID != string.Empty)
                {

                    bannerAd = new AdView(placementID, AdSize.BANNER_HEIGHT_50);

                    // Registering needs GameManager.instance, so the singleton must exist before
                    // any ad load.
                    bannerAd.Register(GameManager.instance.gameObject);

                    // Assign callbacks
                    bannerAd.AdViewDidLoad = delegate ()
                    {
                        if (debug)
                        {
                            Debug.Log("Ad view loaded.");
                        }
                        bannerAdLoaded = true;
                    };

                    // Define callbacks for failed events
                    bannerAd.AdViewDidFailWithError = delegate (string error)
                    {
                        bannerAdLoaded = false;
                        if (debug)
                        {
                            Debug.Log("Ad view failed to load with error: " + error);
                        }
                    };

                    bannerAd.AdViewWillLogImpression = delegate () {
                        if (debug)
                        {
                            Debug.Log("Ad view logged impression.");
                        }
                    };

                    bannerAd.AdViewDidClick = delegate () {
                        if (debug)
                        {
                            Debug.Log("Ad view clicked.");
                        }
                    };

                    // Loading is asynchronous; bannerAdLoaded changes only later, in one of the
                    // callbacks above.
                    bannerAd.LoadAd();
                }
            }
        }

        public static void ShowBannerAd(AdPosition position = AdPosition.TOP, int customPosition = 0)
        {
            // When CUtils reports ads removed, nothing is shown even if a banner has loaded.
            if (CUtils.IsAdsRemoved())
            {
                return;
            }
            if (bannerAdLoaded)
            {
                // CUSTOM uses the caller's integer position in place of the enum.
                if (position == AdPosition.CUSTOM)
                {
                    bannerAd.Show(customPosition);
                }
                else
                {
                    bannerAd.Show(position);
                }
            }
        }

        public static void DisposeBannerAd()
        {
            if (bannerAd != null)
            {
                bannerAd.Dispose();
                bannerAdLoaded = false;
            }

            // A new load starts right after disposal, so this call acts as a refresh rather than
            // leaving the banner gone.
            LoadBannerAd();
        }

        public static bool IsBannerAdLoaded()
        {
            return bannerAdLoaded;
        }

        /**
         * Video Ad
         **/

        // In Unity, call this to load an ad.
        public static void LoadRewardedVideoAd(UnityAction callbackLoadedOK = null, bool forceReload = false)
        {
            // Skips a duplicate request while a loaded ad is waiting; forceReload discards that ad
            // and requests a new one.
            if (rewardedVideoAd != null && rewardedVideoAvailable && !forceReload)
            {
                return;
            }

            rewardedVideoAd = null;
            rewardedVideoAvailable = false;
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                string placementID = rewardedVideoPlacementAndroid;

                // Without a placement ID, the load is marked neither completed nor available.
                if (placementID == string.Empty)
                {
                    rewardedVideoLoadCompleted = false;
                    rewardedVideoAvailable = false;
                }
                else
                {
                    if (debug)
                    {
                        Debug.Log("Requested video reward");
                    }

                    rewardedVideoAd = new RewardedVideoAd(placementID);

                    rewardedVideoAd.Register(GameManager.instance.gameObject);

                    // Assign callbacks
                    rewardedVideoAd.RewardedVideoAdDidLoad = delegate ()
                    {
                        if (debug)
                        {
                            Debug.Log("RewardedVideo ad loaded.");
                        }
                        rewardedVideoAvailable = true;
                        // Both flags are set before the callback runs, so the callback already
                        // sees the ad as ready.
                        rewardedVideoLoadCompleted = true;

                        if (callbackLoadedOK != null)
                        {
                            callbackLoadedOK.Invoke();
                        }
                    };

                    // Define callbacks for failed events
                    rewardedVideoAd.RewardedVideoAdDidFailWithError = delegate (string error)
                    {
                        if (debug)
                        {
                            Debug.Log("RewardedVideo ad failed to load with error: " + error);
                        }

                        // A failed load marks the load completed but leaves rewardedVideoAvailable
                        // false.
                        rewardedVideoLoadCompleted = true;
                    };

                    rewardedVideoAd.RewardedVideoAdDidClick = delegate () {
                        if (debug)
                        {
                            Debug.Log("RewardedVideo ad clicked.");
                        }
                    };

                    rewardedVideoAd.LoadAd();
                }
            } else
            {
                if (debug)
                {
                    Debug.Log("VideoReward: Not in mobile apps");
                }

                // In the editor the ad is reported as available and the callback runs
                // synchronously, though rewardedVideoAd stays null. ShowRewardedVideoAd then takes
                // its null branch and calls the reward callback directly. Other non-mobile builds
                // report no ad; both cases mark the load completed.
                if (Application.isEditor)
                {
                    rewardedVideoAvailable = true;
                    if (callbackLoadedOK != null)
                    {
                        callbackLoadedOK.Invoke();
                    }
                }
                else
                {
                    rewardedVideoAvailable = false;
                }

                rewardedVideoLoadCompleted = true;
            }
        }

        public static void ShowRewardedVideoAd(UnityAction callbackOK = null)
        {
            // With ads removed, the reward callback runs at once without any ad.
            if (CUtils.IsAdsRemoved())
            {
                if (callbackOK != null) callbackOK.Invoke();
                return;
            }

            if (rewardedVideoAvailable)
            {
                // Clearing both flags makes the loaded ad one-shot: a second show before the
                // reload finishes takes the not-available branch.
                rewardedVideoAvailable = false;
                rewardedVideoLoadCompleted = false;


                // Re-armed for each show, so the handlers set below can grant exactly one reward.
                rewardedVideoSemaphoreAvailable = true;

                if (rewardedVideoAd != null)
                {
                    // Set delegates
                    rewardedVideoAd.RewardedVideoAdDidClose = delegate ()
                    {
                        if (debug)
                        {
                            Debug.Log("RewardedVideo Ad Did close");
                        }

                        if (rewardedVideoSemaphoreAvailable)
                        {
                            rewardedVideoSemaphoreAvailable = false;
                            if (callbackOK != null)
                            {
                                callbackOK.Invoke();
                            }
                            // The follow-up load runs with or without a callback.
                            LoadRewardedVideoAd();
                        }
                    };

                    rewardedVideoAd.rewardedVideoAdComplete = delegate ()
                    {
                        if (debug)
                        {
                            Debug.Log("RewardedVideo ad completed");
                        }

                        if (rewardedVideoSemaphoreAvailable)
                        {
                            rewardedVideoSemaphoreAvailable = false;
                            if (callbackOK != null)
                            {
                                callbackOK.Invoke();
                            }
                            LoadRewardedVideoAd();
                        }
                    };

                    rewardedVideoAd.rewardedVideoAdWillLogImpression = delegate ()
                    {
                        if (debug)
                        {
                            Debug.Log("RewardedVideo will log impression");
                        }

                        if (rewardedVideoSemaphoreAvailable)
                        {
                            rewardedVideoSemaphoreAvailable = false;
                            if (callbackOK != null)
                            {
                                callbackOK.Invoke();
                            }
                            LoadRewardedVideoAd();
                        }
                    };

                    rewardedVideoAd.Show();
                }
                else
                {
                    // Reached in the editor, where availability is set without an ad object; the
                    // reward callback still runs.
                    if (callbackOK != null)
                    {
                        if (debug)
                        {
                            Debug.Log("VideoAd IS null: Callback calling");
                        }

                        callbackOK.Invoke();
                    }
                    else
                    {
                        if (debug)
                        {
                            Debug.Log("VideoAD IS null: No callback to call");
                        }
                    }
                }

                
            } else
            {
                // Even without an available ad, the callback runs, so the caller's continuation
                // does not depend on an ad having loaded.
                if (callbackOK != null)
                {
                    if (debug)
                    {
                        Debug.Log("VideoAd not available: Callback calling");
                    }

                    callbackOK.Invoke();
                } else
                {
                    if (debug)
                    {
                        Debug.Log("VideoAd not available: No callback to call");
                    }
                }
            }
        }

        /// <summary>
        /// Like the rewarded load, this discards the previous ad first; unlike it, there is no
        /// early return, so each call starts a new request.
        /// </summary>
        public static void LoadInterstitialAd(UnityAction callbackLoadedOK = null, UnityAction callbackLoadedKO = null)
        {
            interstitialAd = null;
            interstitialAdLoaded = false;

            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                if (debug)
                {
                    Debug.Log("Loading interstitial");
                }

                string placementID = interstitialPlacementAndroid;
                

                if (placementID == string.Empty)
                {
                    interstitialAdLoaded = false;
                }
                else
                {
                    interstitialAd = new InterstitialAd(placementID);

                    interstitialAd.Register(GameManager.instance.gameObject);

                    // Assign callbacks
                    interstitialAd.InterstitialAdDidLoad = delegate ()
                    {
                        if (debug)
                        {
                            Debug.Log("Interstitial Ad view loaded.");
                        }
                        interstitialAdLoaded = true;

                        if (callbackLoadedOK != null)
                        {
                            callbackLoadedOK.Invoke();
                        }
                    };

                    // Define callbacks for failed events
                    interstitialAd.InterstitialAdDidFailWithError = delegate (string error)
                    {
                        interstitialAdLoaded = false;
                        if (debug)
                        {
                            Debug.Log("Interstitial Ad view failed to load with error: " + error);
                        }

                        // The KO callback fires only for a failed load on mobile; the
                        // empty-placement path calls neither callback.
                        if (callbackLoadedKO != null)
                        {
                            callbackLoadedKO.Invoke();
                        }
                    };

                    interstitialAd.InterstitialAdWillLogImpression = delegate () {
                        if (debug)
                        {
                            Debug.Log("Interstitial ad logged impression.");
                        }
                    };

                    interstitialAd.InterstitialAdDidClick = delegate () {
                        if (debug)
                        {
                            Debug.Log("Interstitial ad clicked.");
                        }
                    };

                    interstitialAd.LoadAd();
                }
            } else
            {
                if (debug)
                {
                    Debug.Log("Interstitial: Not in mobile apps");
                }

                // Off mobile, the OK callback fires even though no ad exists and
                // interstitialAdLoaded stays false, so a later show takes the not-loaded branch.
                if (callbackLoadedOK != null)
                {
                    callbackLoadedOK.Invoke();
                }
            }
        }

        public static void ShowInterstitialAdNoCallback()
        {
            // Shows without forcing and without a callback, so the period check still applies.
            ShowInterstitialAd();
        }

        public static void ShowInterstitialAd(bool force = false, UnityAction callbackOK = null)
        {
            if (CUtils.IsAdsRemoved())
            {
                if (callbackOK != null)
                {
                    callbackOK.Invoke();
                    Debug.Log("Callback from ads removed");
                }
                return;
            }


            // Setting force skips the CUtils check on the "show_ads" key with GameConfig.adPeriod.
            // The impression handler below stamps the same key with SetActionTime, so the period
            // counts from the last impression.
            if (force || CUtils.IsActionAvailable("show_ads", GameManager.instance.gameConfig.adPeriod))
            {
                try
                {
                    if (interstitialAdLoaded)
                    {
                        // Replaces the impression handler set at load time, so the loader's log
                        // line no longer appears for this show. The callback runs at impression,
                        // not when the ad closes.
                        interstitialAd.InterstitialAdWillLogImpression = delegate ()
                        {
                            if (debug)
                            {
                                Debug.Log("Interstitial ad will log impression.");
                            }
                            CUtils.SetActionTime("show_ads");
                            // Clearing the flag sends later shows to the not-loaded branch until
                            // LoadInterstitialAd succeeds again.
                            interstitialAdLoaded = false;
                            if (callbackOK != null)
                            {
                                callbackOK.Invoke();
                                Debug.Log("Callback from will log impresion");
                            }
                        };
                        interstitialAd.Show();
                    }
                    else
                    {
                        if (callbackOK != null)
                        {
                            callbackOK.Invoke();
                            Debug.Log("Callback from not loaded");
                        }
                    }
                }
                catch (System.Exception e)
                {
                    // An exception from the SDK is logged and swallowed; the callback is not
                    // called on this path.
                    Debug.LogException(e);
                }
            } else
            {
                if (callbackOK != null)
                {
                    callbackOK.Invoke();
                }
            }
        }

        public static void DisposeInterstitialAd()
        {
            // Unlike DisposeBannerAd, no reload follows, and the reference is kept.
            if (interstitialAd != null)
            {
                interstitialAd.Dispose();
                interstitialAdLoaded = false;
            }
        }

        public static bool IsInterstitialAdLoaded()
        {
            return interstitialAdLoaded;
        }

        static void Log(string msg)
        {
            if (debug)
                Debug.Log("Social FB: " + msg);
        }

        static void OnFBInitComplete()
        {
            FB.ActivateApp();

            // The access token is logged only when a user is logged in.
            if (AccessToken.CurrentAccessToken != null)
                Log("Social FB: " + AccessToken.CurrentAccessToken.ToString());

            // Preloading comes after activation; PreLoadAds does nothing until FB.IsInitialized is
            // true.
            PreLoadAds();
        }

        /// <summary>
        /// The banner is not included; the rewarded and interstitial loads start with no callbacks.
        /// </summary>
        public static void PreLoadAds()
        {
            if (FB.IsInitialized)
            {
                LoadRewardedVideoAd();
                LoadInterstitialAd();
            }
        }

        static void OnHideUnity(bool isGameShown)
        {
            Log("Social FB. Is game shown: " + isGameShown);
        }

        // APP EVENTS
        #region APPEVENTS

        #region LOGGING

        public static void LogOpenAvatarPanelEvent()
        {
            FB.LogAppEvent("OpenAvatarPanel");
            if (FBAds.debug)
            {
                Debug.Log("Logging FB event 'OpenAvatarPanel'");
            }
        }

        public static void LogPurchaseAvatarEvent(int avatarIndex, int price)
        {
            // Parameters are keyed by name and sent with the event as boxed objects.
            var avatarParameters = new Dictionary<string, object>();
            avatarParameters["avatarIndex"] = avatarIndex;
            avatarParameters["price"] = price;

            FB.LogAppEvent("PurchaseAvatar", parameters: avatarParameters);
            if (FBAds.debug)
            {
                Debug.Log("Logging FB event 'PurchaseAvatar' " + avatarParameters.ToString());
            }
        }

        public static void LogUserGetCoinsEvent(string origin)
        {
            var parameters = new Dictionary<string, object>();
            parameters["origin"] = origin;

            FB.LogAppEvent("UserGetCoins", parameters: parameters);
            if (FBAds.debug)
            {
                Debug.Log("Logging FB event 'UserGetCoins' " + parameters.ToString());
            }
        }

        public static void LogPlayGameModeEvent(int numPlayers)
        {
            var parameters = new Dictionary<string, object>();
            parameters["numPlayers"] = numPlayers;
            

            FB.LogAppEvent("PlayGameMode", parameters: parameters);
            if (FBAds.debug)
            {
                Debug.Log("Logging FB event 'PlayGameMode' " + parameters.ToString());
            }
        }

        public static void LogReplayGameEvent(int numPlayers)
        {
            var parameters = new Dictionary<string, object>();
            parameters["numPlayers"] = numPlayers;


            FB.LogAppEvent("ReplayGame", parameters: parameters);
            if (FBAds.debug)
            {
                Debug.Log("Logging FB event 'ReplayGame' " + parameters.ToString());
            }
        }

        #endregion
        #endregion

    }
}
