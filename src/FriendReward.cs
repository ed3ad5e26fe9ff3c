/*
 * Reward asset that unlocks one friend: GetReward looks up the friend prefab in
 * FriendsController's shared state map and sets its Unlocked flag to true.
 */
using System;
using UnityEngine;

namespace com.RalleVel.RabbitsVsMutants
{
    [Serializable]
    public class FriendReward : ScriptableObject, IReward
    {
        [SerializeField]
        private Sprite _icon;
        [SerializeField]
        private Friend _rewardFriendPrefab;

        // Public methods...

        public Sprite Icon { get { return _icon; } }

        public void GetReward()
        {
            FriendsController.Instance.FriendsState[_rewardFriendPrefab].Unlocked = true;
        }
    }
}
