using ProtoBuf;

/// <summary>
/// One inventory slot: which item and how many. A slot is empty when id is -1; equipable items
/// always have stack size 1.
/// </summary>
[System.Serializable]
[ProtoContract]
public struct ItemStack
{
    [ProtoMember(1)]
    public ItemType itemType;

    [ProtoMember(2)]
    public int id;

    [ProtoMember(3)]
    public int stackSize;
}
