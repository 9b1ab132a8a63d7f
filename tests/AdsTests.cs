using System.Linq;
using AudienceNetwork;
using com.lantavik.gamemgmt;
using com.lantavik.tools;
using Facebook.Unity;
using UnityEngine;
using Xunit;

public class AdsTests
{
    // A host-set banner placement: the first commit's own placement is empty.
    class BannerAds : AdsManager { BannerAds() { bannerPlacementAndroid = "banner_id"; } }

    /// <summary>
    /// Half a second of frames lets start-up initialise the SDK and finish both preloads, so on
    /// mobile a test begins with rewarded video and interstitial loaded.
    /// </summary>
    static AdsManager Boot(RuntimePlatform platform)
    {
        Program.Start(platform);
        Engine.Run(0.5f);
        return GameManager.instance.adsManager;
    }

    // Firebase's task writes the log from the thread pool: read a copy.
    static string[] Log() { return Engine.log.ToArray(); }

    /// <summary>
    /// Counts log lines for the test placement at one y, so "0" matches a banner shown at the top
    /// and not the one placed at y 300.
    /// </summary>
    static int Banners(string at) { return Log().Count(l => l.Contains("banner banner_id at y " + at)); }

    [Fact]
    public void StartOnMobileInitialisesFacebookAndPreloadsAdsUnlessDisabled()
    {
        // Each mobile platform loads the placement carrying its own suffix and reports both ad
        // kinds ready after boot.
        foreach (RuntimePlatform platform in new[] { RuntimePlatform.Android, RuntimePlatform.IPhonePlayer })
        {
            AdsManager ads = Boot(platform);
            string placementSuffix = platform == RuntimePlatform.IPhonePlayer ? "_IOS" : "_ANDROID";
            Assert.Contains("Log: Audience Network stand-in: loading YOUR_REWARDED_VIDEO_PLACEMENT_ID" + placementSuffix, Log());
            Assert.Contains("Log: Audience Network stand-in: loading YOUR_INTERSTITIAL_PLACEMENT_ID" + placementSuffix, Log());
            Assert.True(FB.IsInitialized);
            Assert.True(ads.IsRewardedVideoAvailable());
            Assert.True(ads.IsInterstitialAdLoaded());
        }

        Program.Start(RuntimePlatform.Android);
        AdsManager off = GameManager.instance.adsManager;
        // Set after Start but before any frame runs, so start-up already sees ads disabled and
        // skips SDK initialisation and preloads.
        off.fbAdsEnabled = false;
        Engine.Run(0.5f);
        Assert.False(FB.IsInitialized);
        Assert.False(off.IsRewardedVideoAvailable());
        Assert.False(off.IsInterstitialAdLoaded());
    }

    [Fact]
    public void BannerLoadsShowsTopOrCustomAndReloadsOnDispose()
    {
        AdsManager ads = Boot(RuntimePlatform.Android);
        // The game's own manager has no banner placement, so loading gives nothing even after
        // frames, and showing logs no banner.
        ads.LoadBannerAd();
        Engine.Run(0.3f);
        Assert.False(ads.IsBannerAdLoaded());
        ads.ShowBannerAd();
        Assert.DoesNotContain(Log(), l => l.Contains("Show banner ad"));

        GameObject host = new GameObject("Banner");
        AdsManager banner = host.AddComponent<BannerAds>();
        banner.LoadBannerAd();
        Assert.False(banner.IsBannerAdLoaded());
        Engine.Frame();
        Assert.True(banner.IsBannerAdLoaded());
        banner.ShowBannerAd();
        banner.ShowBannerAd(AdPosition.CUSTOM, 300);
        Assert.Equal(1, Banners("0"));
        Assert.Equal(1, Banners("300"));

        // Disposing unloads at once and starts a reload that lands one frame later.
        banner.DisposeBannerAd();
        Assert.False(banner.IsBannerAdLoaded());
        Engine.Frame();
        Assert.True(banner.IsBannerAdLoaded());
    }

    [Fact]
    public void RewardedVideoMutesGrantsOnceUnmutesAndLoadsNext()
    {
        AdsManager ads = Boot(RuntimePlatform.Android);
        int ok = 0, ko = 0;
        // The first show mutes audio at once; the second, made while the first is still on, is
        // refused through its KO callback.
        ads.ShowRewardedVideoAd(() => ok++, () => ko++);
        Assert.Equal(0f, AudioListener.volume);
        ads.ShowRewardedVideoAd(() => ok++, () => ko++);
        Assert.Equal(1, ko);

        Engine.Run(0.3f);
        Assert.Equal(1, ok);
        Assert.Equal(1f, AudioListener.volume);
        Assert.True(ads.IsRewardedVideoAvailable());
    }

    [Fact]
    public void RewardedVideoLoadSkipsUnlessForcedAndFailedLoadGoesToKO()
    {
        AdsManager ads = Boot(RuntimePlatform.Android);
        int loadOK = 0, loadKO = 0, ok = 0, ko = 0;
        // A video is already loaded from boot, so an unforced load is skipped and loadOK never
        // runs; forcing drops it and reloads over the next frames.
        ads.LoadRewardedVideoAd(() => loadOK++, () => loadKO++);
        Engine.Run(0.3f);
        Assert.Equal(0, loadOK);
        ads.LoadRewardedVideoAd(() => loadOK++, () => loadKO++, true);
        Assert.False(ads.IsRewardedVideoAvailable());
        Engine.Run(0.3f);
        Assert.Equal(1, loadOK);

        AdSettings.failLoads = true;
        ads.LoadRewardedVideoAd(() => loadOK++, () => loadKO++, true);
        Engine.Run(0.3f);
        Assert.Equal(1, loadKO);
        Assert.False(ads.IsRewardedVideoAvailable());
        ads.ShowRewardedVideoAd(() => ok++, () => ko++);
        Engine.Run(0.3f);
        Assert.Equal((0, 1), (ok, ko));
        Assert.Equal(1f, AudioListener.volume);
    }

    [Fact]
    public void InterstitialPausesMutesRestoresStampsAndSkipsInsidePeriodUnlessForced()
    {
        AdsManager ads = Boot(RuntimePlatform.Android);
        int ok = 0, ko = 0;
        // A time scale of 0.5 shows that the ad restores the previous scale rather than resetting
        // it to 1.
        Time.timeScale = 0.5f;
        ads.ShowInterstitialAd(false, () => ok++, () => ko++);
        Assert.Equal((0f, 0f), (Time.timeScale, AudioListener.volume));
        Assert.Equal(0, ok);
        Engine.Run(0.3f);
        Assert.Equal((0.5f, 1f), (Time.timeScale, AudioListener.volume));
        Assert.Equal(1, ok);
        // A finished interstitial stamps the "show_ads" action, so it stays unavailable for
        // adPeriod, and the next interstitial is already loaded.
        Assert.False(CUtils.IsActionAvailable("show_ads", ads.adPeriod));
        Assert.True(ads.IsInterstitialAdLoaded());

        // Inside that period an unforced show skips the ad but still calls OK, without pausing; a
        // forced one ignores the period.
        ads.ShowInterstitialAd(false, () => ok++, () => ko++);
        Assert.Equal(2, ok);
        Assert.Equal(0.5f, Time.timeScale);
        Assert.True(ads.IsInterstitialAdLoaded());

        ads.ShowInterstitialAd(true, () => ok++, () => ko++);
        Assert.Equal(0f, Time.timeScale);
        Engine.Run(0.3f);
        Assert.Equal((0.5f, 1f), (Time.timeScale, AudioListener.volume));
        Assert.Equal((3, 0), (ok, ko));
    }

    [Fact]
    public void InterstitialWithNoneLoadedCallsKO()
    {
        AdsManager ads = Boot(RuntimePlatform.Android);
        int loadKO = 0, ok = 0, ko = 0;
        ads.DisposeInterstitialAd();
        Assert.False(ads.IsInterstitialAdLoaded());
        ads.ShowInterstitialAd(true, () => ok++, () => ko++);
        Assert.Equal(1, ko);

        AdSettings.failLoads = true;
        // A failed load reports through its KO callback; the next show also answers KO and leaves
        // time scale and volume at 1.
        ads.LoadInterstitialAd(null, () => loadKO++);
        Engine.Run(0.3f);
        Assert.Equal(1, loadKO);
        ads.ShowInterstitialAd(false, () => ok++, () => ko++);
        Assert.Equal((0, 2), (ok, ko));
        Assert.Equal((1f, 1f), (Time.timeScale, AudioListener.volume));
    }

    [Fact]
    public void OffMobileTakesTheCommentedPaths()
    {
        // In the macOS editor rewarded video reports available, and the rewarded show and
        // interstitial load answer at once, one OK and one KO between them; a Linux player reports
        // none.
        AdsManager ads = Boot(RuntimePlatform.OSXEditor);
        int ok = 0, ko = 0;
        Assert.True(ads.IsRewardedVideoAvailable());
        ads.ShowRewardedVideoAd(() => ok++, () => ko++);
        ads.LoadInterstitialAd(() => ok++);
        Assert.Equal((1, 1), (ok, ko));
        ads.ShowInterstitialAd(false, () => ok++, () => ko++);
        Engine.Run(0.3f);
        Assert.Equal((1, 2), (ok, ko));
        Assert.Equal((1f, 1f), (Time.timeScale, AudioListener.volume));

        Assert.False(Boot(RuntimePlatform.LinuxPlayer).IsRewardedVideoAvailable());
    }

    [Fact]
    public void AdsRemovedIsOnlyAPurchaseAndThenGrantsWithoutShowing()
    {
        AdsManager ads = Boot(RuntimePlatform.Android);
        // Showing ads does not mark them removed; only the "ads_removed" pref set to 1 does.
        ads.ShowRewardedVideoAd(() => { });
        ads.ShowInterstitialAd();
        Engine.Run(0.3f);
        Assert.False(CUtils.IsAdsRemoved());

        PlayerPrefs.SetInt("ads_removed", 1);
        int ok = 0;
        // With ads removed, both shows grant OK at once, pause and mute nothing, and leave the
        // loaded ads in place.
        ads.ShowRewardedVideoAd(() => ok++);
        ads.ShowInterstitialAd(true, () => ok++);
        Assert.Equal(2, ok);
        Assert.Equal((1f, 1f), (Time.timeScale, AudioListener.volume));
        Assert.True(ads.IsRewardedVideoAvailable());
        Assert.True(ads.IsInterstitialAdLoaded());
    }
}
