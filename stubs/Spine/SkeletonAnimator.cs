// Stand-in for the Spine runtime's animator and skeleton: tinting is rendering only, so they hold nothing.
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonAnimator : MonoBehaviour
    {
        public Spine.Skeleton Skeleton { get; } = new Spine.Skeleton();
    }
}

namespace Spine
{
    public class Skeleton
    {
        public void SetColor(Color color)
        {
        }
    }
}
