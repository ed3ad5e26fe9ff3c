/*
 * Computes a per-level value as base times (level − 1 plus power raised to level − 1), with no
 * further scaling.
 */
using System.Numerics;

namespace com.RalleVel.RabbitsVsMutants {
    public class LifeEnemyEquation : IEquation {
        private int _base;
        private float _power;

        public LifeEnemyEquation(int baseValue, float powerValue) {
            this._base = baseValue;
            this._power = powerValue;
        }

        public BigInteger Calc(BigInteger level) {
            // Base 10, power 2, level 3 gives 10*(2+4)=60, and level 1 gives the base itself.
            return (BigInteger)this._base * (level - 1 + BigInteger.Pow(this._power, level - 1));
        }
    }
}
