/*
 * Spawns pooled visual feedback for gameplay events: tap bursts, floating hit numbers, gold coins
 * and purchase text. Initialize must run before any effect method, because it builds the five
 * object pools and subscribes EffectTap and EffectTextMoney to PlayerController events;
 * EffectHitText and EffectGold are called directly by other classes. Each effect is taken from a
 * pool with TryGetNextObject and placed here, while the spawned object's own components
 * (animators, TMP text) run it and deactivate it afterwards.
 */
namespace com.RalleVel.RabbitsVsMutants
{
    using EZObjectPools;
    using System.Collections.Generic;
    using TMPro;
    using UnityEngine;

    public class EffectController : Singleton<EffectController>
    {
        /// <summary>
        /// Prefabs the pools clone; each pool is named after its prefab with a "Pool" suffix.
        /// </summary>
        [SerializeField] private Transform _tapEffectPrefab = null;
        [SerializeField] private Transform _goldEffectPrefab = null;
        [SerializeField] private Transform _textEffectPrefab = null;
        [SerializeField] private Transform _hitEffectPrefab = null;
        [SerializeField] private Transform _moneyTextEffectPrefab = null;
        private EZObjectPool _tapPool;
        private EZObjectPool _goldPool;
        private EZObjectPool _textPool;
        private EZObjectPool _hitPool;
        private EZObjectPool _moneyTextPool;

        public void Initialize()
        {
            // Pool sizes are 10 tap, 25 gold, 6 text, 6 hit and 2 money-text objects; gold is
            // largest because a single EffectGold call can request up to 19 coins.
            _tapPool = EZObjectPool.CreateObjectPool(_tapEffectPrefab.gameObject, $"{_tapEffectPrefab.name}Pool", 10, true, true, false);
            _goldPool = EZObjectPool.CreateObjectPool(_goldEffectPrefab.gameObject, $"{_goldEffectPrefab.name}Pool", 25, true, true, false);
            _textPool = EZObjectPool.CreateObjectPool(_textEffectPrefab.gameObject, $"{_textEffectPrefab.name}Pool", 6, true, true, false);
            _hitPool = EZObjectPool.CreateObjectPool(_hitEffectPrefab.gameObject, $"{_hitEffectPrefab.name}Pool", 6, true, true, false);
            _moneyTextPool = EZObjectPool.CreateObjectPool(_moneyTextEffectPrefab.gameObject, $"{_moneyTextEffectPrefab.name}Pool", 2, true, true, false);

            // OnDestroy removes both handlers again, but only while a PlayerController instance
            // still exists.
            Singleton<PlayerController>.Instance.OnTapDamage += EffectTap;
            Singleton<PlayerController>.Instance.OnMoneyChange += EffectTextMoney;
        }

        private void OnDestroy()
        {
            if (Singleton<PlayerController>.HasInstance)
            {
                Singleton<PlayerController>.Instance.OnTapDamage -= EffectTap;
                Singleton<PlayerController>.Instance.OnMoneyChange -= EffectTextMoney;
            }
        }

        #region EffectTextMoney

        /// <summary>
        /// Only purchases get floating text; every other reason falls through the switch with no
        /// effect. The text appears at the prefab's own position and reads "+" followed by the
        /// amount formatted with FormatWithSuffix.
        /// </summary>
        private void EffectTextMoney(PlayerController.MoneyChangeReason reason, System.Numerics.BigInteger money)
        {
            switch (reason)
            {
                case PlayerController.MoneyChangeReason.Purchase:
                    {
                        _moneyTextPool.TryGetNextObject(_moneyTextEffectPrefab.transform.position, Quaternion.identity, out var textmoneyEffect);
                        textmoneyEffect.GetComponent<TMP_Text>().text = "+" + money.FormatWithSuffix();
                    }
                    break;
             }
        }

        #endregion EffectTextMoney

        #region Effects

        /// <summary>
        /// Spawns a hit effect and a floating damage text near the enemy; the boss and regular
        /// branches differ only in their random x offsets.
        /// </summary>
        public void EffectHitText(EnemyAnimator enemy, string text, bool isBoss)
        {
            if (!isBoss)
            {
                // Text starts 1 unit above the enemy with an x jitter in [-1, 1], the hit effect
                // gets a wider [-2, 2] jitter, and z is pinned to -5 as for every effect position
                // in this class.
                Vector3 startTextPos = enemy.Transform.position;
                startTextPos.z = -5;
                startTextPos.y += 1;
                startTextPos.x += Random.Range(-1f,1f);

                Vector3 startHitPos = enemy.Transform.position;
                startHitPos.z = -5;
                startHitPos.y += 1;
                startHitPos.x += Random.Range(-2f, 2f);

                _hitPool.TryGetNextObject(startHitPos, Quaternion.identity);
                _textPool.TryGetNextObject(startTextPos, Quaternion.identity, out var effect);
                effect.GetComponent<TMP_Text>().text = text;
                // The text floats from its jittered start to 3 units above the enemy with no x
                // jitter at the end, so an enemy at (2, 0) sends text from, say, (2.4, 1) to (2,
                // 3).
                effect.GetComponent<MoveToEasingAnimation>().SetStartPosition(startTextPos);

                Vector3 endPos = enemy.Transform.position;
                endPos.z = -5;
                endPos.y += 3;
                effect.GetComponent<MoveToEasingAnimation>().SetEndPosition(endPos);
            }
            else
            {
                Vector3 startTextPos = enemy.Transform.position;
                startTextPos.z = -5;
                startTextPos.y += 1;
                // For bosses the text starts 3 to 5 units to the right, and the hit lands anywhere
                // from 3 units left to 6 units right of the boss position.
                startTextPos.x += Random.Range(3f, 5f);

                Vector3 startHitPos = enemy.Transform.position;
                startHitPos.z = -5;
                startHitPos.y += 1;
                startHitPos.x += Random.Range(-3f, 6f);

                _hitPool.TryGetNextObject(startHitPos, Quaternion.identity);
                _textPool.TryGetNextObject(startTextPos, Quaternion.identity, out var effect);
                effect.GetComponent<TMP_Text>().text = text;
                effect.GetComponent<MoveToEasingAnimation>().SetStartPosition(startTextPos);

                Vector3 endPos = enemy.Transform.position;
                endPos.z = -5;
                endPos.y += 3;
                effect.GetComponent<MoveToEasingAnimation>().SetEndPosition(endPos);
            }
        }

        /// <summary>
        /// Spawns a burst of coins whose size depends on the reason and hands OnEnd to every coin,
        /// so OnEnd runs once per coin as each one finishes, not once per burst. MissionReward and
        /// ResetReward spawn nothing, so OnEnd is never called for them.
        /// </summary>
        public void EffectGold(System.Action OnEnd, PlayerController.MoneyChangeReason reason)
        {
            switch (reason)
            {
                case PlayerController.MoneyChangeReason.OfflineReward:
                    // The integer Random.Range excludes its upper bound and is evaluated again on
                    // every loop check, so i is compared with a fresh value from 5 to 9 each time;
                    // the other cases behave the same way with their own ranges.
                    for (int i = 0; i < Random.Range(5, 10); i++)
                    {
                        // The pool places the coin at the controller's position;
                        // GoldAnimator.EnabledEffect then sets the coin's start and end positions
                        // itself.
                        _goldPool.TryGetNextObject(Transform.position, Quaternion.identity, out var effect);
                        effect.GetComponent<GoldAnimator>().EnabledEffect(OnEnd, false);
                    }
                    break;

                case PlayerController.MoneyChangeReason.OfflineDuplicateReward:
                    for (int i = 0; i < Random.Range(10, 15); i++)
                    {
                        _goldPool.TryGetNextObject(Transform.position, Quaternion.identity, out var effect);
                        effect.GetComponent<GoldAnimator>().EnabledEffect(OnEnd, false);
                    }
                    break;

                case PlayerController.MoneyChangeReason.MissionReward:
                    break;

                case PlayerController.MoneyChangeReason.ResetReward:
                    break;

                case PlayerController.MoneyChangeReason.EnemyDie:
                    for (int i = 0; i < Random.Range(5, 10); i++)
                    {
                        _goldPool.TryGetNextObject(Transform.position, Quaternion.identity, out var effect);
                        effect.GetComponent<GoldAnimator>().EnabledEffect(OnEnd, false);
                    }
                    break;

                case PlayerController.MoneyChangeReason.BossDie:
                    for (int i = 0; i < Random.Range(15, 20); i++)
                    {
                        _goldPool.TryGetNextObject(transform.position, Quaternion.identity, out var effect);
                        effect.GetComponent<GoldAnimator>().EnabledEffect(OnEnd, false);
                    }
                    break;

                // Both Rabbitcorn reasons pass true, which makes GoldAnimator start the coins 6 to
                // 7 units left of its initial position instead of within 2 units on either side.
                case PlayerController.MoneyChangeReason.AdverRabbitcorn:
                    for (int i = 0; i < Random.Range(10, 15); i++)
                    {
                        _goldPool.TryGetNextObject(transform.position, Quaternion.identity, out var effect);
                        effect.GetComponent<GoldAnimator>().EnabledEffect(OnEnd, true);
                    }
                    break;

                case PlayerController.MoneyChangeReason.Rabbitcorn:
                    for (int i = 0; i < Random.Range(10, 15); i++)
                    {
                        _goldPool.TryGetNextObject(transform.position, Quaternion.identity, out var effect);
                        effect.GetComponent<GoldAnimator>().EnabledEffect(OnEnd, true);
                    }
                    break;
            }
        }

        /// <summary>
        /// Handles the screen positions PlayerController reports with OnTapDamage, dropping a tap
        /// effect at each one after converting it to world space with the main camera.
        /// </summary>
        private void EffectTap(List<Vector2> listVector)
        {
            foreach (Vector2 taps in listVector)
            {
                Vector3 effectPosition = Camera.main.ScreenToWorldPoint(taps);
                effectPosition.z = -5;

                _tapPool.TryGetNextObject(effectPosition, Quaternion.identity);
            }
        }
        #endregion Effects
    }
}
