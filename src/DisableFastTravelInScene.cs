/*
 * Turns off fast travel for as long as this object exists and turns it back on when the object is
 * destroyed, for example when its scene unloads.
 */
using UnityEngine;

public class DisableFastTravelInScene : MonoBehaviour
{
    private void Awake()
    {
        PlayerController.AllowFastTravel = false;
    }

    private void OnDestroy()
    {
        PlayerController.AllowFastTravel = true;
    }
}
