using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace com.RalleVel
{
    /// <summary>
    /// Serialized list of pairs, enumerated as KeyValuePair in list order; keys are not checked
    /// for duplicates.
    /// </summary>
    [Serializable]
    public class SerializableDictionary<TKey, TValue, TPair> : IEnumerable<KeyValuePair<TKey, TValue>>
        where TPair : SerializableKeyValuePair<TKey, TValue>
    {
        [SerializeField]
        private List<TPair> _pairs = new List<TPair>();

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            foreach (TPair pair in _pairs)
                yield return new KeyValuePair<TKey, TValue>(pair.Key, pair.Value);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
