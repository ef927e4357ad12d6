namespace Beldavik.Console
{
    /// <summary>
    /// Pauses the game while the debug console is open.
    /// </summary>
    public interface IPauseHandler
    {
        void OnDebugConsolePause();
        void OnDebugConsoleUnpause();
    }
}
