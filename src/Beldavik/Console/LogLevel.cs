namespace Beldavik.Console
{
    /// <summary>
    /// How a console message is shown.
    /// </summary>
    public enum LogLevel
    {
        Error,
        Warning,
        Debug
    }
}
