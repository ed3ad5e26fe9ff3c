// Stand-in for the engine's object model: objects, game objects, components, transforms, and Instantiate
// cloning as the engine does it. Destroyed objects compare equal to null, the engine's rule.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        internal string _name;
        internal bool Destroyed;

        public string name
        {
            get => this is Component c ? c.gameObject._name : _name;
            set
            {
                if (this is Component c)
                    c.gameObject._name = value;
                else
                    _name = value;
            }
        }

        static bool IsNull(Object o) => o is null || o.Destroyed;

        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);
        /// <summary>
        /// Returns only the name, unlike Unity, which also appends the type in parentheses.
        /// </summary>
        public override string ToString() => name;

        public static T Instantiate<T>(T original) where T : Object => Cloner.Clone(original, null, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Cloner.Clone(original, parent, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            Cloner.Clone(original, null, (position, rotation));

        /// <summary>
        /// Engine.Destroy casts its argument to GameObject, so passing a component throws in this
        /// stub. Unity destroys just that component.
        /// </summary>
        public static void Destroy(Object obj) => Engine.Destroy(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            // The whole root is marked as kept even when the target has a parent. Unity applies
            // DontDestroyOnLoad only to root objects and warns otherwise.
            var o = target is GameObject g ? g : ((Component)target).gameObject;
            o.Root.Kept = true;
        }

        public static T FindObjectOfType<T>() where T : Object => Engine.Find<T>();
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Sends no Awake or OnEnable to the new instance, unlike Unity, which calls both during
        /// CreateInstance.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject => (T)Activator.CreateInstance(typeof(T), true);
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();
        internal bool ActiveSelf = true;
        internal bool IsPrefab;
        internal bool Kept;
        internal bool PendingDestroy;

        public GameObject() : this("New Game Object") { }

        /// <summary>A RectTransform among the types makes this an interface object.</summary>
        public GameObject(string name, params Type[] components)
        {
            _name = name;
            bool rect = components.Contains(typeof(RectTransform));
            var t = rect ? new RectTransform() : new Transform();
            t.Attach(this);
            transform = t;
            Engine.Register(this);
            foreach (var type in components.Where(c => c != typeof(RectTransform)))
                AddComponent(type);
        }

        public Transform transform { get; }

        internal GameObject Root => transform.parent == null ? this : transform.parent.gameObject.Root;

        public bool activeSelf => ActiveSelf;

        public bool activeInHierarchy => ActiveSelf && !Destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (ActiveSelf == value)
                return;
            ActiveSelf = value;
            Engine.Refresh(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(required.Type) == null)
                    AddComponent(required.Type);
            var component = (Component)Activator.CreateInstance(type, true);
            component.Attach(this);
            if (component is MonoBehaviour b)
                Engine.Refresh(b);
            return component;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type) => Components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.Destroyed);

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(found, includeInactive);
            return found.ToArray();
        }

        void Collect<T>(List<T> found, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
                return;
            found.AddRange(Components.OfType<T>());
            foreach (var child in transform.Children)
                child.gameObject.Collect(found, includeInactive);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; private set; }
        public Transform transform => gameObject.transform;

        internal void Attach(GameObject owner)
        {
            gameObject = owner;
            owner.Components.Add(this);
        }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        [SerializeField] bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value)
                    return;
                _enabled = value;
                if (this is MonoBehaviour b)
                    Engine.Refresh(b);
            }
        }

        public bool isActiveAndEnabled => _enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool Awoken;
        internal bool OnEnableSent;
        internal bool Started;
    }

    public class Transform : Component, IEnumerable<Transform>
    {
        internal readonly List<Transform> Children = new List<Transform>();
        Transform _parent;

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent
        {
            get => _parent;
            set => SetParent(value);
        }

        public void SetParent(Transform parent, bool worldPositionStays = true)
        {
            var world = position;
            var worldRotation = rotation;
            _parent?.Children.Remove(this);
            _parent = parent;
            parent?.Children.Add(this);
            if (worldPositionStays)
            {
                position = world;
                rotation = worldRotation;
            }
            Engine.Refresh(gameObject);
        }

        /// <summary>World position: the parent's position plus the local one.</summary>
        public Vector3 position
        {
            // Parent rotation and scale play no part here, though Unity applies both when it works
            // out a child's world position.
            get => _parent == null ? localPosition : _parent.position + localPosition;
            set => localPosition = _parent == null ? value : value - _parent.position;
        }

        public Quaternion rotation
        {
            get => _parent == null ? localRotation : _parent.rotation * localRotation;
            set => localRotation = _parent == null ? value : _parent.rotation.Inverse() * value;
        }

        public Vector3 right => rotation * Vector3.right;

        public void Rotate(float xAngle, float yAngle, float zAngle) => localRotation = localRotation * Quaternion.Euler(xAngle, yAngle, zAngle);

        public IEnumerator<Transform> GetEnumerator() => Children.ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition { get; set; }
        public Vector2 sizeDelta { get; set; }
        /// <summary>
        /// The rect is always centred and sized from sizeDelta alone. In Unity, rect depends on the
        /// anchors and pivot, and equals this only when the anchors coincide and the pivot is
        /// centred.
        /// </summary>
        public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);
    }

    /// <summary>Instantiate as the engine does it: a new object tree, each component a new instance whose
    /// serialized fields are copied; references into the original tree point at their copies.</summary>
    static class Cloner
    {
        internal static T Clone<T>(T original, Transform parent, (Vector3, Quaternion)? place) where T : Object
        {
            var source = original is GameObject g ? g : ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            bool loading = Engine.Loading;
            Engine.Loading = true;
            GameObject clone;
            try
            {
                clone = CloneTree(source, map);
                clone._name = source.name + "(Clone)";
                foreach (var pair in map.ToList())
                    if (pair.Key is Component c && !(c is Transform))
                        CopyFields(c, pair.Value, c.GetType(), map);
                if (parent != null)
                    clone.transform.SetParent(parent, false);
                if (place.HasValue)
                {
                    clone.transform.position = place.Value.Item1;
                    clone.transform.rotation = place.Value.Item2;
                }
            }
            finally
            {
                Engine.Loading = loading;
            }
            Engine.Refresh(clone);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var rect = source.transform as RectTransform;
            var clone = rect != null ? new GameObject(source.name, typeof(RectTransform)) : new GameObject(source.name);
            clone.ActiveSelf = source.ActiveSelf;
            map[source] = clone;
            map[source.transform] = clone.transform;
            clone.transform.localPosition = source.transform.localPosition;
            clone.transform.localRotation = source.transform.localRotation;
            clone.transform.localScale = source.transform.localScale;
            if (rect != null)
            {
                var target = (RectTransform)clone.transform;
                target.anchoredPosition = rect.anchoredPosition;
                target.sizeDelta = rect.sizeDelta;
            }
            foreach (var component in source.Components.Where(c => !(c is Transform)))
            {
                var copy = (Component)Activator.CreateInstance(component.GetType(), true);
                copy.Attach(clone);
                map[component] = copy;
            }
            foreach (var child in source.transform.Children)
                CloneTree(child.gameObject, map).transform.SetParent(clone.transform, false);
            return clone;
        }

        static bool Serialized(FieldInfo f) =>
            !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !f.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(f.FieldType)
            && (f.IsPublic || f.IsDefined(typeof(SerializeField), false));

        static void CopyFields(object source, object target, Type type, Dictionary<Object, Object> map)
        {
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (Serialized(f))
                        f.SetValue(target, Copy(f.GetValue(source), map));
        }

        static object Copy(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out var mapped) ? mapped : o;
                case string _:
                    return value;
                case Array array:
                    var newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                        newArray.SetValue(Copy(array.GetValue(i), map), i);
                    return newArray;
                case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list)
                        newList.Add(Copy(item, map));
                    return newList;
            }
            var type = value.GetType();
            // When a field's class is not marked serializable, the original and the clone end up
            // sharing the same instance. Unity does not serialize such a field, so its clone keeps
            // its own initial value.
            if (type.IsPrimitive || type.IsEnum || !type.IsSerializable)
                return value;
            var copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                ? Activator.CreateInstance(type, true)
                : RuntimeHelpers.GetUninitializedObject(type);
            CopyFields(value, copy, type, map);
            return copy;
        }
    }
}
