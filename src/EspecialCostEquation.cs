using System.Numerics;

namespace com.RalleVel.RabbitsVsMutants {
    /// <summary>
    /// Power term only, without the linear term of CostEquation.
    /// </summary>
    public class EspecialCostEquation : IEquation {
        private int _base;
        private float _power;

        public EspecialCostEquation(int baseValue, float powerValue) {
            this._base = baseValue;
            this._power = powerValue;
        }

        public BigInteger Calc(BigInteger level) {
            return (BigInteger)this._base * BigInteger.Pow(this._power, level - 1);
        }
    }
}
