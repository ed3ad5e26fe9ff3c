/*
 * Turns tuning numbers set in the inspector into cached progression values: tap damage and its
 * upgrade cost, the damage and upgrade cost of four helper slots, enemy and boss life and gold,
 * and the reset reward. PreInitialize builds fifteen piecewise curves. Each curve is a SortedList
 * of four segments keyed by the same four interval levels and wrapped in a MultipleEquation.
 * Initialize then evaluates every curve once against the current player level, helper slot levels
 * and combat stage, applying treasure multipliers to damage and to enemy and boss gold, and then
 * raises a flag. After that, three event handlers recompute only the values whose input changed,
 * and the public properties just return the cached results.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Numerics;

namespace com.RalleVel.RabbitsVsMutants
{
    /// <summary>
    /// Holds three kinds of state: serialized tuning numbers, equations built from them, and values
    /// computed from those equations. Only Initialize and the event handlers write the computed
    /// values, through the private Set methods.
    /// </summary>
    public class ProgressionController : Singleton<ProgressionController>
    {

		#region Fields

        /// <summary>
        /// Only exposed through OfflineMoneyMultiplier; no calculation in this class reads it.
        /// </summary>
        [Header("Offline Money")]
        [SerializeField] private float _offlineMoneyMultiplier;//Multiplicator of the money generated while offline

        /// <summary>
        /// Plain ulong prices, read only through the Friend1Price to Friend4Price properties.
        /// Unlike the upgrade costs, they depend on no level or multiplier.
        /// </summary>
        [Header("Friends prices")]
        [SerializeField] private ulong _friend1Price;
        [SerializeField] private ulong _friend2Price;
        [SerializeField] private ulong _friend3Price;
        [SerializeField] private ulong _friend4Price;

        /// <summary>
        /// These are the start keys shared by all fifteen curves. They must be pairwise distinct,
        /// because SortedList.Add throws ArgumentException on a duplicate key. With _interval0 and
        /// _interval1 both 50, SetEquationsTap would throw on its second Add and every equation
        /// built after it would stay null. The order in which the values are entered does not
        /// matter, since SortedList keeps its keys ascending.
        /// </summary>
        [Header("Intervals")]
        [SerializeField] private int _interval0;
        [SerializeField] private int _interval1;
        [SerializeField] private int _interval2;
        [SerializeField] private int _interval3;

        /// <summary>
        /// Each base and power pair becomes one DamageGeneralEquation segment of the tap damage
        /// curve. The suffix names the interval key the segment is stored under.
        /// </summary>
        [Header("Tap Damage Interval 0")]
        [SerializeField] private int _damageTapBase0;
        [SerializeField] private float _damageTapPower0;
        [Header("Tap Damage Interval 1")]
        [SerializeField] private int _damageTapBase1;
        [SerializeField] private float _damageTapPower1;
        [Header("Tap Damage Interval 2")]
        [SerializeField] private int _damageTapBase2;
        [SerializeField] private float _damageTapPower2;
        [Header("Tap Damage Interval 3")]
        [SerializeField] private int _damageTapBase3;
        [SerializeField] private float _damageTapPower3;

        /// <summary>
        /// Interval 0 of the tap cost curve is built as an EspecialCostEquation, while intervals 1
        /// to 3 use CostEquation, although all four take the same two inputs.
        /// </summary>
        [Header("Tap Cost Interval 0")]
        [SerializeField] private int _costTapBase0;
        [SerializeField] private float _costTapPower0;
        [Header("Tap Cost Interval 1")]
        [SerializeField] private int _costTapBase1;
        [SerializeField] private float _costTapPower1;
        [Header("Tap Cost Interval 2")]
        [SerializeField] private int _costTapBase2;
        [SerializeField] private float _costTapPower2;
        [Header("Tap Cost Interval 3")]
        [SerializeField] private int _costTapBase3;
        [SerializeField] private float _costTapPower3;

        /// <summary>
        /// These are read twice, by the enemy life curve and again by the boss life curve, so
        /// editing them changes both.
        /// </summary>
        [Header("Life Enemies Interval 0")]
        [SerializeField] private int _lifeEnemiesBase0;
        [SerializeField] private float _lifeEnemiesPower0;
        [Header("Life Enemies Interval 1")]
        [SerializeField] private int _lifeEnemiesBase1;
        [SerializeField] private float _lifeEnemiesPower1;
        [Header("Life Enemies Interval 2")]
        [SerializeField] private int _lifeEnemiesBase2;
        [SerializeField] private float _lifeEnemiesPower2;
        [Header("Life Enemies Interval 3")]
        [SerializeField] private int _lifeEnemiesBase3;
        [SerializeField] private float _lifeEnemiesPower3;

        /// <summary>
        /// One multiplier handed to all four LifeBossEquation segments. It is the only input the
        /// boss life curve does not share with the enemy life curve.
        /// </summary>
        [Header("Life Multiplier Bosses")]
        [SerializeField] private int _lifeMultiplierBosses;

        /// <summary>
        /// Base, power and divider for each interval of the enemy gold curve. The boss gold curve
        /// reuses all three and adds _goldMultiplierBosses.
        /// </summary>
        [Header("Gold Enemies Interval 0")]
        [SerializeField] private int _goldEnemiesBase0;
        [SerializeField] private float _goldEnemiesPower0;
        [SerializeField] private int _goldEnemiesDivider0;
        [Header("Gold Enemies Interval 1")]
        [SerializeField] private int _goldEnemiesBase1;
        [SerializeField] private float _goldEnemiesPower1;
        [SerializeField] private int _goldEnemiesDivider1;
        [Header("Gold Enemies Interval 2")]
        [SerializeField] private int _goldEnemiesBase2;
        [SerializeField] private float _goldEnemiesPower2;
        [SerializeField] private int _goldEnemiesDivider2;
        [Header("Gold Enemies Interval 3")]
        [SerializeField] private int _goldEnemiesBase3;
        [SerializeField] private float _goldEnemiesPower3;
        [SerializeField] private int _goldEnemiesDivider3;


        /// <summary>
        /// The same value is given to every GoldBossEquation segment.
        /// </summary>
        [Header("Gold Multiplier Bosses")]
        [SerializeField] private int _goldMultiplierBosses;

        /// <summary>
        /// Fields numbered 0 feed helper slot 1: SetEquationsFriend0 stores them in
        /// _friend1DamageEquation and _friend1UpgradeCostEquation. The same offset holds for
        /// friends 1, 2 and 3, which feed slots 2, 3 and 4.
        /// </summary>
        [Header("Friend 0 Damage Interval 0")]
        [SerializeField] private int _friend0DamageBase0;
        [SerializeField] private float _friend0DamagePower0;
        [Header("Friend 0 Damage Interval 1")]
        [SerializeField] private int _friend0DamageBase1;
        [SerializeField] private float _friend0DamagePower1;
        [Header("Friend 0 Damage Interval 2")]
        [SerializeField] private int _friend0DamageBase2;
        [SerializeField] private float _friend0DamagePower2;
        [Header("Friend 0 Damage Interval 3")]
        [SerializeField] private int _friend0DamageBase3;
        [SerializeField] private float _friend0DamagePower3;

        /// <summary>
        /// Cost inputs for slot 1. Every interval here uses CostEquation, with none of the special
        /// first segment the tap cost has.
        /// </summary>
        [Header("Friend 0 Cost Interval 0")]
        [SerializeField] private int _friend0CostBase0;
        [SerializeField] private float _friend0CostPower0;
        [Header("Friend 0 Cost Interval 1")]
        [SerializeField] private int _friend0CostBase1;
        [SerializeField] private float _friend0CostPower1;
        [Header("Friend 0 Cost Interval 2")]
        [SerializeField] private int _friend0CostBase2;
        [SerializeField] private float _friend0CostPower2;
        [Header("Friend 0 Cost Interval 3")]
        [SerializeField] private int _friend0CostBase3;
        [SerializeField] private float _friend0CostPower3;

        /// <summary>
        /// Feed helper slot 2 through SetEquationsFriend1.
        /// </summary>
        [Header("Friend 1 Damage Interval 0")]
        [SerializeField] private int _friend1DamageBase0;
        [SerializeField] private float _friend1DamagePower0;
        [Header("Friend 1 Damage Interval 1")]
        [SerializeField] private int _friend1DamageBase1;
        [SerializeField] private float _friend1DamagePower1;
        [Header("Friend 1 Damage Interval 2")]
        [SerializeField] private int _friend1DamageBase2;
        [SerializeField] private float _friend1DamagePower2;
        [Header("Friend 1 Damage Interval 3")]
        [SerializeField] private int _friend1DamageBase3;
        [SerializeField] private float _friend1DamagePower3;

        [Header("Friend 1 Cost Interval 0")]
        [SerializeField] private int _friend1CostBase0;
        [SerializeField] private float _friend1CostPower0;
        [Header("Friend 1 Cost Interval 1")]
        [SerializeField] private int _friend1CostBase1;
        [SerializeField] private float _friend1CostPower1;
        [Header("Friend 1 Cost Interval 2")]
        [SerializeField] private int _friend1CostBase2;
        [SerializeField] private float _friend1CostPower2;
        [Header("Friend 1 Cost Interval 3")]
        [SerializeField] private int _friend1CostBase3;
        [SerializeField] private float _friend1CostPower3;

        /// <summary>
        /// Feed helper slot 3 through SetEquationsFriend2.
        /// </summary>
        [Header("Friend 2 Damage Interval 0")]
        [SerializeField] private int _friend2DamageBase0;
        [SerializeField] private float _friend2DamagePower0;
        [Header("Friend 2 Damage Interval 1")]
        [SerializeField] private int _friend2DamageBase1;
        [SerializeField] private float _friend2DamagePower1;
        [Header("Friend 2 Damage Interval 2")]
        [SerializeField] private int _friend2DamageBase2;
        [SerializeField] private float _friend2DamagePower2;
        [Header("Friend 2 Damage Interval 3")]
        [SerializeField] private int _friend2DamageBase3;
        [SerializeField] private float _friend2DamagePower3;

        [Header("Friend 2 Cost Interval 0")]
        [SerializeField] private int _friend2CostBase0;
        [SerializeField] private float _friend2CostPower0;
        [Header("Friend 2 Cost Interval 1")]
        [SerializeField] private int _friend2CostBase1;
        [SerializeField] private float _friend2CostPower1;
        [Header("Friend 2 Cost Interval 2")]
        [SerializeField] private int _friend2CostBase2;
        [SerializeField] private float _friend2CostPower2;
        [Header("Friend 2 Cost Interval 3")]
        [SerializeField] private int _friend2CostBase3;
        [SerializeField] private float _friend2CostPower3;

        /// <summary>
        /// Feed helper slot 4 through SetEquationsFriend3.
        /// </summary>
        [Header("Friend 3 Damage Interval 0")]
        [SerializeField] private int _friend3DamageBase0;
        [SerializeField] private float _friend3DamagePower0;
        [Header("Friend 3 Damage Interval 1")]
        [SerializeField] private int _friend3DamageBase1;
        [SerializeField] private float _friend3DamagePower1;
        [Header("Friend 3 Damage Interval 2")]
        [SerializeField] private int _friend3DamageBase2;
        [SerializeField] private float _friend3DamagePower2;
        [Header("Friend 3 Damage Interval 3")]
        [SerializeField] private int _friend3DamageBase3;
        [SerializeField] private float _friend3DamagePower3;

        [Header("Friend 3 Cost Interval 0")]
        [SerializeField] private int _friend3CostBase0;
        [SerializeField] private float _friend3CostPower0;
        [Header("Friend 3 Cost Interval 1")]
        [SerializeField] private int _friend3CostBase1;
        [SerializeField] private float _friend3CostPower1;
        [Header("Friend 3 Cost Interval 2")]
        [SerializeField] private int _friend3CostBase2;
        [SerializeField] private float _friend3CostPower2;
        [Header("Friend 3 Cost Interval 3")]
        [SerializeField] private int _friend3CostBase3;
        [SerializeField] private float _friend3CostPower3;

        /// <summary>
        /// Base, power and divider for each interval of the reset reward curve, which is evaluated
        /// at the combat stage rather than the player level.
        /// </summary>
        [Header("Gold Reset Interval 0")]
        [SerializeField] private int _goldResetBase0;
        [SerializeField] private float _goldResetPower0;
        [SerializeField] private int _goldResetDivider0;
        [Header("Gold Reset Interval 1")]
        [SerializeField] private int _goldResetBase1;
        [SerializeField] private float _goldResetPower1;
        [SerializeField] private int _goldResetDivider1;
        [Header("Gold Reset Interval 2")]
        [SerializeField] private int _goldResetBase2;
        [SerializeField] private float _goldResetPower2;
        [SerializeField] private int _goldResetDivider2;
        [Header("Gold Reset Interval 3")]
        [SerializeField] private int _goldResetBase3;
        [SerializeField] private float _goldResetPower3;
        [SerializeField] private int _goldResetDivider3;

        /// <summary>
        /// Passed unchanged to all four GoldResetEquation segments.
        /// </summary>
        [Header("Gold Multiplier Reset")]
        [SerializeField] private int _goldMultiplierReset;

        /// <summary>
        /// Assigned only by PreInitialize and null until then, so any Set method run earlier throws
        /// a NullReferenceException when it calls Calc.
        /// </summary>
        private IEquation _tapDamageEquation;
        private IEquation _tapUpgradeCostEquation;

        private IEquation _friend1DamageEquation;
        private IEquation _friend2DamageEquation;
        private IEquation _friend3DamageEquation;
        private IEquation _friend4DamageEquation;
        private IEquation _friend1UpgradeCostEquation;
        private IEquation _friend2UpgradeCostEquation;
        private IEquation _friend3UpgradeCostEquation;
        private IEquation _friend4UpgradeCostEquation;

        private IEquation _enemiesLifeEquation;
        private IEquation _enemiesRewardEquation;
        private IEquation _bossLifeEquation;
        private IEquation _bossRewardEquation;

        private IEquation _resetRewardEquation;

        /// <summary>
        /// Cached results of the last calculation, read through the properties. They remain null
        /// until Initialize has run, and afterwards change only through Initialize or a handler
        /// below.
        /// </summary>
        private BigInteger _tapDamage = null;
        private BigInteger _nextLevelTapDamage = null;
        private BigInteger _tapUpgradeCost = null;

        /// <summary>
        /// For an empty slot the damage is set to 0, but the next-level damage and upgrade cost are
        /// left untouched. They keep whatever they held before, which is null if the slot was never
        /// filled.
        /// </summary>
        private BigInteger _friend1Damage = null;
        private BigInteger _friend2Damage = null;
        private BigInteger _friend3Damage = null;
        private BigInteger _friend4Damage = null;
        private BigInteger _friend1NextLevelDamage = null;
        private BigInteger _friend2NextLevelDamage = null;
        private BigInteger _friend3NextLevelDamage = null;
        private BigInteger _friend4NextLevelDamage = null;
        private BigInteger _friend1UpgradeCost = null;
        private BigInteger _friend2UpgradeCost = null;
        private BigInteger _friend3UpgradeCost = null;
        private BigInteger _friend4UpgradeCost = null;

        /// <summary>
        /// These depend on the combat stage, not the player level; the boss values use the same
        /// stage as ordinary enemies.
        /// </summary>
        private BigInteger _enemiesLife = null;
        private BigInteger _enemiesReward = null;
        private BigInteger _bossLife = null;
        private BigInteger _bossReward = null;

        private BigInteger _resetReward = null;

        /// <summary>
        /// Guards the event handlers. It is set only at the end of Initialize, so a level or slot
        /// change reported earlier is ignored, and the full pass in Initialize picks up the current
        /// state instead.
        /// </summary>
        private bool _initialized = false;

		#endregion

		#region Properties
        public float OfflineMoneyMultiplier
        {
            get
            {
                return _offlineMoneyMultiplier;
            }
        }

        public ulong Friend1Price
        {
            get
            {
                return _friend1Price;
            }
        }

        public ulong Friend2Price
        {
            get
            {
                return _friend2Price;
            }
        }

        public ulong Friend3Price
        {
            get
            {
                return _friend3Price;
            }
        }

        public ulong Friend4Price
        {
            get
            {
                return _friend4Price;
            }
        }

        /// <summary>
        /// Returns the cached value without recomputing it, so it reflects the state at the last
        /// Initialize or PlayerController_OnLevelChange.
        /// </summary>
        public BigInteger TapDamage
        {
            get
            {
                return _tapDamage;
            }
        }

        /// <summary>
        /// Damage at player level plus one, with the same treasure multiplier. At level 7 it holds
        /// the multiplier times the curve at 8.
        /// </summary>
        public BigInteger NextLevelTapDamage
        {
            get
            {
                return _nextLevelTapDamage;
            }
        }

        /// <summary>
        /// Curve value at the current player level, with no treasure multiplier applied.
        /// </summary>
        public BigInteger TapUpgradeCost
        {
            get
            {
                return _tapUpgradeCost;
            }
        }

        /// <summary>
        /// 0 while slot 1 is empty, as set by SetFriend1Damage.
        /// </summary>
        public BigInteger Friend1Damage
        {
            get
            {
                return _friend1Damage;
            }
        }

        public BigInteger Friend2Damage
        {
            get
            {
                return _friend2Damage;
            }
        }

        public BigInteger Friend3Damage
        {
            get
            {
                return _friend3Damage;
            }
        }

        public BigInteger Friend4Damage
        {
            get
            {
                return _friend4Damage;
            }
        }

        /// <summary>
        /// Not reset when slot 1 empties; it keeps the last value computed while the slot held a
        /// helper.
        /// </summary>
        public BigInteger Friend1NextLevelDamage
        {
            get
            {
                return _friend1NextLevelDamage;
            }
        }

        public BigInteger Friend2NextLevelDamage
        {
            get
            {
                return _friend2NextLevelDamage;
            }
        }

        public BigInteger Friend3NextLevelDamage
        {
            get
            {
                return _friend3NextLevelDamage;
            }
        }

        public BigInteger Friend4NextLevelDamage
        {
            get
            {
                return _friend4NextLevelDamage;
            }
        }

        /// <summary>
        /// Left unchanged when slot 1 is empty, since SetFriend1UpgradeCost only writes it for a
        /// filled slot.
        /// </summary>
        public BigInteger Friend1UpgradeCost
        {
            get
            {
                return _friend1UpgradeCost;
            }
        }

        public BigInteger Friend2UpgradeCost
        {
            get
            {
                return _friend2UpgradeCost;
            }
        }

        public BigInteger Friend3UpgradeCost
        {
            get
            {
                return _friend3UpgradeCost;
            }
        }

        public BigInteger Friend4UpgradeCost
        {
            get
            {
                return _friend4UpgradeCost;
            }
        }

        /// <summary>
        /// Life of an ordinary enemy at the current combat stage, with no treasure multiplier.
        /// </summary>
        public BigInteger EnemiesLife
        {
            get
            {
                return _enemiesLife;
            }
        }

        /// <summary>
        /// Gold for an ordinary enemy at the current stage, already multiplied by the money
        /// treasure multiplier. GetMissionBaseMoneyReward returns this value for the current stage.
        /// </summary>
        public BigInteger EnemiesReward
        {
            get
            {
                return _enemiesReward;
            }
        }

        /// <summary>
        /// Boss life comes from its own curve, which is built from the enemy life inputs plus the
        /// boss multiplier.
        /// </summary>
        public BigInteger BossLife
        {
            get
            {
                return _bossLife;
            }
        }

        /// <summary>
        /// Boss gold carries the same money treasure multiplier as EnemiesReward.
        /// </summary>
        public BigInteger BossReward
        {
            get
            {
                return _bossReward;
            }
        }

        /// <summary>
        /// Reset reward at the current stage. Unlike enemy and boss gold, it is not scaled by any
        /// treasure multiplier.
        /// </summary>
        public BigInteger ResetReward
        {
            get
            {
                return _resetReward;
            }
        }

		#endregion
		/// <summary>
		/// Must run before Initialize, because it creates every equation that the Set methods call
		/// Calc on. It reads only serialized fields, so it does not need the other controllers to
		/// be ready.
		/// </summary>
		public void PreInitialize()
		{
            SetEquations();
		}

        /// <summary>
        /// Runs all fifteen Set methods once, then opens the handlers. Each Set call writes its own
        /// caches and reads only an equation and the other controllers, so their order here does
        /// not matter. What matters is that PlayerController, FriendsController,
        /// TreasuresController and CombatController already hold their current state, because every
        /// input is read from them at this moment.
        /// </summary>
        public void Initialize()
        {
			SetTapDamage();
			SetTapUpgradeCost();
			SetFriend1Damage();
			SetFriend2Damage();
			SetFriend3Damage();
			SetFriend4Damage();
			SetFriend1UpgradeCost();
			SetFriend2UpgradeCost();
			SetFriend3UpgradeCost();
			SetFriend4UpgradeCost();
			SetEnemiesLife();
			SetEnemiesReward();
			SetBossLife();
			SetBossReward();
			SetResetReward();

            _initialized = true;
		}

        #region Equations

        /// <summary>
        /// Each call below fills its own equation fields and reads only serialized values, so their
        /// order is free. An exception in one call leaves the fields of all later calls null.
        /// </summary>
        private void SetEquations()
        {
			SetEquationsTap();
			SetEquationsEnemies();
			SetEquationsFriend0();
			SetEquationsFriend1();
			SetEquationsFriend2();
			SetEquationsFriend3();
			SetEquationsBosses();
			SetEquationsReset();
        }

		private void SetEquationsTap()
		{
			// SortedList keeps the segments ordered by interval key, so MultipleEquation receives
			// a list sorted in ascending order, whatever values the interval fields hold.
			SortedList<int, IEquation> tapDamageEquations = new SortedList<int, IEquation>();

			tapDamageEquations.Add(_interval0, new DamageGeneralEquation(_damageTapBase0, _damageTapPower0));
			tapDamageEquations.Add(_interval1, new DamageGeneralEquation(_damageTapBase1, _damageTapPower1));
			tapDamageEquations.Add(_interval2, new DamageGeneralEquation(_damageTapBase2, _damageTapPower2));
			tapDamageEquations.Add(_interval3, new DamageGeneralEquation(_damageTapBase3, _damageTapPower3));

			// The damage and cost curves are wrapped separately, each over the same four keys.
			_tapDamageEquation = new MultipleEquation(tapDamageEquations);

			SortedList<int, IEquation> tapUpgradeCostEquations = new SortedList<int, IEquation>();

			// Only this first segment uses EspecialCostEquation. The tap cost curve is the only
			// one that mixes equation types across its intervals.
			tapUpgradeCostEquations.Add(_interval0, new EspecialCostEquation(_costTapBase0, _costTapPower0));
			tapUpgradeCostEquations.Add(_interval1, new CostEquation(_costTapBase1, _costTapPower1));
			tapUpgradeCostEquations.Add(_interval2, new CostEquation(_costTapBase2, _costTapPower2));
			tapUpgradeCostEquations.Add(_interval3, new CostEquation(_costTapBase3, _costTapPower3));

			_tapUpgradeCostEquation = new MultipleEquation(tapUpgradeCostEquations);
		}

		/// <summary>
		/// Enemy life and gold curves, both evaluated later at CombatController.CurrentLevel.
		/// </summary>
		private void SetEquationsEnemies()
		{
			SortedList<int, IEquation> enemiesLifeEquation = new SortedList<int, IEquation>();

			enemiesLifeEquation.Add(_interval0, new LifeEnemyEquation(_lifeEnemiesBase0, _lifeEnemiesPower0));
            enemiesLifeEquation.Add(_interval1, new LifeEnemyEquation(_lifeEnemiesBase1, _lifeEnemiesPower1));
            enemiesLifeEquation.Add(_interval2, new LifeEnemyEquation(_lifeEnemiesBase2, _lifeEnemiesPower2));
            enemiesLifeEquation.Add(_interval3, new LifeEnemyEquation(_lifeEnemiesBase3, _lifeEnemiesPower3));

            _enemiesLifeEquation = new MultipleEquation(enemiesLifeEquation);

			SortedList<int, IEquation> enemiesRewardEquation = new SortedList<int, IEquation>();

			// GoldEnemyEquation takes a third input for each interval, the divider.
			enemiesRewardEquation.Add(_interval0, new GoldEnemyEquation(_goldEnemiesBase0, _goldEnemiesPower0, _goldEnemiesDivider0));
            enemiesRewardEquation.Add(_interval1, new GoldEnemyEquation(_goldEnemiesBase1, _goldEnemiesPower1, _goldEnemiesDivider1));
            enemiesRewardEquation.Add(_interval2, new GoldEnemyEquation(_goldEnemiesBase2, _goldEnemiesPower2, _goldEnemiesDivider2));
            enemiesRewardEquation.Add(_interval3, new GoldEnemyEquation(_goldEnemiesBase3, _goldEnemiesPower3, _goldEnemiesDivider3));
            
            _enemiesRewardEquation = new MultipleEquation(enemiesRewardEquation);
        }

        /// <summary>
        /// Fills the slot 1 equations from the fields numbered 0; the local list names already use
        /// the slot number.
        /// </summary>
        private void SetEquationsFriend0()
        {
			SortedList<int, IEquation> friend1DamageEquations = new SortedList<int, IEquation>();

            friend1DamageEquations.Add(_interval0, new DamageGeneralEquation(_friend0DamageBase0, _friend0DamagePower0));
            friend1DamageEquations.Add(_interval1, new DamageGeneralEquation(_friend0DamageBase1, _friend0DamagePower1));
            friend1DamageEquations.Add(_interval2, new DamageGeneralEquation(_friend0DamageBase2, _friend0DamagePower2));
            friend1DamageEquations.Add(_interval3, new DamageGeneralEquation(_friend0DamageBase3, _friend0DamagePower3));
            
            _friend1DamageEquation = new MultipleEquation(friend1DamageEquations);

			SortedList<int, IEquation> friend1UpdateCostEquations = new SortedList<int, IEquation>();

            friend1UpdateCostEquations.Add(_interval0, new CostEquation(_friend0CostBase0, _friend0CostPower0));
            friend1UpdateCostEquations.Add(_interval1, new CostEquation(_friend0CostBase1, _friend0CostPower1));
            friend1UpdateCostEquations.Add(_interval2, new CostEquation(_friend0CostBase2, _friend0CostPower2));
            friend1UpdateCostEquations.Add(_interval3, new CostEquation(_friend0CostBase3, _friend0CostPower3));

            _friend1UpgradeCostEquation = new MultipleEquation(friend1UpdateCostEquations);
		}
        
        /// <summary>
        /// Slot 2 equations, built from the fields numbered 1.
        /// </summary>
        private void SetEquationsFriend1()
        {
			SortedList<int, IEquation> friend2DamageEquations = new SortedList<int, IEquation>();

			friend2DamageEquations.Add(_interval0, new DamageGeneralEquation(_friend1DamageBase0, _friend1DamagePower0));
			friend2DamageEquations.Add(_interval1, new DamageGeneralEquation(_friend1DamageBase1, _friend1DamagePower1));
			friend2DamageEquations.Add(_interval2, new DamageGeneralEquation(_friend1DamageBase2, _friend1DamagePower2));
			friend2DamageEquations.Add(_interval3, new DamageGeneralEquation(_friend1DamageBase3, _friend1DamagePower3));
            
            _friend2DamageEquation = new MultipleEquation(friend2DamageEquations);

			SortedList<int, IEquation> friend2UpdateCostEquations = new SortedList<int, IEquation>();

			friend2UpdateCostEquations.Add(_interval0, new CostEquation(_friend1CostBase0, _friend1CostPower0));
			friend2UpdateCostEquations.Add(_interval1, new CostEquation(_friend1CostBase1, _friend1CostPower1));
			friend2UpdateCostEquations.Add(_interval2, new CostEquation(_friend1CostBase2, _friend1CostPower2));
			friend2UpdateCostEquations.Add(_interval3, new CostEquation(_friend1CostBase3, _friend1CostPower3));

            _friend2UpgradeCostEquation = new MultipleEquation(friend2UpdateCostEquations);
        }
        
		/// <summary>
		/// Slot 3 equations, built from the fields numbered 2.
		/// </summary>
		private void SetEquationsFriend2()
		{
			SortedList<int, IEquation> friend3DamageEquations = new SortedList<int, IEquation>();

			friend3DamageEquations.Add(_interval0, new DamageGeneralEquation(_friend2DamageBase0, _friend2DamagePower0));
			friend3DamageEquations.Add(_interval1, new DamageGeneralEquation(_friend2DamageBase1, _friend2DamagePower1));
			friend3DamageEquations.Add(_interval2, new DamageGeneralEquation(_friend2DamageBase2, _friend2DamagePower2));
			friend3DamageEquations.Add(_interval3, new DamageGeneralEquation(_friend2DamageBase3, _friend2DamagePower3));

			_friend3DamageEquation = new MultipleEquation(friend3DamageEquations);

			SortedList<int, IEquation> friend3UpdateCostEquations = new SortedList<int, IEquation>();

			friend3UpdateCostEquations.Add(_interval0, new CostEquation(_friend2CostBase0, _friend2CostPower0));
			friend3UpdateCostEquations.Add(_interval1, new CostEquation(_friend2CostBase1, _friend2CostPower1));
			friend3UpdateCostEquations.Add(_interval2, new CostEquation(_friend2CostBase2, _friend2CostPower2));
			friend3UpdateCostEquations.Add(_interval3, new CostEquation(_friend2CostBase3, _friend2CostPower3));

			_friend3UpgradeCostEquation = new MultipleEquation(friend3UpdateCostEquations);
		}

		/// <summary>
		/// Slot 4 equations, built from the fields numbered 3.
		/// </summary>
		private void SetEquationsFriend3()
		{
			SortedList<int, IEquation> friend4DamageEquations = new SortedList<int, IEquation>();

			friend4DamageEquations.Add(_interval0, new DamageGeneralEquation(_friend3DamageBase0, _friend3DamagePower0));
			friend4DamageEquations.Add(_interval1, new DamageGeneralEquation(_friend3DamageBase1, _friend3DamagePower1));
			friend4DamageEquations.Add(_interval2, new DamageGeneralEquation(_friend3DamageBase2, _friend3DamagePower2));
			friend4DamageEquations.Add(_interval3, new DamageGeneralEquation(_friend3DamageBase3, _friend3DamagePower3));

			_friend4DamageEquation = new MultipleEquation(friend4DamageEquations);

			SortedList<int, IEquation> friend4UpdateCostEquations = new SortedList<int, IEquation>();

			friend4UpdateCostEquations.Add(_interval0, new CostEquation(_friend3CostBase0, _friend3CostPower0));
			friend4UpdateCostEquations.Add(_interval1, new CostEquation(_friend3CostBase1, _friend3CostPower1));
			friend4UpdateCostEquations.Add(_interval2, new CostEquation(_friend3CostBase2, _friend3CostPower2));
			friend4UpdateCostEquations.Add(_interval3, new CostEquation(_friend3CostBase3, _friend3CostPower3));

			_friend4UpgradeCostEquation = new MultipleEquation(friend4UpdateCostEquations);
			
		}

		/// <summary>
		/// The boss curves reuse the enemy life and gold inputs segment by segment, each adding one
		/// shared boss multiplier. A change to _lifeEnemiesPower2, for example, moves both enemy
		/// and boss life in interval 2.
		/// </summary>
		private void SetEquationsBosses()
		{
			SortedList<int, IEquation> bossLifeEquation = new SortedList<int, IEquation>();

			bossLifeEquation.Add(_interval0, new LifeBossEquation(_lifeEnemiesBase0, _lifeEnemiesPower0, _lifeMultiplierBosses));
            bossLifeEquation.Add(_interval1, new LifeBossEquation(_lifeEnemiesBase1, _lifeEnemiesPower1, _lifeMultiplierBosses));
            bossLifeEquation.Add(_interval2, new LifeBossEquation(_lifeEnemiesBase2, _lifeEnemiesPower2, _lifeMultiplierBosses));
            bossLifeEquation.Add(_interval3, new LifeBossEquation(_lifeEnemiesBase3, _lifeEnemiesPower3, _lifeMultiplierBosses));

            _bossLifeEquation = new MultipleEquation(bossLifeEquation);

			SortedList<int, IEquation> bossRewardEquation = new SortedList<int, IEquation>();

			bossRewardEquation.Add(_interval0, new GoldBossEquation(_goldEnemiesBase0, _goldEnemiesPower0, _goldEnemiesDivider0, _goldMultiplierBosses));
            bossRewardEquation.Add(_interval1, new GoldBossEquation(_goldEnemiesBase1, _goldEnemiesPower1, _goldEnemiesDivider1, _goldMultiplierBosses));
            bossRewardEquation.Add(_interval2, new GoldBossEquation(_goldEnemiesBase2, _goldEnemiesPower2, _goldEnemiesDivider2, _goldMultiplierBosses));
            bossRewardEquation.Add(_interval3, new GoldBossEquation(_goldEnemiesBase3, _goldEnemiesPower3, _goldEnemiesDivider3, _goldMultiplierBosses));
            
            _bossRewardEquation = new MultipleEquation(bossRewardEquation);
		}

		/// <summary>
		/// The reset curve has its own inputs plus one shared multiplier, keyed by the same
		/// intervals as every other curve.
		/// </summary>
		private void SetEquationsReset()
		{
			SortedList<int, IEquation> resetRewardEquation = new SortedList<int, IEquation>();

			resetRewardEquation.Add(_interval0, new GoldResetEquation(_goldResetBase0, _goldResetPower0, _goldResetDivider0, _goldMultiplierReset));
			resetRewardEquation.Add(_interval1, new GoldResetEquation(_goldResetBase1, _goldResetPower1, _goldResetDivider1, _goldMultiplierReset));
			resetRewardEquation.Add(_interval2, new GoldResetEquation(_goldResetBase2, _goldResetPower2, _goldResetDivider2, _goldMultiplierReset));
			resetRewardEquation.Add(_interval3, new GoldResetEquation(_goldResetBase3, _goldResetPower3, _goldResetDivider3, _goldMultiplierReset));

			_resetRewardEquation = new MultipleEquation(resetRewardEquation);
		}

        #endregion

        /// <summary>
        /// The current damage is computed for the current level and tap treasure multiplier on
        /// every call, so a jump of several levels or a new multiplier is shown at once.
        /// </summary>
        private void SetTapDamage()
        {
			// With a TapDamageMultiplicator of 2 and player level 10, this stores 2 times the
			// curve at 10, and the next line stores 2 times the curve at 11. Both values use the
			// multiplier as read at this moment.
			_tapDamage = TreasuresController.Instance.TapDamageMultiplicator * _tapDamageEquation.Calc(PlayerController.Instance.Level);

			_nextLevelTapDamage = TreasuresController.Instance.TapDamageMultiplicator * _tapDamageEquation.Calc(PlayerController.Instance.Level + 1);
        }

        private void SetTapUpgradeCost()
        {
			// Cost is taken at the current level, not at level plus one, and carries no treasure
			// multiplier.
			_tapUpgradeCost = _tapUpgradeCostEquation.Calc(PlayerController.Instance.Level);
        }

        /// <summary>
        /// Same scheme as tap damage, for the helper level in slot 1.
        /// </summary>
        private void SetFriend1Damage()
        {
            // Null means the slot holds no helper. Both damages come from the slot's own Level,
            // not from the player level.
            if (FriendsController.Instance.FriendSlot_1 != null)
            {

                _friend1Damage = TreasuresController.Instance.Friend1DamageMultiplicator * _friend1DamageEquation.Calc(FriendsController.Instance.FriendSlot_1.Level);

                _friend1NextLevelDamage = TreasuresController.Instance.Friend1DamageMultiplicator * _friend1DamageEquation.Calc(FriendsController.Instance.FriendSlot_1.Level + 1);
            }
            else
            {
				// An empty slot deals no damage.
				_friend1Damage = 0;
            }
        }

        /// <summary>
        /// Same as slot 1, for slot 2: the multiplier is Friend2DamageMultiplicator and the
        /// equation is built from the fields numbered 1. An empty slot zeroes only the current
        /// damage.
        /// </summary>
        private void SetFriend2Damage()
        {
            if (FriendsController.Instance.FriendSlot_2 != null)
            {
                _friend2Damage = TreasuresController.Instance.Friend2DamageMultiplicator * _friend2DamageEquation.Calc(FriendsController.Instance.FriendSlot_2.Level);

                _friend2NextLevelDamage = TreasuresController.Instance.Friend2DamageMultiplicator * _friend2DamageEquation.Calc(FriendsController.Instance.FriendSlot_2.Level + 1);
            }
            else
            {
                _friend2Damage = 0;
            }
        }

        /// <summary>
        /// Slot 3 version, using Friend3DamageMultiplicator; the next-level damage is written only
        /// when the slot is filled.
        /// </summary>
        private void SetFriend3Damage()
        {
            if (FriendsController.Instance.FriendSlot_3 != null)
            {
                _friend3Damage = TreasuresController.Instance.Friend3DamageMultiplicator * _friend3DamageEquation.Calc(FriendsController.Instance.FriendSlot_3.Level);

				_friend3NextLevelDamage = TreasuresController.Instance.Friend3DamageMultiplicator * _friend3DamageEquation.Calc(FriendsController.Instance.FriendSlot_3.Level + 1);
            }
            else
            {
                _friend3Damage = 0;
            }
        }

        /// <summary>
        /// Slot 4 version, using Friend4DamageMultiplicator; the next-level damage is written only
        /// when the slot is filled.
        /// </summary>
        private void SetFriend4Damage()
        {
            if (FriendsController.Instance.FriendSlot_4 != null)
            {
                _friend4Damage = TreasuresController.Instance.Friend4DamageMultiplicator * _friend4DamageEquation.Calc(FriendsController.Instance.FriendSlot_4.Level);

                _friend4NextLevelDamage = TreasuresController.Instance.Friend4DamageMultiplicator * _friend4DamageEquation.Calc(FriendsController.Instance.FriendSlot_4.Level + 1);
            }
            else
            {
                _friend4Damage = 0;
            }
        }

        /// <summary>
        /// Nothing is written for an empty slot, so the cost from the last filled state, or null,
        /// remains.
        /// </summary>
        private void SetFriend1UpgradeCost()
        {
            if (FriendsController.Instance.FriendSlot_1 != null)
            {
                _friend1UpgradeCost = _friend1UpgradeCostEquation.Calc(FriendsController.Instance.FriendSlot_1.Level);
            }
        }

        /// <summary>
        /// Slot 2 cost: written only while the slot is filled, with no treasure multiplier.
        /// </summary>
        private void SetFriend2UpgradeCost()
        {
            if (FriendsController.Instance.FriendSlot_2 != null)
            {
                _friend2UpgradeCost = _friend2UpgradeCostEquation.Calc(FriendsController.Instance.FriendSlot_2.Level);
            }
        }

        /// <summary>
        /// Slot 3 cost: written only while the slot is filled, with no treasure multiplier.
        /// </summary>
        private void SetFriend3UpgradeCost()
        {
            if (FriendsController.Instance.FriendSlot_3 != null)
            {
                _friend3UpgradeCost = _friend3UpgradeCostEquation.Calc(FriendsController.Instance.FriendSlot_3.Level);
            }
        }

        /// <summary>
        /// Slot 4 cost: written only while the slot is filled, with no treasure multiplier.
        /// </summary>
        private void SetFriend4UpgradeCost()
        {
            if (FriendsController.Instance.FriendSlot_4 != null)
            {
                _friend4UpgradeCost = _friend4UpgradeCostEquation.Calc(FriendsController.Instance.FriendSlot_4.Level);
            }
        }

        /// <summary>
        /// Evaluated at the combat stage, with no multiplier.
        /// </summary>
        private void SetEnemiesLife()
        {
            _enemiesLife = _enemiesLifeEquation.Calc(CombatController.Instance.CurrentLevel);
        }

        private void SetEnemiesReward()
        {
			// This is the money treasure multiplier times the curve at the current stage. For
			// stage 5 and a multiplier of 3, it stores 3 times the curve at 5.
			_enemiesReward = TreasuresController.Instance.MoneyRewardMultiplicator * _enemiesRewardEquation.Calc(CombatController.Instance.CurrentLevel);
        }

        /// <summary>
        /// Boss life at the current stage, with no multiplier, like ordinary enemy life.
        /// </summary>
        private void SetBossLife()
        {
            _bossLife = _bossLifeEquation.Calc(CombatController.Instance.CurrentLevel);
        }

        /// <summary>
        /// Boss gold uses the same money multiplier as ordinary enemies, applied to the boss curve.
        /// </summary>
        private void SetBossReward()
        {
			_bossReward = TreasuresController.Instance.MoneyRewardMultiplicator * _bossRewardEquation.Calc(CombatController.Instance.CurrentLevel);
        }

        private void SetResetReward()
        {
            // Evaluated at the combat stage, with no treasure multiplier.
            _resetReward = _resetRewardEquation.Calc(CombatController.Instance.CurrentLevel);
        }
        #region Calling

        /// <summary>
        /// Called when the player level changes. Only the tap values depend on that level, so only
        /// they are recomputed. Nothing in this class reacts to a treasure multiplier change on its
        /// own, so a new TapDamageMultiplicator shows up at the next level change or Initialize.
        /// </summary>
        public void PlayerController_OnLevelChange()
        {
            if (_initialized)
            {
				SetTapDamage();
				SetTapUpgradeCost();
			}
		}
        
        /// <summary>
        /// All five stage-based values are recomputed together, because each one is evaluated at
        /// CombatController.CurrentLevel.
        /// </summary>
        public void CombatController_OnCurrentLevelChange()
        {
            if (_initialized)
            {
				SetEnemiesLife();
				SetEnemiesReward();
				SetBossLife();
				SetBossReward();
				SetResetReward();
			}
		}

        /// <summary>
        /// For the current stage this returns the cached value and skips the calculation. Any other
        /// stage is computed on demand from the enemy reward curve and the same money treasure
        /// multiplier.
        /// </summary>
        public BigInteger GetMissionBaseMoneyReward(uint level)
        {
            // For the current stage the cached value is returned, so before Initialize a match
            // returns the field's initial null rather than a computed value.
            if (level == CombatController.Instance.CurrentLevel)
            {
                return _enemiesReward;
            }
            else
            {
                // Example: at current stage 12, a request for 15 evaluates the curve at 15 and
                // multiplies it by the current money multiplier; nothing is cached.
                return TreasuresController.Instance.MoneyRewardMultiplicator * _enemiesRewardEquation.Calc(level);
            }
        }

        /// <summary>
        /// Reacts to a change in one slot and recomputes the damage and upgrade cost of that slot
        /// only, leaving the other three untouched.
        /// </summary>
        public void FriendsController_OnFriendChange(FriendState friendState)
        {
            if (_initialized)
            {
                // Slot numbers run from 1 to 4; any other value matches no case and changes
                // nothing.
                switch (friendState.Slot)
                {
					case 1:
						SetFriend1Damage();
						SetFriend1UpgradeCost();
						break;

					case 2:
						SetFriend2Damage();
						SetFriend2UpgradeCost();
						break;
                        
					case 3:
						SetFriend3Damage();
						SetFriend3UpgradeCost();
						break;
                    
					case 4:
						SetFriend4Damage();
						SetFriend4UpgradeCost();
						break;
				}
			}
        }

        #endregion
    }
}
