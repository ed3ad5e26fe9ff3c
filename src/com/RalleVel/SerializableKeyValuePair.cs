using System;
using UnityEngine;

namespace com.RalleVel
{
    /// <summary>
    /// Key and value pair the serializer can store; subclass it with concrete types to use it.
    /// </summary>
    [Serializable]
    public class SerializableKeyValuePair<TKey, TValue>
    {
        [SerializeField]
        private TKey _key;
        [SerializeField]
        private TValue _value;

        public TKey Key
        {
            get
            {
                return _key;
            }
        }

        public TValue Value
        {
            get
            {
                return _value;
            }
        }
    }
}
