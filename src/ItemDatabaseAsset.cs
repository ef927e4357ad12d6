using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Authoring lists that ItemDatabase indexes by id; the first entry wins.
/// </summary>
[CreateAssetMenu(menuName = "PelroRa/Item Database")]
public class ItemDatabaseAsset : ScriptableObject
{
    public List<UsableItem> usableItems;
    public List<EquipableItem> equipableItems;
}
