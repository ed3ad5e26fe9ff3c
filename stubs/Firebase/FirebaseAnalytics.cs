// Stand-in for the Firebase analytics service: prints each logged event.
using System;
using System.Collections.Generic;
using System.Text;

public static class FirebaseAnalytics
{
    public static void Init()
    {
        Console.WriteLine("[Analytics] Init");
    }

    /// <summary>
    /// Only prints the event and its parameters, where Firebase Analytics sends events to its
    /// service.
    /// </summary>
    public static void LogEvent(string name, Dictionary<string, object> parameters)
    {
        StringBuilder line = new StringBuilder("[Analytics] ").Append(name);
        if (parameters != null)
        {
            foreach (KeyValuePair<string, object> parameter in parameters)
            {
                line.Append(' ').Append(parameter.Key).Append('=').Append(parameter.Value);
            }
        }
        Console.WriteLine(line.ToString());
    }
}
