using UnityEngine;

namespace com.RalleVel
{
    /// <summary>
    /// Pulses its scale around the scale it had when enabled, and puts that scale back when
    /// disabled.
    /// </summary>
    public class CyclicScale : OptimizedBehaviour
    {
        [SerializeField]
        private float _amplitude = 0.1f;
        [SerializeField]
        private float _period = 0.5f;

        private Vector3 _originalScale;
        private float _time;

        private void OnEnable()
        {
            _originalScale = Transform.localScale;
            _time = 0f;
        }

        private void Update()
        {
            _time += Time.deltaTime;
            Transform.localScale = _originalScale * (1f + _amplitude * Mathf.Sin(2f * Mathf.PI * _time / _period));
        }

        private void OnDisable()
        {
            Transform.localScale = _originalScale;
        }
    }
}
