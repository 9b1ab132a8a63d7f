// Stand-in for the Audience Network ad SDK (an ad service, not rebuilt): a load logs its placement
// and is answered on the next frame through the load delegate (or the error delegate while
// AdSettings.failLoads is set), and a shown ad reports its impression, then (rewarded) completion,
// then close on the next frame. No ad is ever fetched or displayed. Not the SDK's code.
using System;
using UnityEngine;

namespace AudienceNetwork
{
    public enum AdSize
    {
        BANNER_HEIGHT_50,
    }

    public enum AdPosition
    {
        CUSTOM,
        TOP,
        BOTTOM,
    }

    /// <summary>Stand-in only: set by a test to make every following load fail.</summary>
    public static class AdSettings
    {
        public static bool failLoads;
    }

    public abstract class AdBase
    {
        protected readonly string placementId;
        protected bool loaded;
        protected bool disposed;

        protected AdBase(string placementId)
        {
            this.placementId = placementId;
        }

        /// <summary>
        /// Empty in this stub, so the object gets nothing; the SDK's Register adds a handler
        /// component to it that runs the ad callbacks on Unity's main thread.
        /// </summary>
        public void Register(GameObject gameObject)
        {
        }

        public bool LoadAd()
        {
            Debug.Log("Audience Network stand-in: loading " + placementId);
            Engine.Later(() =>
            {
                if (disposed)
                    return;
                loaded = !AdSettings.failLoads;
                if (loaded)
                    Loaded();
                else
                    Failed("No fill");
            });
            return true;
        }

        protected bool ShowLater(Action show)
        {
            if (!loaded || disposed)
                return false;
            loaded = false;
            Engine.Later(show);
            return true;
        }

        public void Dispose()
        {
            disposed = true;
        }

        protected abstract void Loaded();
        protected abstract void Failed(string error);
    }

    public class AdView : AdBase
    {
        public Action AdViewDidLoad;
        public Action<string> AdViewDidFailWithError;
        public Action AdViewWillLogImpression;
        public Action AdViewDidClick;

        public AdView(string placementId, AdSize size) : base(placementId) { }

        protected override void Loaded() { AdViewDidLoad?.Invoke(); }
        protected override void Failed(string error) { AdViewDidFailWithError?.Invoke(error); }

        public bool Show(AdPosition position)
        {
            return Show(position == AdPosition.BOTTOM ? Screen.height : 0);
        }

        /// <summary>A banner stays loaded while it shows.</summary>
        public bool Show(double y)
        {
            if (!loaded || disposed)
                return false;
            Debug.Log("Audience Network stand-in: banner " + placementId + " at y " + y);
            Engine.Later(() => AdViewWillLogImpression?.Invoke());
            return true;
        }
    }

    public class RewardedVideoAd : AdBase
    {
        public Action RewardedVideoAdDidLoad;
        public Action<string> RewardedVideoAdDidFailWithError;
        public Action RewardedVideoAdDidClick;
        public Action RewardedVideoAdDidClose;
        public Action rewardedVideoAdComplete;
        public Action rewardedVideoAdWillLogImpression;

        public RewardedVideoAd(string placementId) : base(placementId) { }

        protected override void Loaded() { RewardedVideoAdDidLoad?.Invoke(); }
        protected override void Failed(string error) { RewardedVideoAdDidFailWithError?.Invoke(error); }

        public bool Show()
        {
            return ShowLater(() =>
            {
                rewardedVideoAdWillLogImpression?.Invoke();
                rewardedVideoAdComplete?.Invoke();
                RewardedVideoAdDidClose?.Invoke();
            });
        }
    }

    public class InterstitialAd : AdBase
    {
        public Action InterstitialAdDidLoad;
        public Action<string> InterstitialAdDidFailWithError;
        public Action InterstitialAdWillLogImpression;
        public Action InterstitialAdDidClick;
        public Action InterstitialAdDidClose;
        public Action interstitialAdActivityDestroyed;

        public InterstitialAd(string placementId) : base(placementId) { }

        protected override void Loaded() { InterstitialAdDidLoad?.Invoke(); }
        protected override void Failed(string error) { InterstitialAdDidFailWithError?.Invoke(error); }

        public bool Show()
        {
            return ShowLater(() =>
            {
                InterstitialAdWillLogImpression?.Invoke();
                InterstitialAdDidClose?.Invoke();
            });
        }
    }
}

namespace AudienceNetwork.Utility
{
    public interface IAdUtilityBridge
    {
        double deviceWidth();
        double deviceHeight();
        double width();
        double height();
        double convert(double deviceSize);
        void prepare();
    }

    /// <summary>Device figures from Screen: sizes in pixels, and in density-independent points at 160 dpi.</summary>
    public class AdUtilityBridgeAndroid : IAdUtilityBridge
    {
        private static double Density()
        {
            return Screen.dpi > 0 ? Screen.dpi / 160.0 : 1;
        }

        public double deviceWidth() { return Screen.width; }
        public double deviceHeight() { return Screen.height; }
        public double width() { return convert(Screen.width); }
        public double height() { return convert(Screen.height); }
        public double convert(double deviceSize) { return deviceSize / Density(); }
        public void prepare() { }
    }
}
