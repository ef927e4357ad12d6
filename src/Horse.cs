/*
 * RequireComponent adds HorseSwimmingStarter along with the horse, for SwimmingStarter to find.
 */
using UnityEngine;

/// <summary>
/// A summoned horse.
/// </summary>
[RequireComponent(typeof(HorseSwimmingStarter))]
public class Horse : MonoBehaviour
{
    public HorseSwimmingStarter SwimmingStarter
    {
        // Looked up again on every get.
        get { return GetComponent<HorseSwimmingStarter>(); }
    }
}
