// Stand-in for the engine's art and sound assets: blank named placeholders (no renderer, no audio; draws nothing).
namespace UnityEngine
{
    public class Sprite : Object
    {
    }

    public class Texture2D : Object
    {
    }

    public class AudioClip : Object
    {
    }
}
