/*
 * Chooses one of several equations by level and passes the level to it, so different level ranges
 * can follow different formulas.
 */
using System.Collections.Generic;
using System.Numerics;

namespace com.RalleVel.RabbitsVsMutants {
    public class MultipleEquation : IEquation {
        private SortedList<int, IEquation> _levelEquations;

        public MultipleEquation(SortedList<int, IEquation> levelEquations) {
            this._levelEquations = levelEquations;
        }

        /// <summary>
        /// Keys iterate in ascending order, so the entry kept last has the largest key not above
        /// level. With keys {1,10}, level 5 uses key 1 and level 10 uses key 10.
        /// </summary>
        public BigInteger Calc(BigInteger level) {
            IEquation equation = null;
            foreach(KeyValuePair<int, IEquation> keyValuePair in this._levelEquations) {
                if(keyValuePair.Key > level) {
                    break;
                }
                equation = keyValuePair.Value;
            }
            // A level below the smallest key, or an empty list, yields zero.
            if(equation == null) {
                return BigInteger.Zero;
            }
            return equation.Calc(level);
        }
    }
}
