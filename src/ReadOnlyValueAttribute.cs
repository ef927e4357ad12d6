using UnityEngine;

/// <summary>
/// Shows a field under the given label without letting the editor change it; it has no effect at
/// run time.
/// </summary>
public class ReadOnlyValueAttribute : PropertyAttribute
{
    public string label;

    public ReadOnlyValueAttribute(string label)
    {
        this.label = label;
    }
}
