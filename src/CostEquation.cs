namespace com.RalleVel.RabbitsVsMutants {
    /// <summary>
    /// The same curve as the enemy life: base * (level - 1 + power^(level - 1)).
    /// </summary>
    public class CostEquation : LifeEnemyEquation {
        public CostEquation(int baseValue, float powerValue) : base(baseValue, powerValue) {
        }
    }
}
