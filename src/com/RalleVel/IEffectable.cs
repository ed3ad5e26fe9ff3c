namespace com.RalleVel
{
    /// <summary>
    /// An effect that can be started and stopped.
    /// </summary>
    public interface IEffectable
    {
        void Play();
        void Stop();
    }
}
