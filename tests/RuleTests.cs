/*
 * Checks the rules that need no scene: the BigInteger cost and damage curves, how MultipleEquation
 * chooses a curve by level, how the update managers add and remove tickables within a frame, and
 * how time is formatted. The assembly attribute turns off parallel runs for every test here,
 * because scenes and controllers are reached through shared static state and Engine.Reset.
 */
using System.Collections.Generic;
using System.Numerics;
using com.RalleVel;
using com.RalleVel.RabbitsVsMutants;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>The rules the jobs rest on that need no scene: the curves, the interval choice, the
    /// update manager's registration rules and the time format.</summary>
    public class RuleTests
    {
        /// <summary>
        /// The expected values come from the form base × (⌊power^(level − 1)⌋ + level − 1). At base
        /// 10, power 1.5 and level 4 this is 10 × (3 + 3) = 60. EspecialCost drops the "+ level −
        /// 1", giving 30; the gold curves divide that 60 by their divisor of 4, giving 15; LifeBoss
        /// multiplies by 4, giving 240.
        /// </summary>
        [Fact]
        public void EquationsFollowTheirCurves()
        {
            // power^(level - 1) is exact then rounded down: 1.5^3 = 3.375 gives 3.
            Assert.Equal(new BigInteger(10 * (3 + 3)), new DamageGeneralEquation(10, 1.5f).Calc(4));
            Assert.Equal(new BigInteger(10 * (3 + 3)), new CostEquation(10, 1.5f).Calc(4));
            Assert.Equal(new BigInteger(10 * 3), new EspecialCostEquation(10, 1.5f).Calc(4));
            Assert.Equal(new BigInteger(10 * 6 / 4), new GoldEnemyEquation(10, 1.5f, 4).Calc(4));
            // The boss gold divides before it multiplies: 10 * 6 / 4 = 15, then * 3.
            Assert.Equal(new BigInteger(45), new GoldBossEquation(10, 1.5f, 4, 3).Calc(4));
            Assert.Equal(new BigInteger(10 * 6), new LifeEnemyEquation(10, 1.5f).Calc(4));
            Assert.Equal(new BigInteger(10 * 6 * 4), new LifeBossEquation(10, 1.5f, 4).Calc(4));
            Assert.Equal(new BigInteger(45), new GoldResetEquation(10, 1.5f, 4, 3).Calc(4));
            // At level 1 the power term is 1 and the added term is 0, so the curve returns its
            // base, 7.
            Assert.Equal(new BigInteger(7), new DamageGeneralEquation(7, 2f).Calc(1));
            // Level 101 at power 2 is far past a long; the curve stays exact.
            Assert.Equal(BigInteger.Pow(new BigInteger(2), new BigInteger(100)) + 100, new CostEquation(1, 2f).Calc(101));
        }

        [Fact]
        public void MultipleEquationUsesTheIntervalStartedByTheLargestKeyNotAboveTheLevel()
        {
            // Keys are listed out of order on purpose: SortedList orders them as 5 then 10
            // whatever the insertion order.
            var equation = new MultipleEquation(new SortedList<int, IEquation>
            {
                { 10, new EspecialCostEquation(100, 1f) },
                { 5, new EspecialCostEquation(10, 1f) },
            });
            // Below the smallest key no interval applies, and the result is zero.
            Assert.Equal(BigInteger.Zero, equation.Calc(4));
            Assert.Equal(new BigInteger(10), equation.Calc(5));
            Assert.Equal(new BigInteger(10), equation.Calc(9));
            Assert.Equal(new BigInteger(100), equation.Calc(10));
            // The last interval has no upper end, so level 1000 still uses the key-10 curve.
            Assert.Equal(new BigInteger(100), equation.Calc(1000));
        }

        /// <summary>
        /// Implements all three tick interfaces so one type can be registered with each update
        /// manager. OnTick lets a test act while it is being ticked.
        /// </summary>
        class Counter : ITickable, IFixedTickable, ILateTickable
        {
            public int Ticks;
            public System.Action OnTick;
            public void Tick(float realDeltaTime)
            {
                Ticks++;
                OnTick?.Invoke();
            }
            public void FixedTick(float realDeltaTime) => Tick(realDeltaTime);
            public void LateTick(float realDeltaTime) => Tick(realDeltaTime);
        }

        [Fact]
        public void UpdateManagerAddsOnTheNextPassOnceAndRemovesAtOnce()
        {
            Engine.Reset();
            var manager = new GameObject("UpdateManager").AddComponent<UpdateManager>();
            var counter = new Counter();
            // The second Add of the same object is ignored, so one frame ticks it once.
            manager.Add(counter);
            manager.Add(counter);
            Engine.RunFrame(0.1f);
            Assert.Equal(1, counter.Ticks);

            // Remove takes effect at once: the next frame does not tick it.
            manager.Remove(counter);
            Engine.RunFrame(0.1f);
            Assert.Equal(1, counter.Ticks);

            // Removed while still waiting to join: it never ticks.
            var late = new Counter();
            manager.Add(late);
            manager.Remove(late);
            // Added again after its slot was purged: it joins again.
            manager.Add(counter);
            Engine.RunFrame(0.1f);
            Engine.RunFrame(0.1f);
            Assert.Equal(0, late.Ticks);
            Assert.Equal(3, counter.Ticks);
        }

        [Fact]
        public void UpdateManagersKeepTickingTheOthersWhenOneRemovesItselfInItsTick()
        {
            Engine.Reset();
            var managers = new GameObject("UpdateManagers");
            var update = managers.AddComponent<UpdateManager>();
            var fixedUpdate = managers.AddComponent<FixedUpdateManager>();
            var lateUpdate = managers.AddComponent<LateUpdateManager>();
            var leaving = new[] { new Counter(), new Counter(), new Counter() };
            var staying = new[] { new Counter(), new Counter(), new Counter() };
            // Each leaving counter removes itself from its own manager during its first tick. It
            // must tick only once, and the staying counter beside it must tick in both frames.
            leaving[0].OnTick = () => update.Remove(leaving[0]);
            leaving[1].OnTick = () => fixedUpdate.Remove(leaving[1]);
            leaving[2].OnTick = () => lateUpdate.Remove(leaving[2]);
            update.Add(leaving[0]);
            update.Add(staying[0]);
            fixedUpdate.Add(leaving[1]);
            fixedUpdate.Add(staying[1]);
            lateUpdate.Add(leaving[2]);
            lateUpdate.Add(staying[2]);
            Engine.RunFrame(0.1f);
            Engine.RunFrame(0.1f);
            Assert.All(leaving, counter => Assert.Equal(1, counter.Ticks));
            Assert.All(staying, counter => Assert.Equal(2, counter.Ticks));
        }

        [Fact]
        public void FormatTimeShowsTwoUnits()
        {
            // Only the two largest units are shown, with the second zero-padded: 3725 s is 1h 2m
            // 5s and prints "1h 02m".
            Assert.Equal("1h 02m", UIHelper.FormatTime(3725));
            Assert.Equal("2m 05s", UIHelper.FormatTime(125));
            // Passing false drops the second unit.
            Assert.Equal("1h", UIHelper.FormatTime(3600, false));
            Assert.Equal("2m", UIHelper.FormatTime(120, false));
            Assert.Equal("45s", UIHelper.FormatTime(45));
            // A negative time prints as zero seconds, and a fraction under a minute keeps one
            // decimal.
            Assert.Equal("0s", UIHelper.FormatTime(-5));
            Assert.Equal("1.5s", UIHelper.FormatTime(1.5f));
        }
    }
}
