namespace Graphite.Windows
{
    /// <summary>
    /// A popup whose close button its owner may handle instead of the window closing itself.
    /// </summary>
    public interface IDetachableWindow
    {
        bool IsCloseButtonEventNull();

        void FireCloseButtonPressedEvent(object sender);
    }
}
