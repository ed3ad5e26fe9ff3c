// Stand-in for the engine's UI components and UnityEvent: they hold their values and run their listeners (no renderer; draws nothing).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public bool preserveAspect;
    }

    public class Button : MonoBehaviour
    {
        public bool interactable = true;
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        [Serializable]
        public class ButtonClickedEvent : UnityEngine.Events.UnityEvent
        {
        }
    }

    public class Slider : MonoBehaviour
    {
        [SerializeField] private float _minValue = 0f;
        [SerializeField] private float _maxValue = 1f;
        [SerializeField] private float _value;

        public float minValue
        {
            get { return _minValue; }
            set { _minValue = value; Clamp(_value); }
        }

        public float maxValue
        {
            get { return _maxValue; }
            set { _maxValue = value; Clamp(_value); }
        }

        public float value
        {
            get { return _value; }
            // Only clamps and stores the value, with no onValueChanged event. Unity's Slider
            // notifies its listeners from this setter.
            set { Clamp(value); }
        }

        private void Clamp(float input)
        {
            if (input < _minValue)
                input = _minValue;
            else if (input > _maxValue)
                input = _maxValue;
            _value = input;
        }
    }

    public class ScrollRect : MonoBehaviour
    {
        public RectTransform viewport;
        /// <summary>
        /// A plain field here, so setting it or the two properties below moves no content. In Unity
        /// these properties scroll the content.
        /// </summary>
        public Vector2 normalizedPosition;

        public float horizontalNormalizedPosition
        {
            get { return normalizedPosition.x; }
            set { normalizedPosition.x = value; }
        }

        public float verticalNormalizedPosition
        {
            get { return normalizedPosition.y; }
            set { normalizedPosition.y = value; }
        }
    }
}

namespace UnityEngine.Events
{
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
    }

    [Serializable]
    public class UnityEvent
    {
        [SerializeField] private List<PersistentCall> _persistentCalls = new List<PersistentCall>();
        [NonSerialized] private UnityAction _listeners;

        public void AddListener(UnityAction call)
        {
            _listeners += call;
        }

        public void AddPersistentListener(Object target, string methodName)
        {
            _persistentCalls.Add(new PersistentCall { target = target, methodName = methodName });
        }

        public void Invoke()
        {
            foreach (PersistentCall call in _persistentCalls)
            {
                if (call.target == null)
                    continue;
                MethodInfo method = FindMethod(call.target.GetType(), call.methodName);
                try
                {
                    method.Invoke(call.target, null);
                }
                catch (TargetInvocationException e)
                {
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
            _listeners?.Invoke();
        }

        private static MethodInfo FindMethod(Type type, string name)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null; t = t.BaseType)
            {
                MethodInfo method = t.GetMethod(name, flags, null, Type.EmptyTypes, null);
                if (method != null)
                    return method;
            }
            throw new MissingMethodException(type.Name, name);
        }
    }
}
