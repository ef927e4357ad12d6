using UnityEngine;

/// <summary>
/// The game's clock: Unity's scaled time, which Pause stops and UnPause restores.
/// </summary>
public static class TimeManager
{
    private static float s_scaleBeforePause = 1f;
    private static bool s_isPaused;

    public static float time
    {
        get { return Time.time; }
    }

    public static float deltaTime
    {
        get { return Time.deltaTime; }
    }

    public static float timeScale
    {
        get { return Time.timeScale; }
        set { Time.timeScale = value; }
    }

    /// <summary>
    /// Stops game time; a second pause keeps the scale saved by the first.
    /// </summary>
    public static void Pause()
    {
        if (s_isPaused)
        {
            return;
        }
        s_isPaused = true;
        s_scaleBeforePause = Time.timeScale;
        Time.timeScale = 0f;
    }

    public static void UnPause()
    {
        if (!s_isPaused)
        {
            return;
        }
        s_isPaused = false;
        Time.timeScale = s_scaleBeforePause;
    }
}
