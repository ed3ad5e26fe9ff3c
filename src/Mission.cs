/*
 * Describes one mission: the combat level that announces it, its reward and its name. The money
 * reward is computed on first request from the reward multiplier and ProgressionController's base
 * reward for that level, and then cached. The friend reward is read directly from the Reward
 * struct. Each getter returns null when the reward is of the other type.
 */
using UnityEngine;

namespace com.RalleVel.RabbitsVsMutants
{
    /// <summary>
    /// Mission representation
    /// </summary>
    [System.Serializable]
    public class Mission
    {
        /// <summary>
        /// Level of the game required to complete mission
        /// </summary>
        [SerializeField]
        private uint _level;

        /// <summary>
        /// Mission reward
        /// </summary>
        [SerializeField]
        private Reward _reward;

        /// <summary>
        /// Mission name
        /// </summary>
        [SerializeField]
        private string _name;

        /// <summary>
        /// <see cref="_level"/>
        /// </summary>
        public uint Level
        {
            get
            {
                return _level;
            }
        }

        /// <summary>
        /// <see cref="_reward"/>
        /// </summary>
        public Reward Reward
        {
            get
            {
                return _reward;
            }
        }

        /// <summary>
        /// <see cref="_name"/>
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }
        }

        /// <summary>
        /// Current mission money reward
        /// </summary>
        private System.Numerics.BigInteger _moneyReward;

        /// <summary>
        /// Get current mission money reward
        /// </summary>
        public System.Numerics.BigInteger GetMoneyReward()
        {
            if (_reward.Type != Reward.RewardType.Money)
            {
                // Returns null for a non-money mission, so callers check Reward.Type first, as
                // MissionsController.Complete does.
                return null;
            }

            // The value is computed once and then reused. A later change to the base reward for
            // this level does not affect it. The cache field is not marked for serialization, so
            // each load starts without it.
            if (_moneyReward == null)
            {
                _moneyReward = System.Numerics.BigInteger.Multiply
                (
                    _reward.LevelMoneyMultiplierReward,
                    Singleton<ProgressionController>.Instance.GetMissionBaseMoneyReward(_level)
                );
            }

            return _moneyReward;
        }

        /// <summary>
        /// Friend reward of this mission
        /// </summary>
        public Friend GetFriendReward()
        {
            if (_reward.Type != Reward.RewardType.Friend)
            {
                // Returns null for a money mission, even though the struct may still hold a
                // friend.
                return null;
            }

            return _reward.FriendReward;
        }
    }
}
