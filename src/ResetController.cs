/*
 * Controls when a full game reset may be done and carries it out. Initialize loads the saved reset
 * count and either allows a reset at once or listens for level changes until CombatController
 * reaches _resetLevel. Reset stops combat, draws a treasure, resets the player, combat, friends
 * and treasure controllers, and pays the reset reward. It then counts and saves the reset, locks
 * further resets and listens for the level again. OnCanResetChange is raised only when CanReset
 * really changes.
 */
using System;
using UnityEngine;

namespace com.RalleVel.RabbitsVsMutants
{
    // ----- class -----

    public class ResetController : Singleton<ResetController>
    {
        // ----- params -----

        [SerializeField]
        private uint _resetLevel = default;

        // ----- public members -----

        public uint ResetLevel
        {
            get
            {
                return _resetLevel;
            }
        }

        public bool CanReset
        {
            get
            {
                return _canReset;
            }
            private set
            {
                // The event is raised only on a real change, so setting true twice notifies once.
                if (value != _canReset)
                {
                    _canReset = value;
                    OnCanResetChange?.Invoke();
                }
            }
        }

        public int TotalResets
        {
            get
            {
                return _totalResets;
            }
        }

        // ----- events -----

        public event Action OnCanResetChange;

        // ----- private members -----

        private bool _canReset = default;

        private int _totalResets = default;

        // ----- protected methods -----

        private void OnDestroy()
        {
            if (CombatController.HasInstance)
            {
                CombatController.Instance.OnCurrentLevelChange -= CombatController_OnCurrentLevelChange;
            }
        }

        // ----- public methods -----

        public void Initialize()
        {
            _totalResets = GlobalSingleton<PersistanceManager>.Instance.CurrentSaveData.TotalResets;
            // If the reset level is already reached the level listener is added only after a
            // reset; otherwise it waits and unsubscribes once the level is reached.
            if (CombatController.Instance.CurrentLevel >= _resetLevel)
            {
                CanReset = true;
            }
            else
            {
                CombatController.Instance.OnCurrentLevelChange += CombatController_OnCurrentLevelChange;
            }
        }

        // ----- events methods -----

        private void CombatController_OnCurrentLevelChange()
        {
            if (CombatController.Instance.CurrentLevel >= _resetLevel)
            {
                CanReset = true;
                CombatController.Instance.OnCurrentLevelChange -= CombatController_OnCurrentLevelChange;
            }
        }

        // ----- events reactions -----

        public bool Reset(out Treasure treasureEarned, out bool lockedFriends)
        {
            if (_canReset)
            {
                // Combat is stopped before any state is reset.
                CombatController.Instance.Running = false;

                // The treasure is drawn before the controllers below are reset, so it uses the
                // pre-reset friend states.
                treasureEarned = TreasuresController.Instance.GiveRandomTreasure(out lockedFriends);

                PlayerController.Instance.Reset();
                CombatController.Instance.Reset();
                FriendsController.Instance.Reset();
                TreasuresController.Instance.Reset();
                // Added after PlayerController.Reset, so the reset reward is applied to the fresh
                // state.
                PlayerController.Instance.AddMoney(ProgressionController.Instance.ResetReward, PlayerController.MoneyChangeReason.ResetReward);

                // The counter stops at int.MaxValue, and the analytics and achievement calls
                // happen only when it grows.
                if (_totalResets < int.MaxValue)
                {                    
                    _totalResets++;
                    GlobalSingleton<AnalyticsController>.Instance.SendReset(_totalResets);
                    SA.Common.Pattern.Singleton<UM_GameServiceManager>.Instance.UnlockAchievement("achievement_dejav");
                    SA.Common.Pattern.Singleton<UM_GameServiceManager>.Instance.IncrementAchievementByCurrentSteps("achievement_wait_ive_been_here_before", _totalResets);
                    SA.Common.Pattern.Singleton<UM_GameServiceManager>.Instance.IncrementAchievementByCurrentSteps("achievement_we_are_time_traveling", _totalResets);
                }
                // Saved after the counter is updated.
                GlobalSingleton<PersistanceManager>.Instance.SaveData();
                
                // Reset is locked until the level threshold is reached again, so the level
                // listener is added back.
                CanReset = false;
                CombatController.Instance.OnCurrentLevelChange += CombatController_OnCurrentLevelChange;
                
                return true;
            }
            else
            {
                // Out parameters must be assigned even when no reset happens.
                lockedFriends = false;
                treasureEarned = null;
                return false;
            }
        }
    }
}
