using System.Numerics;

namespace com.RalleVel.RabbitsVsMutants {
    public class CostEquation : IEquation {
        private int _base;
        private float _power;

        public CostEquation(int baseValue, float powerValue) {
            this._base = baseValue;
            this._power = powerValue;
        }

        public BigInteger Calc(BigInteger level) {
            return (BigInteger)this._base * (level - 1 + BigInteger.Pow(this._power, level - 1));
        }
    }
}
