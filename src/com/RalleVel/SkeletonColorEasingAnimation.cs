using Spine.Unity;
using UnityEngine;

namespace com.RalleVel
{
    /// <summary>
    /// Tints the skeleton on its object from the start to the end colour.
    /// </summary>
    public class SkeletonColorEasingAnimation : EasingAnimation
    {
        [SerializeField]
        private Color _startColor = Color.white;
        [SerializeField]
        private Color _endColor = Color.clear;

        private SkeletonAnimator _skeletonAnimator;

        protected override void Apply(float t)
        {
            if (_skeletonAnimator == null)
                _skeletonAnimator = GetComponent<SkeletonAnimator>();

            _skeletonAnimator.Skeleton.SetColor(Color.Lerp(_startColor, _endColor, t));
        }
    }
}
