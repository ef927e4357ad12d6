using UnityEngine;

/// <summary>
/// Tells the horse's parts (its footsteps) when it enters and leaves water.
/// </summary>
public class HorseSwimmingStarter : MonoBehaviour
{
    public void OnWaterVolumeEnter(WaterVolume waterVolume)
    {
        BroadcastMessage("OnHorseEnterWater", SendMessageOptions.DontRequireReceiver);
    }

    public void OnWaterVolumeExit(WaterVolume waterVolume)
    {
        BroadcastMessage("OnHorseExitWater", SendMessageOptions.DontRequireReceiver);
    }
}
