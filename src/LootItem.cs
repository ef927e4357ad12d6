/*
 * A deprecated walk-over item pickup that still adds its item to the touching player's inventory.
 */
using UnityEngine;

public class LootItem : MonoBehaviour
{
    [MinValue(0)]
    public int itemID;
    public ItemType itemType;
    public bool autoDestroy;
    [MinValue(1)]
    public int itemQuantity = 1;
    [MinValue(1)]
    public float lifeSpan = 30.0f;

    void Start()
    {
        Debug.LogError("LootItem script has been deprecated. Please use the new PickupLoot script.", gameObject);
        
        if (autoDestroy)
        {
            // When autoDestroy is set, the pickup is removed after lifeSpan seconds.
            Destroy(gameObject, lifeSpan);
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
            Inventory playerInventory = other.GetComponent<Inventory>();
            if (playerInventory != null)
            {
                if (itemType == ItemType.Usable)
                {
                    // The inventory returns how many units did not fit. The pickup then stays in
                    // the world holding only that remainder, so touching it again tries to add the
                    // rest.
                    int leftoverItems = playerInventory.AddUsableItem(itemID, itemQuantity);
                    if (leftoverItems > 0)
                    {
                        itemQuantity = leftoverItems;
                    }
                    else
                    {
                        Destroy(gameObject);
                    }
                }
                else
                {
                    // An equipable pickup is removed only if the inventory accepted it; otherwise
                    // it stays as it was.
                    bool added = playerInventory.AddEquipableItem(itemID);
                    if (added)
                    {
                        Destroy(gameObject);
                    }
                }
            }
        }
    }
}
