using System.Numerics;

namespace com.RalleVel.RabbitsVsMutants {
    public class GoldEnemyEquation : IEquation {
        private int _base;
        private float _power;
        private int _divider;

        public GoldEnemyEquation(int baseValue, float powerValue, int divider) {
            this._base = baseValue;
            this._power = powerValue;
            this._divider = divider;
        }

        /// <summary>
        /// Integer division, so the result is truncated; a zero _divider throws.
        /// </summary>
        public BigInteger Calc(BigInteger level) {
            return (BigInteger)this._base * (level - 1 + BigInteger.Pow(this._power, level - 1)) / this._divider;
        }
    }
}
