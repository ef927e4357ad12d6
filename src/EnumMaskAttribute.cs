using UnityEngine;

/// <summary>
/// Shows a [Flags] enum field as a mask in the editor; it has no effect at run time.
/// </summary>
public class EnumMaskAttribute : PropertyAttribute
{
}
