// Stand-in for the ad network's rewarded videos: loading makes one ready at once, showing plays it through at once.
using System;

public static class GoogleMobileAd
{
    public static event Action OnRewardedVideoLoaded;
    public static event Action OnRewardedVideoStarted;
    public static event Action<int> OnRewardedVideoAdFailedToLoad;
    public static event Action OnRewardedVideoAdClosed;
    public static event Action OnRewardedVideoAdLeftApplication;
    public static event Action<string, int> OnRewarded;

    public static bool IsRewardedVideoReady { get; private set; }

    public static void LoadRewardedVideo()
    {
        IsRewardedVideoReady = true;
        Console.WriteLine("[Ads] Rewarded video loaded");
        OnRewardedVideoLoaded?.Invoke();
    }

    public static void ShowRewardedVideo()
    {
        if (!IsRewardedVideoReady)
        {
            return;
        }
        IsRewardedVideoReady = false;
        Console.WriteLine("[Ads] Rewarded video shown");
        OnRewardedVideoStarted?.Invoke();
        // The reward type and amount are fixed here; a real ad reports the ones configured for its
        // ad unit.
        OnRewarded?.Invoke("reward", 1);
        OnRewardedVideoAdClosed?.Invoke();
    }
}
