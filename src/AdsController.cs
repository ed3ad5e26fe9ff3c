namespace com.RalleVel.RabbitsVsMutants
{
    /// <summary>
    /// Keeps a rewarded video loaded: one at start and a new one each time a video closes.
    /// </summary>
    public class AdsController : GlobalSingleton<AdsController>
    {
        private void Start()
        {
            // Only the kept instance loads videos; a duplicate made by a reload destroys itself.
            if (Instance != this)
                return;

            GoogleMobileAd.OnRewardedVideoAdClosed += GoogleMobileAd_OnRewardedVideoAdClosed;
            GoogleMobileAd.LoadRewardedVideo();
        }

        private void OnDestroy()
        {
            GoogleMobileAd.OnRewardedVideoAdClosed -= GoogleMobileAd_OnRewardedVideoAdClosed;
        }

        /// <summary>
        /// Does nothing when no video is ready; callers listen to GoogleMobileAd's events for the
        /// outcome.
        /// </summary>
        public void ShowRewardedVideoAd()
        {
            if (GoogleMobileAd.IsRewardedVideoReady)
                GoogleMobileAd.ShowRewardedVideo();
        }

        private void GoogleMobileAd_OnRewardedVideoAdClosed()
        {
            GoogleMobileAd.LoadRewardedVideo();
        }
    }
}
