// Stand-in for the engine's audio, animation, particle and canvas components: they hold their values (no renderer; draws nothing), and AudioSource prints what it plays.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;

        public void Play()
        {
            if (volume > 0f)
                Console.WriteLine("[Audio] play " + (clip != null ? clip.name : "(no clip)") + (loop ? " (loop)" : ""));
        }

        public void Stop()
        {
        }
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, bool> _bools = new Dictionary<string, bool>();
        private readonly HashSet<string> _triggers = new HashSet<string>();

        public void SetBool(string name, bool value)
        {
            _bools[name] = value;
        }

        public void SetTrigger(string name)
        {
            // Triggers are never cleared here, unlike Unity, which resets a trigger once a
            // transition consumes it.
            _triggers.Add(name);
        }
    }

    public class ParticleSystem : Component
    {
        public float duration = 1f;

        public MainModule main
        {
            // This returns a copy here, so setting duration on it changes nothing, unlike Unity's
            // module, which writes through.
            get { return new MainModule { duration = duration }; }
        }

        public void Play()
        {
        }

        public void Stop()
        {
        }

        public struct MainModule
        {
            public float duration;
        }
    }

    public class Canvas : Behaviour
    {
        public int sortingOrder;
    }

    public class CanvasGroup : Component
    {
        public bool interactable = true;
    }
}
