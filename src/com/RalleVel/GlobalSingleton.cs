using UnityEngine;

namespace com.RalleVel
{
    /// <summary>
    /// One instance kept across scene loads: a second one, made by a reloaded scene, destroys
    /// itself in Awake.
    /// </summary>
    public class GlobalSingleton<T> : OptimizedBehaviour where T : GlobalSingleton<T>
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<T>();

                    if (_instance == null)
                        _instance = new GameObject(typeof(T).Name).AddComponent<T>();
                }

                return _instance;
            }
        }

        /// <summary>
        /// True while a registered instance is alive; never creates one.
        /// </summary>
        public static bool HasInstance
        {
            get
            {
                return _instance != null;
            }
        }

        protected virtual void Awake()
        {
            if (_instance != null && _instance != this)
            {
                Destroy(gameObject);
                return;
            }

            _instance = (T)this;
            DontDestroyOnLoad(gameObject);
        }
    }
}
