/*
 * Runs a serialized list of EasingAnimation children in order: it subscribes to the running
 * child's OnEnd, starts the next child from that handler, and raises its own OnEnd once the index
 * passes the last child. _currentIndex is the only state it keeps, with -1 meaning idle and any
 * other value naming the running child.
 */
using UnityEngine;

namespace com.RalleVel
{
    /// <summary>
    /// Plays its animations one after another, each starting when the previous one ends. OnStart
    /// is raised at the start and OnEnd after the last one.
    /// </summary>
    public class SequenceEasingAnimation : EasingAnimation
    {
        [SerializeField]
        private EasingAnimation[] _animations = new EasingAnimation[0];

        private int _currentIndex = -1;

        /// <summary>
        /// Sum of the children's durations, so an empty list gives 0.
        /// </summary>
        public override float Duration
        {
            get
            {
                float duration = 0f;
                foreach (EasingAnimation animation in _animations)
                    duration += animation.Duration;

                return duration;
            }
        }

        public override void Play()
        {
            // Stopping first detaches any child still running, so a replay starts again from index
            // 0 and the old child's OnEnd cannot advance the sequence. Stop itself never raises
            // OnEnd.
            Stop();
            RaiseOnStart();
            PlayNext();
        }

        public override void Stop()
        {
            if (_currentIndex < 0)
                return;

            EasingAnimation current = _animations[_currentIndex];
            _currentIndex = -1;
            current.OnEnd -= Animation_OnEnd;
            current.Stop();
        }

        private void PlayNext()
        {
            _currentIndex++;

            // An empty list ends here at once, so Play raises OnStart and then OnEnd within the
            // same call.
            if (_currentIndex >= _animations.Length)
            {
                _currentIndex = -1;
                RaiseOnEnd();
                return;
            }

            _animations[_currentIndex].OnEnd += Animation_OnEnd;
            _animations[_currentIndex].Play();
        }

        private void Animation_OnEnd(IEffectable animation)
        {
            _animations[_currentIndex].OnEnd -= Animation_OnEnd;
            PlayNext();
        }

        private void OnDestroy()
        {
            Stop();
        }
    }
}
