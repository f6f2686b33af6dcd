/*
 * Static wrappers around the FBAds calls, each of which first checks gameConfig.adsEnabled on
 * GameManager.instance. When ads are off, load and show calls do nothing and the availability
 * checks return false. Methods that take a completion callback then call it at once, so the
 * caller's flow goes on as if the ad had ended. Interstitials are also limited by a period check
 * through CUtils unless forced. A separate path shows an interlevel ad through the lechuck API,
 * pausing time and muting audio until it ends.
 */
using UnityEngine;
using Facebook.Unity;

namespace Lantavik.ZombieGame
{
public class Ads : MonoBehaviour
{
    public static bool debug = true;
    public static bool lechuckVideoRewardAvailable = false;

    void Awake()
    {

    }

    public void Start()
    {
        // Runs on the scene instance; the static methods only need GameManager.instance and its
        // gameConfig.
        FBAds.Start();
    }

    public static void LoadBannerAd()
    {
        if (!GameManager.instance.gameConfig.adsEnabled)
        {
            return;
        }
        FBAds.LoadBannerAd();
    }

    public static void ShowBannerAd()
    {
        if (!GameManager.instance.gameConfig.adsEnabled)
        {
            return;
        }
        FBAds.ShowBannerAd(AudienceNetwork.AdPosition.TOP, 0);
    }

    public static void DisposeBannerAd()
    {
        if (!GameManager.instance.gameConfig.adsEnabled)
        {
            return;
        }

        FBAds.DisposeBannerAd();
    }

    public static bool IsBannerAdLoaded()
    {
        if (!GameManager.instance.gameConfig.adsEnabled)
        {
            return false;
        }

        return FBAds.IsBannerAdLoaded();
    }

    public static bool IsRewardedVideoAvailable()
    {
        if (!GameManager.instance.gameConfig.adsEnabled)
        {
            return false;
        }
        return FBAds.rewardedVideoAvailable;
    }

    public static void LoadRewardedVideoAd(UnityEngine.Events.UnityAction callbackLoadedOK = null, bool forceReload = false)
    {
        if (!GameManager.instance.gameConfig.adsEnabled)
        {
            return;
        }
        FBAds.LoadRewardedVideoAd(callbackLoadedOK, forceReload);
    }

    public static void ShowRewardedVideoAd(UnityEngine.Events.UnityAction callbackOK = null)
    {
        if (!GameManager.instance.gameConfig.adsEnabled)
        {
            // With ads off the reward callback still runs, so the caller grants the reward without
            // a video.
            if (callbackOK != null)
            {
                callbackOK();
            }

            return;
        }

        FBAds.ShowRewardedVideoAd(callbackOK);
    }

    public static void LoadInterstitialAd(
        UnityEngine.Events.UnityAction callbackLoadedOK = null
        , UnityEngine.Events.UnityAction callbackLoadedKO = null
        )
    {
        if (!GameManager.instance.gameConfig.adsEnabled)
        {
            // With ads off the failure callback runs, not the success one.
            if (callbackLoadedKO != null)
            {
                callbackLoadedKO();
            }

            return;
        }

        FBAds.LoadInterstitialAd(callbackLoadedOK, callbackLoadedKO);
    }

    public static void ShowInterstitialAdNoCallback()
    {
        if (!GameManager.instance.gameConfig.adsEnabled)
        {
            return;
        }

        ShowInterstitialAd();
    }

    public static void ShowInterstitialAd(bool force = false, UnityEngine.Events.UnityAction callbackOK = null)
    {
        if (!GameManager.instance.gameConfig.adsEnabled)
        {
            if (callbackOK != null)
            {
                callbackOK();
            }

            return;
        }

        // The "show_ads" action with adPeriod as its interval decides whether enough time has
        // passed; force skips this check.
        if (force || CUtils.IsActionAvailable("show_ads", GameManager.instance.gameConfig.adPeriod, true))
        { 
            FBAds.ShowInterstitialAd(force, callbackOK);
        }else
        {
            Log("AD PERIOD skipped");
            // A skipped ad still calls callbackOK, so the caller is not left waiting.
            if (callbackOK != null)
            {
                callbackOK();
            }
        }
    }

    public static void DisposeInterstitialAd()
    {
        if (!GameManager.instance.gameConfig.adsEnabled)
        {
            return;
        }

        FBAds.DisposeInterstitialAd();
    }

    public static bool IsInterstitialAdLoaded()
    {
        if (!GameManager.instance.gameConfig.adsEnabled)
        {
            return false;
        }

        return FBAds.IsInterstitialAdLoaded();
    }

    private static void Log(string msg)
    {
        if (debug)
        {
            Debug.Log("FB: " + msg);
        }
    }

    public static void PreLoadAds()
    {
        // Unlike the other methods, this calls FBAds directly, without the adsEnabled check, and
        // only once the Facebook SDK reports it is initialised.
        if (FB.IsInitialized)
        {
            FBAds.LoadRewardedVideoAd();
            FBAds.LoadInterstitialAd();
        }
    }

    protected static void LechuckShowInterstitial(UnityEngine.Events.UnityAction callbackOK = null)
    {
        if (GameManager.instance.IsLechuckApiReady())
        {
            // timeScale 0 pauses scaled-time gameplay while the ad plays, and TempMute silences
            // the listener.
            Time.timeScale = 0;
            GameManager.instance.audioManager.TempMute(true);
            GameManager.instance.lechuck.api.showInterlevelAd(
                    delegate (LeChuckAPI.Api.InterlevelAd interlevelAd)
                    {
                        // Only the endOk and endKo events restore time and sound and run the
                        // callback, so the game resumes after success and after failure alike.
                        if (interlevelAd.adEvent == "endOk" || interlevelAd.adEvent == "endKo")
                        {
                            GameManager.instance.firstInterstitial = false;
                            if (callbackOK != null)
                            {
                                callbackOK();
                            }

                            Time.timeScale = 1;
                            GameManager.instance.audioManager.TempMute(false);
                        }
                        // Runs for every ad event and uses the same "show_ads" key that
                        // ShowInterstitialAd checks against adPeriod.
                        CUtils.SetActionTime("show_ads");
                    }
                    , "https://ads.example/video/tags.php?id=undead2048&type=desktop"
                    , true
                    , true
                );
        }
        else
        {
            // Without a ready API the callback runs at once, so the caller's flow continues.
            if (callbackOK != null)
            {
                callbackOK();
            }
        }
    }

}
}
