/*
 * ScriptableObject reward that pays money growing linearly with the player's level, recorded under
 * the mission-reward reason.
 */
using System;
using UnityEngine;

namespace com.RalleVel.RabbitsVsMutants
{
    /// <summary>
    /// Contains a money reward
    /// </summary>
    [Serializable]
    public class MoneyReward : ScriptableObject, IReward
    {
        /// <summary>
        /// Money icon
        /// </summary>
        [SerializeField]
        private Sprite _icon;

        /// <summary>
        /// Reward multiplier per player level <see cref="PlayerController.Level"/>
        /// </summary>
        [SerializeField]
        private int _levelMoneyMultiplier;

        /// <summary>
        /// <see cref="_icon"/>
        /// </summary>
        public Sprite Icon
        {
            get
            {
                return _icon;
            }
        }

        public void GetReward()
        {
            // The amount is the multiplier times the current player level. For example, a
            // multiplier of 50 at level 3 adds 150.
            Singleton<PlayerController>.Instance.AddMoney(_levelMoneyMultiplier * Singleton<PlayerController>.Instance.Level, PlayerController.MoneyChangeReason.MissionReward);
        }
    }
}
