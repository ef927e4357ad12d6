namespace Beldavik.SceneManagement
{
    /// <summary>
    /// A scene is one piece (Standalone) or a world streamed in split scenes (Streamed).
    /// </summary>
    public enum SceneType
    {
        Standalone,
        Streamed
    }
}
