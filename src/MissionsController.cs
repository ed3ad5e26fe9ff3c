/*
 * Tracks progress through an ordered array of missions using the index of the next mission to
 * complete, restored from save data. While missions remain, it listens for combat level changes
 * and raises OnMissionReady when the next mission's level is reached. Complete pays the reward,
 * advances the index, raises OnMissionComplete and stops listening once the array is used up.
 * PersistanceManager writes NextMissionIndex back when saving.
 */
using System;
using UnityEngine;

namespace com.RalleVel.RabbitsVsMutants
{
    public class MissionsController : Singleton<MissionsController>
    {
        [SerializeField]
        private Mission[] _missions;
        /// <summary>
        /// Index of the first mission not yet completed. A value equal to or above the array length
        /// means every mission is done.
        /// </summary>
        private int _nextMissionIndex;

        public Mission[] Missions
        {
            get
            {
                return _missions;
            }
        }

        public int NextMissionIndex
        {
            get
            {
                return _nextMissionIndex;
            }
        }

        private void OnDestroy()
        {
            if (Singleton<CombatController>.HasInstance)
            {
                // Checking HasInstance avoids touching a CombatController that may already be
                // destroyed during teardown.
                Singleton<CombatController>.Instance.OnCurrentLevelChange -= CombatController_OnCurrentLevelChange;
            }
        }

        public void Initialize()
        {
            // Needs PersistanceManager and CombatController to exist. When every mission is
            // already done, no handler is attached at all.
            _nextMissionIndex = GlobalSingleton<PersistanceManager>.Instance.CurrentSaveData.NextMissionIndex;
            if (_nextMissionIndex < _missions.Length)
            {
                Singleton<CombatController>.Instance.OnCurrentLevelChange += CombatController_OnCurrentLevelChange;
            }
        }

        private void CombatController_OnCurrentLevelChange()
        {
            // Once no mission remains, the handler detaches itself and does nothing more.
            if (_nextMissionIndex >= _missions.Length)
            {
                Singleton<CombatController>.Instance.OnCurrentLevelChange -= CombatController_OnCurrentLevelChange;
                return;
            }

            // Only an exact match raises the event. If CurrentLevel skips past the mission's level
            // without ever equaling it, this handler never announces that mission.
            if (_missions[_nextMissionIndex].Level == Singleton<CombatController>.Instance.CurrentLevel)
            {
                if (OnMissionReady != null)
                {
                    OnMissionReady.Invoke(_missions[_nextMissionIndex]);
                }
            }
        }

        /// <summary>
        /// The search starts at the next index and compares by reference. A mission already
        /// completed, or one not in the array, returns false and pays nothing. Completing a later
        /// mission skips the earlier ones: for example, with next index 2, completing the mission
        /// at 4 sets the index to 5.
        /// </summary>
        public bool Complete(Mission mission)
        {
            for (int i = _nextMissionIndex; i < _missions.Length; i++)
            {
                if (_missions[i] == mission)
                {
                    // A reward type other than these two falls through the switch without paying,
                    // but the mission still counts as completed.
                    switch (mission.Reward.Type)
                    {
                        case Reward.RewardType.Money:
                            System.Numerics.BigInteger reward = mission.GetMoneyReward();
                            Singleton<PlayerController>.Instance.AddMoney(reward, PlayerController.MoneyChangeReason.MissionReward);
                            break;
                        case Reward.RewardType.Friend:
                            Friend friendReward = mission.GetFriendReward();
                            Singleton<FriendsController>.Instance.UnlockFriend(friendReward);
                            break;
                    }

                    _nextMissionIndex = i + 1;

                    if (OnMissionComplete != null)
                    {
                        OnMissionComplete.Invoke(mission);
                    }

                    // After the last mission nothing is left to announce, so the level-change
                    // handler is detached.
                    if (_nextMissionIndex >= _missions.Length)
                    {
                        Singleton<CombatController>.Instance.OnCurrentLevelChange -= CombatController_OnCurrentLevelChange;
                    }

                    return true;
                }
            }

            return false;
        }

        public event Action<Mission> OnMissionReady;
        public event Action<Mission> OnMissionComplete;
    }
}
