/*
 * Computes a per-level value as base times (level − 1 plus power raised to level − 1), scaled by a
 * fixed multiplier.
 */
using System.Numerics;

namespace com.RalleVel.RabbitsVsMutants {
    public class LifeBossEquation : IEquation {
        private int _base;
        private float _power;
        private int _multiplier;

        public LifeBossEquation(int baseValue, float powerValue, int multiplierValue) {
            this._base = baseValue;
            this._power = powerValue;
            this._multiplier = multiplierValue;
        }

        public BigInteger Calc(BigInteger level) {
            // At level 1 the bracket is 0+1, so the result is base times multiplier. Base 10,
            // power 2, level 3 and multiplier 5 give 10*(2+4)*5=300.
            return (BigInteger)this._base * (level - 1 + BigInteger.Pow(this._power, level - 1)) * this._multiplier;
        }
    }
}
