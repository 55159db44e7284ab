namespace Graphite
{
    /// <summary>
    /// Manual: the user edits the composition. Auto: it is only laid out and shown.
    /// </summary>
    public enum Modes
    {
        Manual,
        Auto
    }
}
