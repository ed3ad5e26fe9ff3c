/*
 * Computes base plus power raised to the level, using integer inputs.
 */
using System.Numerics;
using UnityEngine;

namespace com.RalleVel.RabbitsVsMutants {
    public class __TestEquation : IEquation {
        private int _base;
        private int _power;

        public __TestEquation(int baseValue, int powerValue) {
            this._base = baseValue;
            this._power = powerValue;
        }

        public BigInteger Calc(BigInteger level) {
            // The exponent is the level itself, not level − 1. Base 5, power 2 and level 3 give
            // 5+8=13, and level 0 gives base+1.
            return this._base + BigInteger.Pow((BigInteger)this._power, level);
        }
    }
}
