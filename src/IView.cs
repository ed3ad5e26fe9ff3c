namespace com.RalleVel.RabbitsVsMutants
{
    /// <summary>
    /// A panel the menu can show and hide.
    /// </summary>
    public interface IView
    {
        void Show();
        void Hide();
    }
}
