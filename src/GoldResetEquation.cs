/*
 * Computes a per-level amount from base, power, divider and multiplier values fixed at
 * construction, growing with the power raised to the level.
 */
using System.Numerics;

namespace com.RalleVel.RabbitsVsMutants {
    public class GoldResetEquation : IEquation {
        private int _base;
        private float _power;
        private int _divider;
        private int _multiplier;

        public GoldResetEquation(int baseValue, float powerValue, int divider, int multiplier) {
            this._base = baseValue;
            this._power = powerValue;
            this._divider = divider;
            this._multiplier = multiplier;
        }

        public BigInteger Calc(BigInteger level) {
            // Division truncates before the multiplier applies: base 10, power 2, level 1 gives
            // 10*(0+1)=10, then /4=2, then *3=6, not the 7 that multiplying first would give.
            return (BigInteger)this._base * (level - 1 + BigInteger.Pow(this._power, level - 1)) / this._divider * this._multiplier;
        }
    }
}
