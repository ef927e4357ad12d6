using UnityEngine;

/// <summary>
/// Halves the screen resolution on start.
/// </summary>
public class halfresolution : MonoBehaviour
{
    void Start()
    {
            // Integer division rounds down, so 1920x1080 becomes 960x540. Fullscreen mode and
            // refresh rate are kept.
            Screen.SetResolution((Screen.currentResolution.width / 2), (Screen.currentResolution.height / 2),	Screen.fullScreen, Screen.currentResolution.refreshRate);
	}
}
