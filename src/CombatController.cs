/*
 * Drives wave and level progression in battle. PreInitialize loads the saved level and wave, and
 * Initialize then schedules the first spawn, which reads that wave. Each time the current enemy
 * dies, CurrentEnemyDie pays the reward and schedules the next wave after _waveSpawnTime, and
 * SetWave spawns through EnemiesController, with the last wave spawning the boss. While a boss is
 * up, this object is registered with UpdateManager so Tick counts down the boss timer. Fight and
 * escape requests set a flag and kill the current enemy, so the next CurrentEnemyDie takes the
 * forced path instead of paying out.
 */
using MovementEffects;
using SA.Common.Pattern;
using System;
using UnityEngine;

namespace com.RalleVel.RabbitsVsMutants {
    public class CombatController : Singleton<CombatController>, ITickable {
        /// <summary>
        /// Waves per level. The last wave spawns the boss, and after it NextWave moves to the next
        /// level at wave 1.
        /// </summary>
        public const int LEVEL_WAVES = 10;
        public event Action OnCurrentWaveChange;
        public event Action OnCurrentLevelChange;
        public event Action OnBossTimeLeftChange;

        #region Serialize args

        [SerializeField]
        private float _waveSpawnTime;
        [SerializeField]
        private float _bossTime;
        #endregion

        #region Privates args
        /// <summary>
        /// This starts at 1 and is not loaded here. It rises only through the CurrentLevel setter,
        /// so loading a saved level above 1 in PreInitialize also makes that level the best.
        /// </summary>
        private uint _bestLevel = 1;
        private uint _currentLevel = 1;
        private byte _currentWave = 1;
        private float _bossTimeLeft;
        /// <summary>
        /// Set by EscapeFromBoss and FightBoss and cleared by the delayed LastWave and BossWave, so
        /// repeated requests before the next wave spawns are ignored.
        /// </summary>
        private bool _forceEscapeBoss;
        private bool _forceFightBoss;
        /// <summary>
        /// True from the boss spawn until the boss is killed or FightBoss is called. Escaping
        /// leaves it true, which keeps the level looping on wave 9.
        /// </summary>
        private bool _canFightBoss;
        private bool _running;
        #endregion

        #region Properties
        public uint BestLevel {
            get {
                return _bestLevel;
            }
        }

        public float BossTime {
            get {
                return _bossTime;
            }
        }

        public uint CurrentLevel {
            get {
                return _currentLevel;
            }

            private set {
                // On a real change the steps run in order: analytics, best-level update with
                // achievement and leaderboard, ProgressionController, then listeners. Assigning
                // the same level does nothing.
                if (_currentLevel != value) {
                    _currentLevel = value;

                    // Enviar el nivel a firebase analytics.
                    GlobalSingleton<AnalyticsController>.Instance.SendLevel(_currentLevel, Singleton<ResetController>.Instance.TotalResets);

                    if (_currentLevel > _bestLevel) {
                        _bestLevel = _currentLevel;

                        if (_bestLevel == 101) {
                            SA.Common.Pattern.Singleton<UM_GameServiceManager>.Instance.UnlockAchievement("achievement_the_world_is_safe");
                        }

                        SA.Common.Pattern.Singleton<UM_GameServiceManager>.Instance.SubmitScore("leaderboard_level_ranking", _bestLevel);
                    }

                    Singleton<ProgressionController>.Instance.CombatController_OnCurrentLevelChange();

                    if (OnCurrentLevelChange != null) {
                        OnCurrentLevelChange();
                    }
                }
            }
        }

        public byte CurrentWave {
            get {
                return _currentWave;
            }

            private set {
                if (_currentWave != value) {
                    _currentWave = value;
                    if (OnCurrentWaveChange != null) {
                        OnCurrentWaveChange();
                    }
                }
            }
        }

        public bool CanFightBoss {
            get {
                return _canFightBoss;
            }
        }

        public float BossTimeLeft {
            get {
                return _bossTimeLeft;
            }

            private set {
                // The value is clamped at zero so the countdown never goes negative, and the event
                // fires only on an actual change.
                if (value <= 0) {
                    value = 0;
                }

                if (_bossTimeLeft != value) {
                    _bossTimeLeft = value;
                    if (OnBossTimeLeftChange != null) {
                        OnBossTimeLeftChange();
                    }
                }
            }
        }

        public bool Running {
            get {
                return _running;
            }
            set {
                _running = value;
            }
        }
        #endregion

        void OnDestroy() {
            if (Singleton<UpdateManager>.HasInstance) {
                Singleton<UpdateManager>.Instance.Remove(this);
            }
        }

        public void PreInitialize() {
            // These assignments go through the setters, so saved values that differ from the
            // current ones raise the level and wave events.
            CurrentLevel = GlobalSingleton<PersistanceManager>.Instance.CurrentSaveData.CombatLevel;
            CurrentWave = GlobalSingleton<PersistanceManager>.Instance.CurrentSaveData.CombatWave;
        }

        public void Initialize() {
            Timing.CallDelayed(_waveSpawnTime, SetWave);
            _running = true;
        }

        public void CurrentEnemyDie() {
            // A forced fight or escape skips the reward, so the enemy killed by FightBoss or
            // EscapeFromBoss pays nothing.
            if (_forceFightBoss) {
                Timing.CallDelayed(_waveSpawnTime, BossWave);
            } else if (_forceEscapeBoss) {
                Timing.CallDelayed(_waveSpawnTime, LastWave);
            } else {
                // Boss kills pay BossReward and other kills pay EnemiesReward, each multiplied by
                // MoneyMultiply while that power-up is active. For example, a reward of 50 with
                // multiplier 2 pays 100.
                if (Singleton<PowerUpsController>.Instance.MoneyMultiplyActive) {
                    if (Singleton<EnemiesController>.Instance.IsBoss) {
                        Singleton<PlayerController>.Instance.AddMoney(Singleton<ProgressionController>.Instance.BossReward * Singleton<PowerUpsController>.Instance.MoneyMultiply, PlayerController.MoneyChangeReason.BossDie);
                    } else {
                        Singleton<PlayerController>.Instance.AddMoney(Singleton<ProgressionController>.Instance.EnemiesReward * Singleton<PowerUpsController>.Instance.MoneyMultiply, PlayerController.MoneyChangeReason.EnemyDie);
                    }
                } else if (Singleton<EnemiesController>.Instance.IsBoss) {
                    Singleton<PlayerController>.Instance.AddMoney(Singleton<ProgressionController>.Instance.BossReward, PlayerController.MoneyChangeReason.BossDie);
                } else {
                    Singleton<PlayerController>.Instance.AddMoney(Singleton<ProgressionController>.Instance.EnemiesReward, PlayerController.MoneyChangeReason.EnemyDie);
                }

                // A dead boss ends the countdown, so the timer cannot trigger an escape
                // afterwards.
                if (Singleton<EnemiesController>.Instance.IsBoss) {
                    _canFightBoss = false;
                    Singleton<UpdateManager>.Instance.Remove(this);
                }

                Timing.CallDelayed(_waveSpawnTime, NextWave);
            }
        }

        void SetWave() {
            bool spawnBoss = _currentWave == LEVEL_WAVES;

            Singleton<EnemiesController>.Instance.Spawn(spawnBoss);

            if (spawnBoss) {
                _canFightBoss = true;
                // This writes the field directly, so the refill raises no OnBossTimeLeftChange and
                // listeners first hear of it at the first decrement.
                _bossTimeLeft = _bossTime;
                Singleton<UpdateManager>.Instance.Add(this);
            }
        }

        void NextWave() {
            if (_currentWave < LEVEL_WAVES) {
                // Wave 9 repeats while a boss is pending. After an escape, LastWave puts the level
                // back on wave 9, and it stays there until FightBoss clears _canFightBoss and
                // BossWave jumps to wave 10.
                if (!_canFightBoss || _currentWave != 9) {
                    CurrentWave++;
                }
            } else {
                CurrentLevel++;
                CurrentWave = 1;
            }

            SetWave();
        }

        void BossWave() {
            _forceFightBoss = false;
            CurrentWave = LEVEL_WAVES;
            SetWave();
        }

        void LastWave() {
            _forceEscapeBoss = false;
            CurrentWave = 9;
            SetWave();
        }

        /// <summary>
        /// Killing the current enemy routes CurrentEnemyDie into BossWave after the spawn delay.
        /// </summary>
        public void FightBoss() {
            if (!_forceFightBoss) {
                _forceFightBoss = true;
                _canFightBoss = false;
                Singleton<EnemiesController>.Instance.Die();
            }
        }

        /// <summary>
        /// The sound plays on every call, even when an escape is already underway, but only the
        /// first call kills the enemy.
        /// </summary>
        public void EscapeFromBoss() {
            GlobalSingleton<AudioController>.Instance.PlayEscapeFromBossSound();
            if (!_forceEscapeBoss) {
                _forceEscapeBoss = true;
                Singleton<UpdateManager>.Instance.Remove(this);
                Debug.Log("Escape Boss");
                Singleton<EnemiesController>.Instance.Die();
            }
        }

        /// <summary>
        /// Fields are written directly, so no level or wave events fire and the best level is kept.
        /// </summary>
        public void Reset() {
            Singleton<UpdateManager>.Instance.Remove(this);
            _currentLevel = 1;
            _currentWave = 1;
        }

        public void Tick(float realDeltaTime) {
            // The timer counts down by Time.deltaTime. Once the clamped value reaches zero,
            // EscapeFromBoss unregisters this object so the ticking stops.
            BossTimeLeft -= Time.deltaTime;
            if (_bossTimeLeft <= 0) {
                EscapeFromBoss();
            }
        }
    }
}
