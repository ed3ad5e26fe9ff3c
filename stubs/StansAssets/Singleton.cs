// Stand-in for Stan's Assets' singleton base: one instance per type, created on demand and kept across scene loads.
using UnityEngine;

namespace SA.Common.Pattern
{
    public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new GameObject(typeof(T).Name).AddComponent<T>();
                    DontDestroyOnLoad(_instance.gameObject);
                }
                return _instance;
            }
        }

        public static bool HasInstance => _instance != null;
    }
}
