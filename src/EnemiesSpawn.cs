/*
 * Places and removes the enemy models for each wave or boss and makes them react to damage.
 * Initialization waits for ScenesManager to report a loaded scene, then clamps the wave size to
 * the available slots, builds one pool per enemy prefab and listens to EnemiesController's life
 * changes. EnemiesController calls SpawnEnemies or SpawnBoss when it spawns; each damage event
 * plays a hit on a random enemy and kills enemies as the shared life drops, and KillAll removes
 * whatever is left when the wave dies.
 */
namespace com.RalleVel.RabbitsVsMutants
{
    using EZObjectPools;
    using System.Collections.Generic;
    using UnityEngine;

    public class EnemiesSpawn : Singleton<EnemiesSpawn>
    {
        [SerializeField] private Transform[] _enemiesSlots = null;
        [SerializeField] private Transform _bossSlot = null;
        [SerializeField] private EnemyAnimator[] _enemiesPrefabs = null;
        [SerializeField] private EnemyAnimator[] _bossesPrefabs = null;
        [SerializeField] private int _minWaveEnemies = 2;
        [SerializeField] private int _maxWaveEnemies = 4;
        private EZObjectPool[] _enemiesPools = null;
        private List<EnemyAnimator> _currentEnemies = new List<EnemyAnimator>();
        private EnemyAnimator _currentBoss = null;
        private EnemiesController _enemiesController = null;
        private int _waveEnemies;

        private void OnDestroy()
        {
            if (Singleton<EnemiesController>.HasInstance)
            {
                Singleton<EnemiesController>.Instance.OnEnemyCurrentLifeChange -= EnemiesController_OnEnemyCurrentLifeChange;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            if (GlobalSingleton<ScenesManager>.Instance.IsSceneLoaded)
            {
                Initialize();
            }
            else
            {
                // If the scene is not loaded yet, Initialize is deferred, and the handler
                // unsubscribes itself first so it runs only once.
                GlobalSingleton<ScenesManager>.Instance.OnSceneLoaded += ScenesManager_OnSceneLoaded;
            }
        }

        private void ScenesManager_OnSceneLoaded(ScenesManager.Scene scene)
        {
            GlobalSingleton<ScenesManager>.Instance.OnSceneLoaded -= ScenesManager_OnSceneLoaded;
            Initialize();
        }

        private void Initialize()
        {
            // Wave size is capped by the slot count because SpawnEnemies indexes _enemiesSlots by
            // spawn order: 3 slots with min 2 and max 4 become min 2 and max 3, and 1 slot forces
            // both to 1.
            if (_enemiesSlots.Length < _maxWaveEnemies)
            {
                _maxWaveEnemies = _enemiesSlots.Length;
            }
            if (_minWaveEnemies > _maxWaveEnemies)
            {
                _minWaveEnemies = _maxWaveEnemies;
            }
            _enemiesPools = new EZObjectPool[_enemiesPrefabs.Length];
            for (int i = 0; i < _enemiesPools.Length; i++)
            {
                _enemiesPools[i] = EZObjectPool.CreateObjectPool(_enemiesPrefabs[i].gameObject, $"{_enemiesPrefabs[i].name}Pool", _maxWaveEnemies, false, true, false);
            }

            Singleton<EnemiesController>.Instance.OnEnemyCurrentLifeChange += EnemiesController_OnEnemyCurrentLifeChange;
        }

        private void EnemiesController_OnEnemyCurrentLifeChange(System.Numerics.BigInteger change)
        {
            // Read before any removal, this is the number of enemies that would remain if the hit
            // one died.
            int currentEnemies = _currentEnemies.Count - 1;
            // Positive changes, such as the refill done in Spawn, are ignored.
            if (change < 0)
            {
                if (_currentBoss != null)
                {
                    _currentBoss.PlayTakeDamage(-change);
                }
                else if (_waveEnemies > 0 && _currentEnemies.Count > 0)
                {
                    var enemy = _currentEnemies[Random.Range(0, _currentEnemies.Count)];
                    enemy.PlayTakeDamage(-change);
                    // Enemies die in step with the wave's shared life: with 4 spawned and 4 alive,
                    // a hit that leaves 70% gives 3/4 = 0.75 >= 0.7, so the hit enemy dies; at 60%
                    // with 3 alive, 2/4 = 0.5 < 0.6 and all survive.
                    if ((float)currentEnemies / _waveEnemies >= Singleton<EnemiesController>.Instance.NormalizedLife)
                    {
                        enemy.PlayDie();
                        _currentEnemies.Remove(enemy);
                    }
                }
            }
        }

        public void SpawnEnemies()
        {
            // The integer Random.Range excludes its upper bound, hence the +1: min 2 and max 4
            // give 2, 3 or 4 enemies.
            _waveEnemies = Random.Range(_minWaveEnemies, _maxWaveEnemies + 1);
            for(int i = 0; i < _waveEnemies; i++)
            {
                int pool = Random.Range(0, _enemiesPools.Length);
                // An enemy is tracked only if its pool supplied one.
                if (_enemiesPools[pool].TryGetNextObject(_enemiesSlots[i].transform.position, _enemiesSlots[i].transform.rotation, out var enemy))
                {
                    _currentEnemies.Add(enemy.GetComponent<EnemyAnimator>());
                }
            }
        }

        public void SpawnBoss()
        {
            int boss = Random.Range(0, _bossesPrefabs.Length);
            // Bosses are instantiated from the prefab rather than pooled, and zeroing _waveEnemies
            // keeps the wave branch of the damage handler from running.
            _currentBoss = Instantiate(_bossesPrefabs[boss], _bossSlot.transform.position, _bossSlot.transform.rotation);
            _waveEnemies = 0;
        }

        public void KillAll()
        {
            if (Singleton<EnemiesController>.Instance.IsBoss)
            {
                if (_currentBoss != null)
                {
                    Debug.Log("Kill All");
                    _currentBoss.PlayDie();
                    _currentBoss = null;
                }
            }
            else
            {
                for(int i = 0; i < _currentEnemies.Count; i++)
                {
                    _currentEnemies[i].PlayDie();
                }
                _currentEnemies.Clear();
            }
        }
    }
}
