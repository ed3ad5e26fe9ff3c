namespace com.RalleVel
{
    /// <summary>
    /// Ticked by LateUpdateManager with the real seconds since its previous pass.
    /// </summary>
    public interface ILateTickable
    {
        void LateTick(float realDeltaTime);
    }
}
