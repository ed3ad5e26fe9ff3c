namespace com.RalleVel.RabbitsVsMutants {
    /// <summary>
    /// The enemy reward times _multiplier, the same curve as the reset reward: division happens
    /// first, so the result truncates before the multiplication.
    /// </summary>
    public class GoldBossEquation : GoldResetEquation {
        public GoldBossEquation(int baseValue, float powerValue, int divider, int multiplier) : base(baseValue, powerValue, divider, multiplier) {
        }
    }
}
