/*
 * Serializable reward description in which Type decides which of the other two fields applies.
 * Mission uses the money multiplier for Money and the friend for Friend. Because it is a struct,
 * reading it through Mission.Reward yields a copy.
 */
using UnityEngine;

namespace com.RalleVel.RabbitsVsMutants
{
    [System.Serializable]
    public struct Reward
    {
        public enum RewardType
        {
            Money,
            Friend
        }

        [SerializeField]
        private RewardType _type;

        [SerializeField]
        private float _levelMoneyMultiplierReward;

        [SerializeField]
        private Friend _friendReward;

        /// <summary>
        /// <see cref="_type"/>
        /// </summary>
        public RewardType Type
        {
            get
            {
                return _type;
            }
        }

        /// <summary>
        /// Mission.GetMoneyReward multiplies this by ProgressionController's base money reward for
        /// the mission's level.
        /// </summary>
        public float LevelMoneyMultiplierReward
        {
            get
            {
                return _levelMoneyMultiplierReward;
            }
        }

        public Friend FriendReward
        {
            get
            {
                return _friendReward;
            }
        }
    }
}
