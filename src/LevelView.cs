/*
 * Keeps the level HUD in sync with game state: stage name, money, current and next level, the wave
 * step row, the remaining wave life and the boss timer. Start subscribes to PlayerController,
 * CombatController, EnemiesController and StagesController events, OnDestroy removes those
 * handlers, and Initialize fills in the initial timer, level and wave. Reward money changes go
 * through EffectController so the money text updates as coins land, while other changes update it
 * at once. FightBoss and EscapeFromBoss hide their own button and forward to CombatController.
 */
namespace com.RalleVel.RabbitsVsMutants
{
    using MovementEffects;
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;

    public class LevelView : Singleton<LevelView>
    {
        [SerializeField] private TMP_Text _stageNameText = null;
        [SerializeField] private TMP_Text _moneyText = null;
        [SerializeField] private TMP_Text _currentLevelText = null;
        [SerializeField] private TMP_Text _nextLevelText = null;
        [SerializeField] private Image[] _waveStepsOnImages = null;
        [SerializeField] private Image[] _waveStepsOffImages = null;
        [SerializeField] private Slider _waveProgressionSlider = null;
        [SerializeField] private TMP_Text _waveDamageLeftText = null;
        [SerializeField] private Slider _bossTimeSlider = null;
        [SerializeField] private Button _fightBossButton = null;
        [SerializeField] private Button _escapeFromBossButton = null;
        [SerializeField] private EasingAnimation _moneyEarnedAnimation = null;

        #region Monobehaviour

        private void OnDestroy()
        {
            // Each source is checked with HasInstance so unsubscription is skipped for controllers
            // without an instance.
            if (Singleton<PlayerController>.HasInstance)
            {
                Singleton<PlayerController>.Instance.OnMoneyChange -= PlayerController_OnMoneyChange;
            }
            if (Singleton<CombatController>.HasInstance)
            {
                Singleton<CombatController>.Instance.OnCurrentWaveChange -= CombatController_OnCurrentWaveChange;
                Singleton<CombatController>.Instance.OnCurrentLevelChange -= CombatController_OnCurrentLevelChange;
                Singleton<CombatController>.Instance.OnBossTimeLeftChange -= CombatController_OnBossTimeLeftChange;
            }
            if (Singleton<EnemiesController>.HasInstance)
            {
                Singleton<EnemiesController>.Instance.OnEnemyCurrentLifeChange -= EnemiesController_OnEnemyCurrentLifeChange;
            }
            if (Singleton<StagesController>.HasInstance)
            {
                Singleton<StagesController>.Instance.OnStageChange -= StagesController_OnStageChange;
            }
        }

        private void Start()
        {
            // Keeps the screen from dimming while this view runs.
            Screen.sleepTimeout = SleepTimeout.NeverSleep;

            // The slider's maximum is the full boss time, so BossTimeLeft maps directly onto it.
            _bossTimeSlider.maxValue = Singleton<CombatController>.Instance.BossTime;

            Singleton<PlayerController>.Instance.OnMoneyChange += PlayerController_OnMoneyChange;
            Singleton<CombatController>.Instance.OnCurrentWaveChange += CombatController_OnCurrentWaveChange;
            Singleton<CombatController>.Instance.OnCurrentLevelChange += CombatController_OnCurrentLevelChange;
            Singleton<CombatController>.Instance.OnBossTimeLeftChange += CombatController_OnBossTimeLeftChange;
            Singleton<EnemiesController>.Instance.OnEnemyCurrentLifeChange += EnemiesController_OnEnemyCurrentLifeChange;
            Singleton<StagesController>.Instance.OnStageChange += StagesController_OnStageChange;
        }

        #endregion Monobehaviour

        public void Initialize()
        {
            // Starts the boss slider full.
            _bossTimeSlider.value = Singleton<CombatController>.Instance.BossTime;

            SetLevel();
            SetWave();
        }

        private void PlayerController_OnMoneyChange(PlayerController.MoneyChangeReason reason, System.Numerics.BigInteger money)
        {
            // The six reward reasons take the same path: coins fly and EarnedMoneyAnimation runs
            // once per coin as each lands, refreshing the text. Any other reason, including
            // purchases, mission and reset rewards, just rewrites the money text.
            switch (reason)
            {
                case PlayerController.MoneyChangeReason.OfflineReward:
                    Singleton<EffectController>.Instance.EffectGold(EarnedMoneyAnimation, reason);
                    break;

                case PlayerController.MoneyChangeReason.OfflineDuplicateReward:
                    Singleton<EffectController>.Instance.EffectGold(EarnedMoneyAnimation, reason);
                    break;

                case PlayerController.MoneyChangeReason.EnemyDie:
                    Singleton<EffectController>.Instance.EffectGold(EarnedMoneyAnimation, reason);
                    break;

                case PlayerController.MoneyChangeReason.BossDie:
                    Singleton<EffectController>.Instance.EffectGold(EarnedMoneyAnimation, reason);
                    break;

                case PlayerController.MoneyChangeReason.AdverRabbitcorn:
                    Singleton<EffectController>.Instance.EffectGold(EarnedMoneyAnimation, reason);
                    break;

                case PlayerController.MoneyChangeReason.Rabbitcorn:
                    Singleton<EffectController>.Instance.EffectGold(EarnedMoneyAnimation, reason);
                    break;

                default:
                    _moneyText.text = Singleton<PlayerController>.Instance.Money.FormatWithSuffix();
                    break;
            }
        }

        private void EnemiesController_OnEnemyCurrentLifeChange(System.Numerics.BigInteger change)
        {
            // Shows the remaining shared wave life as formatted text and its 0..1 fraction on the
            // progression slider.
            _waveDamageLeftText.text = Singleton<EnemiesController>.Instance.CurrentLife.FormatWithSuffix();
            _waveProgressionSlider.value = Singleton<EnemiesController>.Instance.NormalizedLife;
        }

        private void CombatController_OnCurrentWaveChange()
        {
            SetWave();
        }

        private void CombatController_OnCurrentLevelChange()
        {
            SetLevel();
        }

        private void CombatController_OnBossTimeLeftChange()
        {
            _bossTimeSlider.value = Singleton<CombatController>.Instance.BossTimeLeft;
        }

        private void StagesController_OnStageChange()
        {
            _stageNameText.text = Singleton<StagesController>.Instance.CurrentStage.Name;
        }

        private void SetWave()
        {
            // Nine wave steps are fixed here, so both image arrays need at least 9 entries. Step i
            // is lit only when i < CurrentWave - 1: at wave 3, steps 0 and 1 are lit and the rest
            // are off.
            for (int i = 0; i < 9; i++)
            {
                if (i < Singleton<CombatController>.Instance.CurrentWave - 1)
                {
                    _waveStepsOnImages[i].gameObject.SetActive(true);
                    _waveStepsOffImages[i].gameObject.SetActive(false);
                }
                else
                {
                    _waveStepsOnImages[i].gameObject.SetActive(false);
                    _waveStepsOffImages[i].gameObject.SetActive(true);
                }
            }
            // When CurrentWave equals LEVEL_WAVES, the fight button hides and the escape button
            // and boss timer show; on any other wave those two hide and the fight button follows
            // CanFightBoss.
            if (Singleton<CombatController>.Instance.CurrentWave == CombatController.LEVEL_WAVES)
            {
                _fightBossButton.gameObject.SetActive(false);
                _escapeFromBossButton.gameObject.SetActive(true);
                _bossTimeSlider.gameObject.SetActive(true);
            }
            else
            {
                _fightBossButton.gameObject.SetActive(Singleton<CombatController>.Instance.CanFightBoss);
                _escapeFromBossButton.gameObject.SetActive(false);
                _bossTimeSlider.gameObject.SetActive(false);
            }
        }

        private void SetLevel()
        {
            _currentLevelText.text = Singleton<CombatController>.Instance.CurrentLevel.ToString();
            _nextLevelText.text = (Singleton<CombatController>.Instance.CurrentLevel + 1).ToString();
        }

        public void EscapeFromBoss()
        {
            // The button is hidden before the call so it cannot be pressed again meanwhile.
            _escapeFromBossButton.gameObject.SetActive(false);
            Singleton<CombatController>.Instance.EscapeFromBoss();
        }

        public void FightBoss()
        {
            _fightBossButton.gameObject.SetActive(false);
            Singleton<CombatController>.Instance.FightBoss();
        }

        /// <summary>
        /// Runs once per coin from EffectController.EffectGold, so the pulse replays and the text
        /// shows the current total on each coin.
        /// </summary>
        private void EarnedMoneyAnimation()
        {
            _moneyEarnedAnimation.Play();
            _moneyText.text = Singleton<PlayerController>.Instance.Money.FormatWithSuffix();
        }
    }
}
