using UnityEngine;

namespace com.RalleVel
{
    /// <summary>
    /// Moves its transform's local position from the start to the end position. Both are read
    /// every frame, so they may be changed while it plays.
    /// </summary>
    public class MoveToEasingAnimation : EasingAnimation
    {
        [SerializeField]
        private Vector3 _startPosition;
        [SerializeField]
        private Vector3 _endPosition;

        public void SetStartPosition(Vector3 position)
        {
            _startPosition = position;
        }

        public void SetEndPosition(Vector3 position)
        {
            _endPosition = position;
        }

        public void SetStartPositionAsCurrentLocalPosition()
        {
            _startPosition = Transform.localPosition;
        }

        protected override void Apply(float t)
        {
            Transform.localPosition = Vector3.Lerp(_startPosition, _endPosition, t);
        }
    }
}
