using UnityEngine;

namespace com.RalleVel.RabbitsVsMutants
{
    /// <summary>
    /// Something the player can receive, with the icon shown for it.
    /// </summary>
    public interface IReward
    {
        Sprite Icon { get; }

        void GetReward();
    }
}
