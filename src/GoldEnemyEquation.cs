namespace com.RalleVel.RabbitsVsMutants {
    /// <summary>
    /// The reset reward curve with a multiplier of 1: base * (level - 1 + power^(level - 1)) / divider,
    /// truncated; a zero divider throws.
    /// </summary>
    public class GoldEnemyEquation : GoldResetEquation {
        public GoldEnemyEquation(int baseValue, float powerValue, int divider) : base(baseValue, powerValue, divider, 1) {
        }
    }
}
