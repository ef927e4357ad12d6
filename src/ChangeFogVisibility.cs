/*
 * Turns the global scene fog on, off, or to the opposite of its current setting.
 */
using UnityEngine;

public class ChangeFogVisibility : MonoBehaviour
{
	public void ToggleFog()
	{
		RenderSettings.fog = !RenderSettings.fog;
	}
	
	public void EnableFog() 
	{
		RenderSettings.fog = true;
	}
	
	public void DisableFog()
	{
		RenderSettings.fog = false;
	}
}
