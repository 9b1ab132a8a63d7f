/*
 * Loads and shows Audience Network banner, rewarded video and interstitial ads after initializing
 * the Facebook SDK. Start initializes the SDK, and its completion callback preloads one rewarded
 * video and one interstitial; banners load only when LoadBannerAd is called. Each ad kind keeps
 * its SDK object plus loaded or available flags, which SDK delegates set and which show or dispose
 * clear. Full-screen ads mute audio through AudioManager.TempMute, and interstitials also set
 * Time.timeScale to 0. The ad's delegates undo this, call the caller's success callback and
 * request the next ad. When CUtils.IsAdsRemoved is true, the rewarded and interstitial show
 * methods skip the ad and call the success callback.
 */
using AudienceNetwork;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Events;
using com.lantavik.tools;

namespace com.lantavik.gamemgmt
{
    public class FBAds : MonoBehaviour
    {
        protected AdView bannerAd = null;
        /// <summary>
        /// Becomes true only in the SDK's load delegate. ShowBannerAd checks just this flag.
        /// </summary>
        protected bool bannerAdLoaded = false;
        [Header("Do not set -------------------------------------")]
        protected RewardedVideoAd rewardedVideoAd = null;
        /// <summary>
        /// True from a successful load (or at once in the editor) until the video is shown.
        /// rewardedVideoLoadCompleted marks that an attempt has ended either way, which separates
        /// still loading from failed.
        /// </summary>
        public bool rewardedVideoAvailable = false;
        public bool rewardedVideoLoadCompleted = false;
        protected InterstitialAd interstitialAd = null;
        protected bool interstitialAdLoaded = false;

        /// <summary>
        /// When false, Start skips SDK setup and PreLoadAds does nothing. The explicit Load methods
        /// do not check it.
        /// </summary>
        public bool fbAdsEnabled = true;

        protected string rewardedVideoPlacementAndroid = "YOUR_REWARDED_VIDEO_PLACEMENT_ID_ANDROID";
        protected string rewardedVideoPlacementiOS = "YOUR_REWARDED_VIDEO_PLACEMENT_ID_IOS";

        protected string bannerPlacementAndroid = string.Empty;
        protected string bannerPlacementiOS = string.Empty;

        protected string interstitialPlacementAndroid = "YOUR_INTERSTITIAL_PLACEMENT_ID_ANDROID";
        protected string interstitialPlacementiOS = "YOUR_INTERSTITIAL_PLACEMENT_ID_IOS";

        [Header("Debug -------------------------------------")]
        public bool debug = true;

        /// <summary>
        /// Reset on each rewarded show so that the success callback and the reload run once, even
        /// though the close, complete and impression delegates all lead there.
        /// </summary>
        private bool rewardedVideoSemaphoreAvailable = true;

        private void Awake()
        {
        }

        private void DebugMsg(string msg)
        {
            if (debug)
                Debug.Log("FBAds: " + msg);
        }

        /// <summary>
        /// Initialization is asynchronous and ads are preloaded from OnFBInitComplete. If the SDK
        /// was already initialized, only ActivateApp runs and Start preloads nothing.
        /// </summary>
        public void Start()
        {
            if (!fbAdsEnabled)
            {
                DebugMsg("FB ads disabled");
                return;
            }
            DebugMsg("Start");
            if (FB.IsInitialized)
            {
                DebugMsg("Activate FB App");
                FB.ActivateApp();
            }
            else
            {
                DebugMsg("Initialize FB App");
                FB.Init(OnFBInitComplete, null);
            }
        }

        #region BANNER ADS

        /// <summary>
        /// Only Android and iOS players request a banner. Elsewhere, or with an empty placement for
        /// the platform, bannerAd stays null and the flag false. Loading is asynchronous, so the
        /// flag flips later in AdViewDidLoad.
        /// </summary>
        public void LoadBannerAd()
        {
            bannerAd = null;
            bannerAdLoaded = false;

            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                string placement = Application.platform == RuntimePlatform.IPhonePlayer ? bannerPlacementiOS : bannerPlacementAndroid;

                if (placement == string.Empty)
                {
                    bannerAdLoaded = false;
                    return;
                }

                bannerAd = new AdView(placement, AdSize.BANNER_HEIGHT_50);
                bannerAd.Register(this.gameObject);
                bannerAd.AdViewDidLoad = (delegate () {
                    DebugMsg("Ad view loaded.");
                    bannerAdLoaded = true;
                });
                bannerAd.AdViewDidFailWithError = (delegate (string error) {
                    bannerAdLoaded = false;
                    DebugMsg("Ad view failed to load with error: " + error);
                });
                bannerAd.AdViewWillLogImpression = (delegate () {
                    DebugMsg("Ad view logged impression");
                });
                bannerAd.AdViewDidClick = (delegate () {
                    DebugMsg("Ad view clicked");
                });
                bannerAd.LoadAd();
            }
        }

        /// <summary>
        /// Does nothing while the banner hasn't loaded or when ads are removed. CUSTOM uses
        /// customPosition; any other value is passed on as a preset position.
        /// </summary>
        public void ShowBannerAd(AdPosition position = AdPosition.TOP, int customPosition = 0)
        {
            if (CUtils.IsAdsRemoved())
                return;

            if (bannerAdLoaded)
            {
                DebugMsg("Show banner ad");

                if (position != AdPosition.CUSTOM)
                    bannerAd.Show(position);
                else
                    bannerAd.Show(customPosition);
            }
        }

        /// <summary>
        /// Disposes the current banner and immediately requests a new one, so a later ShowBannerAd
        /// shows the fresh banner once it loads.
        /// </summary>
        public void DisposeBannerAd()
        {
            if (bannerAd != null)
            {
                bannerAd.Dispose();
                bannerAdLoaded = false;
            }
            LoadBannerAd();
        }

        public bool IsBannerAdLoaded()
        {
            return bannerAdLoaded;
        }

        #endregion

        #region REWARDED VIDEO ADS

        /// <summary>
        /// Returns early while a video is loaded and available unless forceReload is set. Otherwise
        /// it disposes any previous ad, so only one ad object exists at a time. On Android and iOS
        /// the callbacks come from the load delegates. In the editor, OK is called synchronously
        /// without an ad object. On other platforms nothing is available and no callback runs.
        /// </summary>
        public void LoadRewardedVideoAd(UnityAction callbackLoadedOK = null, UnityAction callbackLoadedKO = null, bool forceReload = false)
        {
            if (rewardedVideoAd != null && rewardedVideoAvailable && !forceReload)
                return;

            if (rewardedVideoAd != null)
                rewardedVideoAd.Dispose();
            rewardedVideoAd = null;
            rewardedVideoAvailable = false;

            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                string placement = Application.platform == RuntimePlatform.IPhonePlayer ? rewardedVideoPlacementiOS : rewardedVideoPlacementAndroid;

                if (placement == string.Empty)
                {
                    rewardedVideoLoadCompleted = false;
                    rewardedVideoAvailable = false;
                    return;
                }
                DebugMsg("Requested video reward");

                rewardedVideoAd = new RewardedVideoAd(placement);
                rewardedVideoAd.Register(this.gameObject);

                // Set delegates to get notified on changes or when the user interacts with the ad.
                rewardedVideoAd.RewardedVideoAdDidLoad = (delegate () {
                    DebugMsg("RewardedVideo ad loaded.");
                    rewardedVideoAvailable = true;
                    rewardedVideoLoadCompleted = true;

                    if (callbackLoadedOK != null)
                    {
                        callbackLoadedOK();
                    }
                });
                rewardedVideoAd.RewardedVideoAdDidFailWithError = (delegate (string error) {
                    DebugMsg("RewardedVideo ad failed to load with error: " + error);
                    // Only loadCompleted changes. available stays false from the reset above, so
                    // ShowRewardedVideoAd takes its KO path.
                    rewardedVideoLoadCompleted = true;

                    if (callbackLoadedKO != null)
                    {
                        callbackLoadedKO();
                    }
                });
                rewardedVideoAd.RewardedVideoAdDidClick = (delegate () {
                    DebugMsg("RewardedVideo ad clicked.");
                });

                // Initiate the request to load the ad.
                rewardedVideoAd.LoadAd();
            }
            else
            {
                DebugMsg("VideoReward: Not in mobile apps");
                // The video counts as available here, but rewardedVideoAd stays null, so
                // ShowRewardedVideoAd clears the flags and calls callbackKO.
                if (Application.isEditor)
                {
                    rewardedVideoAvailable = true;
                    if (callbackLoadedOK != null)
                        callbackLoadedOK();
                }
                else
                {
                    rewardedVideoAvailable = false;
                }
                rewardedVideoLoadCompleted = true;
            }
        }

        /// <summary>
        /// Clears both flags before showing, so a second call during the ad goes to callbackKO. The
        /// OK callback fires on close, completion or impression, whichever comes first.
        /// </summary>
        public void ShowRewardedVideoAd(UnityAction callbackOK = null, UnityAction callbackKO = null)
        {
            if (CUtils.IsAdsRemoved())
            {
                if (callbackOK != null)
                    callbackOK();
                return;
            }

            if (rewardedVideoAvailable)
            {
                rewardedVideoAvailable = false;
                rewardedVideoLoadCompleted = false;

                rewardedVideoSemaphoreAvailable = true;

                if (rewardedVideoAd != null)
                {
                    // The three delegates share one body: each unmutes, and only the first to fire
                    // calls callbackOK and loads the next video. That load disposes the ad just
                    // shown because available is already false.
                    rewardedVideoAd.RewardedVideoAdDidClose = (delegate ()
                    {
                        DebugMsg("RewardedVideo Ad Did close");
                        GameManager.instance.audioManager.TempMute(false);
                        if (rewardedVideoSemaphoreAvailable)
                        {
                            rewardedVideoSemaphoreAvailable = false;
                            if (callbackOK != null)
                            {
                                callbackOK();
                            }
                            LoadRewardedVideoAd();
                        }
                    });

                    rewardedVideoAd.rewardedVideoAdComplete = (delegate ()
                    {
                        DebugMsg("RewardedVideo ad completed");
                        GameManager.instance.audioManager.TempMute(false);
                        if (rewardedVideoSemaphoreAvailable)
                        {
                            rewardedVideoSemaphoreAvailable = false;
                            if (callbackOK != null)
                            {
                                callbackOK();
                            }
                            LoadRewardedVideoAd();
                        }
                    });

                    rewardedVideoAd.rewardedVideoAdWillLogImpression = (delegate ()
                    {
                        DebugMsg("RewardedVideo will log impression");
                        GameManager.instance.audioManager.TempMute(false);
                        if (rewardedVideoSemaphoreAvailable)
                        {
                            rewardedVideoSemaphoreAvailable = false;
                            if (callbackOK != null)
                            {
                                callbackOK();
                            }
                            LoadRewardedVideoAd();
                        }
                    });

                    DebugMsg("--------TimeScale before showing ad: " + Time.timeScale);
                    // Muted just before Show; every delegate above sets the listener back to full
                    // volume.
                    GameManager.instance.audioManager.TempMute(true);
                    rewardedVideoAd.Show();
                }
                else
                {
                    if (callbackKO != null)
                    {
                        callbackKO();
                        DebugMsg("VideoAd not available: Callback KO calling");
                    }
                }
            }
            else
            {
                if (callbackKO != null)
                {
                    callbackKO();
                    DebugMsg("VideoAd not available: Callback KO calling");
                }
            }
        }

        #endregion

        #region INTERSTITIAL ADS

        /// <summary>
        /// Always disposes the previous interstitial and clears the flag first. On Android and iOS
        /// the callbacks come from the load delegates. Elsewhere only callbackLoadedOK runs and the
        /// flag stays false, so ShowInterstitialAd takes its not-loaded path.
        /// </summary>
        public void LoadInterstitialAd(UnityAction callbackLoadedOK = null, UnityAction callbackLoadedKO = null)
        {
            if (interstitialAd != null)
                interstitialAd.Dispose();
            interstitialAd = null;
            interstitialAdLoaded = false;

            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                DebugMsg("Loading interstitial");

                string placement = Application.platform == RuntimePlatform.IPhonePlayer ? interstitialPlacementiOS : interstitialPlacementAndroid;

                if (placement == string.Empty)
                {
                    interstitialAdLoaded = false;
                    return;
                }

                interstitialAd = new InterstitialAd(placement);
                interstitialAd.Register(this.gameObject);
                interstitialAd.InterstitialAdDidLoad = (delegate () {
                    DebugMsg("Interstitial Ad view loaded.");
                    interstitialAdLoaded = true;

                    if (callbackLoadedOK != null)
                    {
                        callbackLoadedOK();
                    }
                });
                interstitialAd.InterstitialAdDidFailWithError = (delegate (string error) {
                    interstitialAdLoaded = false;
                    DebugMsg("Interstitial Ad view failed to load with error: " + error);

                    if (callbackLoadedKO != null)
                    {
                        callbackLoadedKO();
                    }
                });
                interstitialAd.InterstitialAdWillLogImpression = (delegate () {
                    DebugMsg("Interstitial ad logged impression.");
                });
                interstitialAd.InterstitialAdDidClick = (delegate () {
                    DebugMsg("Interstitial ad clicked.");
                });
                interstitialAd.LoadAd();
            }
            else
            {
                DebugMsg("Interstitial: Not in mobile apps");
                if (callbackLoadedOK != null)
                {
                    callbackLoadedOK();
                }
            }

        }

        /// <summary>
        /// Same as ShowInterstitialAd with its defaults: not forced and without callbacks.
        /// </summary>
        public void ShowInterstitialAdNoCallback()
        {
            ShowInterstitialAd();
        }

        /// <summary>
        /// Outcomes: with ads removed, callbackOK. When not forced and CUtils.IsActionAvailable
        /// says no, callbackOK without an ad. When loaded, the game pauses and mutes, the ad shows,
        /// and callbackOK runs on impression. When not loaded, callbackKO.
        /// </summary>
        public void ShowInterstitialAd(bool force = false, UnityAction callbackOK = null, UnityAction callbackKO = null)
        {
            if (CUtils.IsAdsRemoved())
            {
                if (callbackOK != null)
                {
                    callbackOK();
                    DebugMsg("Interstitial: Not in mobile apps");
                    Debug.Log("Callback from ads removed");
                }

                return;
            }

            // The impression delegate records the same "show_ads" key with SetActionTime, so this
            // check paces shows by adsManager.adPeriod.
            if (force || CUtils.IsActionAvailable("show_ads", GameManager.instance.adsManager.adPeriod, true))
            {
                try
                {
                    if (interstitialAdLoaded)
                    {
                        // Captured before pausing, so every delegate restores the caller's time
                        // scale rather than a fixed value.
                        var previousTimeScale = Time.timeScale;

                        interstitialAd.InterstitialAdDidClose = (delegate () {
                            DebugMsg("Interstitial ad DID CLOSE");
                            GameManager.instance.audioManager.TempMute(false);
                            Time.timeScale = previousTimeScale;
                            Debug.Log("UN-Paused and un-muted in DID CLOSE");
                        });

                        interstitialAd.interstitialAdActivityDestroyed = (delegate () {
                            DebugMsg("Interstitial ad ACTIVITY DESTROYED");
                            GameManager.instance.audioManager.TempMute(false);
                            Time.timeScale = previousTimeScale;
                            Debug.Log("UN-Paused and un-muted in Activity DESTROYED");
                        });

                        // Records the show time, then reloads; LoadInterstitialAd disposes this ad
                        // object and creates the next one. callbackOK runs before time scale and
                        // audio are restored.
                        interstitialAd.InterstitialAdWillLogImpression = (delegate () {
                            DebugMsg("Interstitial ad will log impression.");

                            CUtils.SetActionTime("show_ads");

                            interstitialAdLoaded = false;
                            LoadInterstitialAd();

                            if (callbackOK != null)
                            {
                                callbackOK();
                                DebugMsg("Callback OK from will log impresion");
                            }

                            GameManager.instance.audioManager.TempMute(false);
                            Time.timeScale = previousTimeScale;
                            Debug.Log("UN-Paused and un-muted in WILL LOG");
                        });

                        // Pause and mute happen right before Show. Each of the three delegates
                        // restores both, so whichever fires first unpauses.
                        Time.timeScale = 0;
                        GameManager.instance.audioManager.TempMute(true);
                        Debug.Log("Paused and muted");
                        interstitialAd.Show();
                    }
                    else
                    {
                        if (callbackKO != null)
                        {
                            callbackKO();
                            DebugMsg("Callback KO from not interstitial loaded");
                        }
                    }

                }
                catch (System.Exception ex)
                {
                    // Exceptions from the block are logged and not rethrown.
                    Debug.LogException(ex);
                }
            }
            else
            {
                // When pacing blocks the ad, callbackOK is called as if it had been shown.
                if (callbackOK != null)
                {
                    callbackOK();
                }
            }
        }

        /// <summary>
        /// Unlike DisposeBannerAd, no new ad is requested; LoadInterstitialAd must run before the
        /// next show.
        /// </summary>
        public void DisposeInterstitialAd()
        {
            if (interstitialAd != null)
            {
                interstitialAd.Dispose();
                interstitialAdLoaded = false;
            }
        }

        public bool IsInterstitialAdLoaded()
        {
            return interstitialAdLoaded;
        }
        #endregion
        /// <summary>
        /// Called by FB.Init from Start. It activates the app, logs login state and any access
        /// token, then preloads ads.
        /// </summary>
        private void OnFBInitComplete()
        {
            DebugMsg("OnFBInitComplete");
            FB.ActivateApp();

            string msg = string.Format("OnInitCompleteCalled IsLoggedIn='{0}' IsInitialized='{1}'",
                                        FB.IsLoggedIn,
                                        FB.IsInitialized);
            DebugMsg(msg);

            if (AccessToken.CurrentAccessToken != null)
            {
                DebugMsg("Social FB: " + AccessToken.CurrentAccessToken.ToString());
            }

            PreLoadAds();
        }
        /// <summary>
        /// Requests a rewarded video and an interstitial only when ads are enabled and the SDK is
        /// initialized. Banners are not included.
        /// </summary>
        public void PreLoadAds()
        {
            if (!fbAdsEnabled)
            {
                DebugMsg("Ads not enabled --- don't preload ads");
                return;
            }

            if (FB.IsInitialized)
            {
                LoadRewardedVideoAd();
                LoadInterstitialAd();
            }
        }
        private void OnHideUnity(bool isGameShown)
        {
            DebugMsg("Social FB. Is game shown: " + isGameShown);
        }
    }
}
