using UnityEngine;

public class halfscreen : MonoBehaviour
{
	/// <summary>
	/// Use only with fullscreen games. It will change screen resolution to halfscreen.
	/// </summary>
	public bool HalfResolution;


    /// <summary>
    /// The current display resolution is halved only when HalfResolution is set, for example
    /// 1920x1080 to 960x540.
    /// </summary>
    public void Init(bool searchForNonDepthmapAlphaObjects = false)
    {
		if (HalfResolution)
            Screen.SetResolution((Screen.currentResolution.width / 2), (Screen.currentResolution.height / 2),	Screen.fullScreen, Screen.currentResolution.refreshRate);
	}
}
