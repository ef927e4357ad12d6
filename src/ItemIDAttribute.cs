using UnityEngine;

/// <summary>
/// Marks an int field as an item id of the given type, for the editor; it has no effect at run time.
/// </summary>
public class ItemIDAttribute : PropertyAttribute
{
    public ItemType itemType;

    public ItemIDAttribute(ItemType itemType)
    {
        this.itemType = itemType;
    }
}
