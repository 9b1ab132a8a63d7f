namespace com.lantavik.gamemgmt
{
    /// <summary>
    /// The game's ads manager: FBAds plus the interstitial period.
    /// </summary>
    public class AdsManager : FBAds
    {
        /// <summary>
        /// Seconds between interstitials.
        /// </summary>
        public int adPeriod = 60;

        public bool IsRewardedVideoAvailable()
        {
            return rewardedVideoAvailable;
        }
    }
}
