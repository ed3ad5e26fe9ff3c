// Stand-in for Stan's Assets' native message box: prints the message.
using System;

public class MobileNativeMessage
{
    public MobileNativeMessage(string title, string message)
    {
        Console.WriteLine($"[Message] {title}: {message}");
    }
}
