/*
 * Tracks the shared life of the current enemy wave or boss and turns damage into life-change
 * events and a death notification. Spawn takes the maximum life from ProgressionController and
 * asks EnemiesSpawn to place the models. TakeDamage lowers CurrentLife, whose setter keeps
 * NormalizedLife in sync, raises OnEnemyCurrentLifeChange with the signed change and calls Die at
 * zero. Die marks the enemy dead, has EnemiesSpawn kill every model and notifies CombatController.
 */
namespace com.RalleVel.RabbitsVsMutants
{
    using System;
    using System.Numerics;
    using UnityEngine;

    [RequireComponent(typeof(EnemiesSpawn))]
    public class EnemiesController : Singleton<EnemiesController>
    {
        /// <summary>
        /// Carries the signed difference: negative for damage, positive when Spawn refills life.
        /// </summary>
        public event Action<BigInteger> OnEnemyCurrentLifeChange;

        private EnemiesSpawn _enemiesSpawn;
        private bool _isAlive = false;
        private bool _isBoss;
        private BigInteger _currentLife = 0;
        public BigInteger Life { get { return _life; } }
        private BigInteger _life;
        public BigInteger CurrentLife
        {
            get { return _currentLife; }
            private set
            {
                // Life is clamped at zero, so overkill reports only the life actually removed: 30
                // life hit for 50 reports -30.
                if(value <= 0)
                {
                    value = 0;
                }
                if (_currentLife != value)
                {
                    BigInteger change = value - _currentLife;
                    _currentLife = value;
                    // Example: a life of 100 after 30 damage gives 70 and 0.7.
                    _normalizedLife = (float)((double)_currentLife / (double)_life);
                    if (OnEnemyCurrentLifeChange != null)
                    {
                        OnEnemyCurrentLifeChange(change);
                    }
                    // The event fires before Die, so listeners see the zero-life update before the
                    // kill.
                    if (_currentLife <= 0)
                    {
                        Die();
                    }
                }
            }
        }
        public bool IsBoss { get { return _isBoss; } }
        private float _normalizedLife;
        public float NormalizedLife { get { return _normalizedLife; } }

        protected override void Awake()
        {
            _enemiesSpawn = GetComponent<EnemiesSpawn>();
        }

        public void Spawn(bool boss = false)
        {
            _isBoss = boss;
            if (_isBoss)
            {
                _life = Singleton<ProgressionController>.Instance.BossLife;
                CurrentLife = _life;
                _enemiesSpawn.SpawnBoss();
            }
            else
            {
                _life = Singleton<ProgressionController>.Instance.EnemiesLife;
                CurrentLife = _life;
                _enemiesSpawn.SpawnEnemies();
            }
            _isAlive = true;
        }

        public bool TakeDamage(BigInteger damage)
        {
            if (!_isAlive)
            {
                return false;
            }
            CurrentLife -= damage;
            return true;
        }

        public void Die()
        {
            _isAlive = false;
            _enemiesSpawn.KillAll();
            Singleton<CombatController>.Instance.CurrentEnemyDie();
        }
    }
}
