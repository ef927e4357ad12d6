/// <summary>
/// Which definition list an item id refers to: ItemDatabase keeps usable and equipable ids apart.
/// </summary>
public enum ItemType
{
    Usable,
    Equipable
}
