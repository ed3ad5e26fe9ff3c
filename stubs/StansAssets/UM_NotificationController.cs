// Stand-in for Stan's Assets' local notification service: scheduling and cancelling print.
using System;

public class UM_NotificationController : SA.Common.Pattern.Singleton<UM_NotificationController>
{
    private int _lastId;

    public int ScheduleLocalNotification(string title, string message, int seconds)
    {
        Console.WriteLine($"[Notifications] Schedule in {seconds}s: {title}: {message}");
        return ++_lastId;
    }

    public void CancelAllLocalNotifications()
    {
        Console.WriteLine("[Notifications] Cancel all");
    }
}
