using System.Numerics;

namespace com.RalleVel.RabbitsVsMutants {
    /// <summary>
    /// A progression curve: the value it gives at a level.
    /// </summary>
    public interface IEquation {
        BigInteger Calc(BigInteger level);
    }
}
