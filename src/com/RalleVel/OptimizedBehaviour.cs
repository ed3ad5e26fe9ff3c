/*
 * Hands out the component's Transform through a property that reads the engine's transform once
 * and then returns the stored reference.
 */
using UnityEngine;

namespace com.RalleVel
{
    /// <summary>
    /// MonoBehaviour that caches its transform.
    /// </summary>
    public class OptimizedBehaviour : MonoBehaviour
    {
        private Transform _transform;

        public Transform Transform
        {
            get
            {
                if (_transform == null)
                    _transform = transform;

                return _transform;
            }
        }
    }
}
