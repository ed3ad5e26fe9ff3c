/*
 * Holds the player's money, tap-upgrade level and lifetime tap count, and turns touch input into
 * damage. Initialize loads the saved level, money and taps and then enables ticking. After that,
 * each frame's taps from TapInputController are multiplied by ProgressionController's TapDamage
 * and sent to EnemiesController. Money changes raise OnMoneyChange with the amount changed rather
 * than the new balance, and level changes notify ProgressionController before listeners.
 */
using SA.Common.Pattern;
using System;
using System.Collections.Generic;
using System.Numerics;
using UnityEngine;

namespace com.RalleVel.RabbitsVsMutants {
    public class PlayerController : Singleton<PlayerController>, ITickable {
        /// <summary>
        /// Each money change carries one of these reason tags, and every subtraction reports
        /// Purchase.
        /// </summary>
        public enum MoneyChangeReason {
            None = 0,
            SetFromPersistance,
            OfflineReward,
            OfflineDuplicateReward,
            MissionReward,
            ResetReward,
            EnemyDie,
            BossDie,
            Rabbitcorn,
            AdverRabbitcorn,
            Purchase,
        }

        public event Action OnLevelChange;
        public event Action<MoneyChangeReason, BigInteger> OnMoneyChange;
        public event Action<List<Vector2>> OnTapDamage;

        /// <summary>
        /// Changed only through Enabled, which keeps registration with UpdateManager in step and
        /// ignores repeated assignments.
        /// </summary>
        bool _enabled;

        int _totalTaps;
        uint _level = 1;
        BigInteger _money = 0;

        public bool Enabled {
            get {
                return _enabled;
            }

            set {
                if (_enabled != value) {
                    _enabled = value;
                    if (_enabled) {
                        Singleton<UpdateManager>.Instance.Add(this);
                    } else {
                        Singleton<UpdateManager>.Instance.Remove(this);
                    }
                }
            }
        }

        public uint Level {
            get {
                return _level;
            }

            set {
                // Assigning the same level is ignored. A change notifies ProgressionController
                // first, then OnLevelChange listeners.
                if (value != _level) {
                    _level = value;
                    Singleton<ProgressionController>.Instance.PlayerController_OnLevelChange();
                    if (OnLevelChange != null) {
                        OnLevelChange();
                    }
                }
            }
        }

        public BigInteger Money {
            get {
                return _money;
            }
        }

        public int TotalTaps {
            get {
                return _totalTaps;
            }
        }

        public void Initialize() {
            Level = GlobalSingleton<PersistanceManager>.Instance.CurrentSaveData.PlayerLevel;
            // This adds to the current balance instead of replacing it. From a balance of 0 the
            // result equals the saved amount, and a saved 0 raises no event.
            AddMoney(GlobalSingleton<PersistanceManager>.Instance.CurrentSaveData.Money, MoneyChangeReason.SetFromPersistance);
            _totalTaps = GlobalSingleton<PersistanceManager>.Instance.CurrentSaveData.TotalTaps;
            Enabled = true;
        }

        void OnDestroy() {
            if (Singleton<UpdateManager>.HasInstance) {
                Singleton<UpdateManager>.Instance.Remove(this);
            }
        }

        public void Tick(float realDeltaTime) {
            Tap(Singleton<TapInputController>.Instance.Taps);
        }

        /// <summary>
        /// Single-tap path: it applies one tap's damage but does not add to TotalTaps or the
        /// achievements.
        /// </summary>
        public void Tap(Vector2 tap) {
            BigInteger damage = Singleton<ProgressionController>.Instance.TapDamage;

            // Listeners are told only when TakeDamage returns true, and zero damage skips the
            // call.
            if (damage > 0 && Singleton<EnemiesController>.Instance.TakeDamage(damage)) {
                if (OnTapDamage != null) {
                    OnTapDamage(new List<Vector2>(new Vector2[] { tap }));
                }
            }
        }

        public void Tap(List<Vector2> taps) {
            if (taps.Count > 0) {
                // All taps in one frame are batched into one hit. For example, TapDamage 5 with 3
                // taps deals 15.
                BigInteger damage = Singleton<ProgressionController>.Instance.TapDamage * taps.Count;

                if (damage > 0 && Singleton<EnemiesController>.Instance.TakeDamage(damage)) {
                    // The increase is capped so the count cannot pass int.MaxValue. With
                    // _totalTaps two below the maximum, 5 taps add only 2, and at the maximum
                    // nothing is added or reported.
                    int realTab = Mathf.Min(int.MaxValue - _totalTaps, taps.Count);
                    if (realTab > 0) {
                        _totalTaps += realTab;

                        // Each achievement gets its own step count from the same total. For
                        // example, 25,000 taps report 25,000, 2,500 and 2.
                        SA.Common.Pattern.Singleton<UM_GameServiceManager>.Instance.IncrementAchievementByCurrentSteps("achievement_easy_peasy", _totalTaps);
                        SA.Common.Pattern.Singleton<UM_GameServiceManager>.Instance.IncrementAchievementByCurrentSteps("achievement_just_starting", (int)(_totalTaps / 10f));
                        SA.Common.Pattern.Singleton<UM_GameServiceManager>.Instance.IncrementAchievementByCurrentSteps("achievement_tired_finguers", (int)(_totalTaps / 10000f));
                    }

                    if (OnTapDamage != null) {
                        OnTapDamage(taps);
                    }
                }
            }
        }

        public bool UpgradeTap() {
            // The level rises only when the balance covers the cost. A false result means neither
            // money nor level changed.
            if (_money >= Singleton<ProgressionController>.Instance.TapUpgradeCost) {
                SubstractMoney(Singleton<ProgressionController>.Instance.TapUpgradeCost);
                Level++;

                return true;
            }

            return false;
        }

        public void AddMoney(BigInteger money, MoneyChangeReason reason) {
            // Non-positive amounts are ignored entirely and raise no event.
            if (money > 0) {
                _money += money;

                if (OnMoneyChange != null) {
                    OnMoneyChange(reason, money);
                }
            }
        }

        /// <summary>
        /// The balance is not checked here, so a caller must test it first, as UpgradeTap does.
        /// </summary>
        public void SubstractMoney(BigInteger money) {
            if (money > 0) {
                _money -= money;

                if (OnMoneyChange != null) {
                    OnMoneyChange(MoneyChangeReason.Purchase, money);
                }
            }
        }

        /// <summary>
        /// Unregisters from ticking and clears level and money without raising events. TotalTaps is
        /// kept.
        /// </summary>
        public void Reset() {
            Enabled = false;
            _level = 1;
            _money = 0;
        }
    }
}
