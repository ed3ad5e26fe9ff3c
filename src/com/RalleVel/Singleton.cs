using UnityEngine;

namespace com.RalleVel
{
    /// <summary>
    /// One instance per scene: Awake registers it, and Instance finds the scene's object or creates
    /// one when there is none.
    /// </summary>
    public class Singleton<T> : OptimizedBehaviour where T : Singleton<T>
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
            _instance = (T)this;
        }
    }
}
