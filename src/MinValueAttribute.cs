using UnityEngine;

/// <summary>
/// Marks the lowest value a field may take in the editor; it has no effect at run time.
/// </summary>
public class MinValueAttribute : PropertyAttribute
{
    public float min;

    public MinValueAttribute(float min)
    {
        this.min = min;
    }
}
