/*
 * When the character's health is depleted, fills a new loot bag, taken from the player's
 * inventory, with a fixed list of entries in list order.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using System.Collections.Generic;

[RequireComponent(typeof(Character))]
public class DropLoot : MonoBehaviour
{
    [Serializable]
    public class LootEntry
    {
        public string name;
        public ItemType itemType;
        public int itemID;
        public int quantity;
    }

    [SerializeField]
    private List<LootEntry> m_entries;
    
    private void Start()
    {
        var character = GetComponent<Character>();
        character.HealthDepleted += new UnityAction<Character>(this.HandleHealthDepleted);
    }

    void HandleHealthDepleted(Character character)
    {
        // With no player loaded, no bag is made and nothing drops.
        ItemContainer lootBag = CreateLootBag();
        
        if (lootBag != null)
        {
            // The loop stops once the bag is full, so any later entries in the list are skipped.
            for (int i = 0; i < m_entries.Count && !lootBag.IsFull; i++)
            {
                if (m_entries[i].itemType == ItemType.Usable)
                {
                    lootBag.AddUsableItem(m_entries[i].itemID, m_entries[i].quantity);
                }
                else
                {
                    // Every non-usable type is added as a single equipable item, and the entry's
                    // quantity is ignored.
                    lootBag.AddEquipableItem(m_entries[i].itemID);
                }
            }   
        }
    }
    
    private ItemContainer CreateLootBag()
    {
        PlayerController pCon = PlayerController.GetInstance();
        if (pCon != null)
        {
            return pCon.Inventory.CreateLootBag();
        }
        
        Debug.LogError("Can't drop loot if player is not loaded!");
        return null;
    }
}
