using System;
using UnityEngine;

namespace com.RalleVel
{
    /// <summary>
    /// Runs from 0 to 1 over Duration seconds of frames, easing out, and passes the progress to
    /// Apply. This base applies nothing, so on its own it is a timed pulse with start and end events.
    /// </summary>
    public class EasingAnimation : OptimizedBehaviour, IEffectable
    {
        [SerializeField]
        private float _duration = 0.3f;

        private float _elapsed;
        private bool _isPlaying;

        public event Action<IEffectable> OnStart;
        public event Action<IEffectable> OnEnd;

        public virtual float Duration
        {
            get
            {
                return _duration;
            }
        }

        /// <summary>
        /// Restarts from the beginning. OnStart is raised before the animation counts as playing,
        /// so a handler that stops the previously running animation may safely hit this one.
        /// </summary>
        public virtual void Play()
        {
            RaiseOnStart();

            _elapsed = 0f;
            _isPlaying = true;
        }

        /// <summary>
        /// Stops where it is, without raising OnEnd.
        /// </summary>
        public virtual void Stop()
        {
            _isPlaying = false;
        }

        private void Update()
        {
            if (!_isPlaying)
                return;

            _elapsed += Time.deltaTime;

            if (_elapsed < _duration)
            {
                float t = _elapsed / _duration;
                Apply(t * (2f - t));
                return;
            }

            Apply(1f);

            // Cleared before OnEnd, so a handler may replay or deactivate this object.
            _isPlaying = false;
            RaiseOnEnd();
        }

        /// <summary>
        /// Shows the eased progress t, from 0 to 1.
        /// </summary>
        protected virtual void Apply(float t)
        {
        }

        protected void RaiseOnStart()
        {
            if (OnStart != null)
                OnStart(this);
        }

        protected void RaiseOnEnd()
        {
            if (OnEnd != null)
                OnEnd(this);
        }
    }
}
