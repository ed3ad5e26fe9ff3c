using System.Numerics;

namespace com.RalleVel.RabbitsVsMutants {
    public class GoldBossEquation : IEquation {
        private int _base;
        private float _power;
        private int _divider;
        private int _multiplier;

        public GoldBossEquation(int baseValue, float powerValue, int divider, int multiplier) {
            this._base = baseValue;
            this._power = powerValue;
            this._divider = divider;
            this._multiplier = multiplier;
        }

        /// <summary>
        /// The enemy reward times _multiplier; division happens first, so the result truncates
        /// before the multiplication.
        /// </summary>
        public BigInteger Calc(BigInteger level) {
            return (BigInteger)this._base * (level - 1 + BigInteger.Pow(this._power, level - 1)) / this._divider * this._multiplier;
        }
    }
}
