/*
 * Turns off fast travel while a collider tagged Player is inside this trigger and turns it back on
 * when the collider leaves. Both changes go through the static PlayerController.AllowFastTravel
 * flag.
 */
using UnityEngine;

public class DisableFastTravelInArea: MonoBehaviour
{
    public void OnTriggerEnter(Collider other)
    {
        if(other.tag == "Player")
        {
            PlayerController.AllowFastTravel = false;
        }
    }

    public void OnTriggerExit(Collider other)
    {
        if(other.tag == "Player")
        {
            PlayerController.AllowFastTravel = true;
        }
    }
}
