using UnityEngine;

namespace com.RalleVel
{
    /// <summary>
    /// A singleton kept across scene loads: a second one, made by a reloaded scene, destroys
    /// itself in Awake.
    /// </summary>
    public class GlobalSingleton<T> : Singleton<T> where T : GlobalSingleton<T>
    {
        protected override void Awake()
        {
            if (HasInstance && Instance != this)
            {
                Destroy(gameObject);
                return;
            }

            base.Awake();
            DontDestroyOnLoad(gameObject);
        }
    }
}
