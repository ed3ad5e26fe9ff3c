namespace com.RalleVel
{
    /// <summary>
    /// Ticked by FixedUpdateManager with the real seconds since its previous pass.
    /// </summary>
    public interface IFixedTickable
    {
        void FixedTick(float realDeltaTime);
    }
}
