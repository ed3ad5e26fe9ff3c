namespace com.RalleVel
{
    /// <summary>
    /// Ticked by UpdateManager with the real seconds since its previous pass.
    /// </summary>
    public interface ITickable
    {
        void Tick(float realDeltaTime);
    }
}
