// Stand-in for Stan's Assets' native share sheet: prints what would be shared.
using System;

public static class UM_ShareUtility
{
    public static void ShareMedia(string caption, string message, UnityEngine.Texture2D texture)
    {
        Console.WriteLine($"[Share] {caption}: {message}");
    }
}
