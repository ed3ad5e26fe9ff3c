// Stand-in for Stan's Assets' game service manager (sign-in, achievements, leaderboards): sign-in succeeds at once, every call prints.
using System;

public enum UM_ConnectionState
{
    UNDEFINED,
    CONNECTING,
    CONNECTED,
    DISCONNECTED
}

public class UM_GameServiceManager : SA.Common.Pattern.Singleton<UM_GameServiceManager>
{
    public static event Action<UM_ConnectionState> OnConnectionStateChnaged;

    public bool IsConnected { get; private set; }

    /// <summary>
    /// The state always goes straight to CONNECTED here. The real manager reports the platform's
    /// sign-in outcome, and that sign-in can fail.
    /// </summary>
    public void Connect()
    {
        IsConnected = true;
        Console.WriteLine("[GameServices] Connect");
        OnConnectionStateChnaged?.Invoke(UM_ConnectionState.CONNECTED);
    }

    public void UnlockAchievement(string id)
    {
        Console.WriteLine($"[GameServices] UnlockAchievement {id}");
    }

    public void IncrementAchievementByCurrentSteps(string id, int steps)
    {
        Console.WriteLine($"[GameServices] IncrementAchievementByCurrentSteps {id} {steps}");
    }

    public void SubmitScore(string leaderboardId, long score)
    {
        Console.WriteLine($"[GameServices] SubmitScore {leaderboardId} {score}");
    }

    public void ShowAchievementsUI()
    {
        Console.WriteLine("[GameServices] ShowAchievementsUI");
    }

    public void ShowLeaderBoardUI(string leaderboardId)
    {
        Console.WriteLine($"[GameServices] ShowLeaderBoardUI {leaderboardId}");
    }
}
