// Stand-in for the engine's runtime: frames, messages, scenes, time, input, screen, camera, application and
// log. `Engine` is the surface the start program drives in the engine's place; it renders nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<GameObject> _objects = new List<GameObject>();
        static readonly List<GameObject> _pendingDestroy = new List<GameObject>();
        static readonly Dictionary<string, Action> _scenes = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> _messages = new Dictionary<(Type, string), MethodInfo>();
        static bool _inFrame;
        static string _pendingScene;

        internal static bool Loading;
        internal static Touch[] Touches = new Touch[0];
        internal static readonly HashSet<KeyCode> KeysDown = new HashSet<KeyCode>();

        /// <summary>Set when the game calls Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Live scene objects with no parent, in creation order (prefabs left out).</summary>
        public static IEnumerable<GameObject> Roots => _objects.Where(o => o.transform.parent == null && !o.IsPrefab && !o.PendingDestroy).ToList();

        public static void RegisterScene(string name, Action build) => _scenes[name] = build;

        /// <summary>Makes an object tree a prefab: kept out of the scene, sent no messages, only cloned.</summary>
        public static void MarkAsPrefab(GameObject root)
        {
            foreach (var t in root.GetComponentsInChildren<Transform>(true))
                t.gameObject.IsPrefab = true;
        }

        /// <summary>Touches that begin this frame; they last one frame.</summary>
        public static void SetTouches(params Touch[] touches) => Touches = touches;

        public static void PressKey(KeyCode key) => KeysDown.Add(key);

        public static void SendApplicationPause(bool paused)
        {
            foreach (var behaviour in LiveBehaviours())
                if (behaviour.Awoken && behaviour.gameObject.activeInHierarchy)
                    Send(behaviour, "OnApplicationPause", paused);
        }

        /// <summary>Runs one frame: Start, FixedUpdate, Update, LateUpdate, then end-of-frame destruction.</summary>
        public static void RunFrame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Time.frameCount++;
            _inFrame = true;
            var behaviours = LiveBehaviours();
            foreach (var b in behaviours)
                if (!b.Started && Runs(b))
                {
                    b.Started = true;
                    Send(b, "Start");
                }
            // FixedUpdate is sent exactly once per frame, whatever deltaTime is. Unity runs it
            // zero or more times per frame to keep pace with its fixed timestep.
            foreach (var message in new[] { "FixedUpdate", "Update", "LateUpdate" })
                foreach (var b in behaviours)
                    if (b.Started && Runs(b))
                        Send(b, message);
            Touches = new Touch[0];
            KeysDown.Clear();
            _inFrame = false;
            DestroyPending();
            if (_pendingScene != null)
            {
                var scene = _pendingScene;
                _pendingScene = null;
                LoadScene(scene);
            }
        }

        /// <summary>Destroys every object, kept ones too, and sets the clock back: a fresh engine.</summary>
        public static void Reset()
        {
            Unload(_objects.ToList());
            _pendingDestroy.Clear();
            _pendingScene = null;
            Time.time = 0;
            Time.deltaTime = 0;
            Time.frameCount = 0;
            Touches = new Touch[0];
            KeysDown.Clear();
            QuitRequested = false;
            SceneManager.ClearHandlers();
        }

        internal static void LoadScene(string name)
        {
            // A load requested during a frame waits until that frame ends, and one requested
            // between frames runs at once. In Unity, SceneManager.LoadScene completes the load in
            // the next frame.
            if (_inFrame)
            {
                _pendingScene = name;
                return;
            }
            Unload(_objects.Where(o => !o.Root.Kept).ToList());
            Loading = true;
            try
            {
                _scenes[name]();
            }
            finally
            {
                Loading = false;
            }
            foreach (var root in Roots)
                Refresh(root);
            SceneManager.RaiseLoaded(new Scene(name));
        }

        static void Unload(List<GameObject> victims)
        {
            var behaviours = victims.SelectMany(o => o.Components).OfType<MonoBehaviour>().ToList();
            foreach (var o in victims)
                o.PendingDestroy = true;
            foreach (var b in behaviours.Where(b => b.OnEnableSent))
            {
                b.OnEnableSent = false;
                Send(b, "OnDisable");
            }
            foreach (var o in victims)
                MarkDestroyed(o);
            foreach (var b in behaviours.Where(b => b.Awoken))
                Send(b, "OnDestroy");
        }

        internal static void Register(GameObject o) => _objects.Add(o);

        /// <summary>The game destroys whole objects only; they go at the end of the frame.</summary>
        internal static void Destroy(Object target)
        {
            var o = (GameObject)target;
            if (o is null || o.Destroyed)
                return;
            foreach (var t in o.GetComponentsInChildren<Transform>(true))
                t.gameObject.PendingDestroy = true;
            _pendingDestroy.Add(o);
        }

        static void DestroyPending()
        {
            while (_pendingDestroy.Count > 0)
            {
                var o = _pendingDestroy[0];
                _pendingDestroy.RemoveAt(0);
                if (o.Destroyed)
                    continue;
                Unload(o.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject).ToList());
                o.transform.SetParent(null);
            }
        }

        static void MarkDestroyed(GameObject o)
        {
            o.Destroyed = true;
            foreach (var c in o.Components)
                c.Destroyed = true;
            _objects.Remove(o);
        }

        static List<MonoBehaviour> LiveBehaviours() =>
            _objects.Where(o => !o.IsPrefab).SelectMany(o => o.Components).OfType<MonoBehaviour>().ToList();

        static bool Runs(MonoBehaviour b) => !b.Destroyed && !b.gameObject.PendingDestroy && b.isActiveAndEnabled;

        /// <summary>Sends Awake, OnEnable and OnDisable through an object tree as its active state now asks.</summary>
        internal static void Refresh(GameObject o)
        {
            if (Loading || o.IsPrefab || o.Destroyed)
                return;
            foreach (var c in o.Components.ToList())
                if (c is MonoBehaviour b)
                    Refresh(b);
            foreach (var child in o.transform.Children.ToList())
                Refresh(child.gameObject);
        }

        internal static void Refresh(MonoBehaviour b)
        {
            var o = b.gameObject;
            if (Loading || o.IsPrefab || b.Destroyed)
                return;
            if (o.activeInHierarchy && !b.Awoken && !o.PendingDestroy)
            {
                b.Awoken = true;
                Send(b, "Awake");
            }
            bool enable = b.Awoken && o.activeInHierarchy && b.enabled && !o.PendingDestroy;
            if (enable && !b.OnEnableSent)
            {
                b.OnEnableSent = true;
                Send(b, "OnEnable");
            }
            else if (!enable && b.OnEnableSent)
            {
                b.OnEnableSent = false;
                Send(b, "OnDisable");
            }
        }

        internal static T Find<T>() where T : Object
        {
            foreach (var o in _objects)
                if (!o.IsPrefab && !o.PendingDestroy && o.activeInHierarchy)
                {
                    if (o is T found)
                        return found;
                    foreach (var c in o.Components)
                        if (c is T component)
                            return component;
                }
            return null;
        }

        /// <summary>Calls a message method found by name, private ones too, most-derived first. An exception
        /// thrown inside it is printed and the frame goes on, as in the engine.</summary>
        static void Send(MonoBehaviour target, string message, params object[] args)
        {
            var type = target.GetType();
            if (!_messages.TryGetValue((type, message), out var method))
            {
                for (var t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == args.Length);
                _messages[(type, message)] = method;
            }
            if (method == null)
                return;
            try
            {
                method.Invoke(target, args.Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError($"{e.InnerException.GetType().Name}: {e.InnerException.Message} ({type.Name}.{message})\n{e.InnerException.StackTrace}");
            }
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode { None = 0, Escape = 27 }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        public static Touch[] touches => Engine.Touches;
        public static bool GetKeyDown(KeyCode key) => Engine.KeysDown.Contains(key);
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Screen
    {
        /// <summary>
        /// The screen size is fixed at 1080 by 1920 pixels, unlike Unity, which reports the real
        /// display or window size.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
        public static int sleepTimeout { get; set; }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        /// <summary>
        /// Returns the first Camera on an active object, whether enabled or not and with no tag
        /// check. Unity returns the first enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main => Engine.Find<Camera>();

        /// <summary>Screen pixels (origin bottom left) to world units of this orthographic camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            // The camera's rotation is ignored, though Unity applies it. For an unrotated camera
            // the mapping holds: at orthographicSize 5 a pixel spans 10/1920 world units, and the
            // screen centre (540, 960) maps to the camera's own x and y.
            float unitsPerPixel = 2f * orthographicSize / Screen.height;
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * unitsPerPixel, c.y + (p.y - Screen.height / 2f) * unitsPerPixel, c.z + p.z);
        }
    }

    public static class Application
    {
        /// <summary>
        /// These three values are settable here and have fixed defaults. In Unity they are
        /// read-only and come from the platform and the player settings.
        /// </summary>
        public static string persistentDataPath { get; set; } = ".";
        public static string productName { get; set; } = "Game";
        public static string version { get; set; } = "1.0";

        /// <summary>
        /// Only logs and sets Engine.QuitRequested, so the program keeps running, unlike Unity,
        /// which ends the player.
        /// </summary>
        public static void Quit()
        {
            Debug.Log("[Application] Quit");
            Engine.QuitRequested = true;
        }

        /// <summary>
        /// Only logs the address and opens nothing, unlike Unity.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("[Application] OpenURL " + url);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TextAreaAttribute : Attribute
    {
        public TextAreaAttribute(int minLines, int maxLines) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class RequireComponent : Attribute
    {
        public readonly Type Type;
        public RequireComponent(Type type) { Type = type; }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public Scene(string name) { this.name = name; }
        public string name { get; }
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>Destroys every object not kept by DontDestroyOnLoad, builds the scene, then raises sceneLoaded.</summary>
        public static void LoadScene(string sceneName) => Engine.LoadScene(sceneName);

        internal static void RaiseLoaded(Scene scene) => sceneLoaded?.Invoke(scene, LoadSceneMode.Single);

        internal static void ClearHandlers() => sceneLoaded = null;
    }
}
