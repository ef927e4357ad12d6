/*
 * When the character's health is depleted, fills a new loot bag with randomly chosen entries until
 * a selection budget runs out. Each pick subtracts the entry's selectionCost from
 * m_selectionBudget. ChooseRandomEntry considers only entries that still fit the remaining budget
 * and picks among them by percentage chance. The budget field itself is reduced, and nothing here
 * restores it after a drop.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using System.Collections.Generic;

/// <summary>
///     Class used to drop a given amount of random items from a list.
/// </summary>
[RequireComponent(typeof(Character))]
public class DropRandomLoot : MonoBehaviour
{
    [Serializable]
    public class LootEntry
    {
        public string name;
        public ItemType itemType;
        public int itemID;
        public int minQuantity;
        public int maxQuantity;
        public int selectionCost;
        [Range(0, 100)]
        public int chance;
    }

    [SerializeField]
    private int m_selectionBudget;
    [SerializeField]
    private List<LootEntry> m_entries;
    
    private void Start()
    {
        var character = GetComponent<Character>();
        character.HealthDepleted += new UnityAction<Character>(this.HandleHealthDepleted);
    }
    
    void HandleHealthDepleted(Character character)
    {
        ItemContainer lootBag = CreateLootBag();

        if (lootBag != null)
        {
            // The loop ends when the budget is spent, the bag is full, or a roll selects nothing.
            while (m_selectionBudget > 0 && !lootBag.IsFull)
            {
                LootEntry entry = ChooseRandomEntry();

                if (entry == null)
                {
                    break;
                }
                else
                {
                    if (entry.itemType == ItemType.Usable)
                    {
                        // The quantity can reach maxQuantity because integer Random.Range excludes
                        // its upper bound.
                        lootBag.AddUsableItem(entry.itemID, UnityEngine.Random.Range(entry.minQuantity, entry.maxQuantity + 1));
                    }
                    else
                    {
                        lootBag.AddEquipableItem(entry.itemID);
                    }

                    m_selectionBudget -= entry.selectionCost;
                }
            }
        }
    }

    LootEntry ChooseRandomEntry()
    {
        // One roll in 0 to 99 is walked through the affordable entries, and each entry claims a
        // band as wide as its chance. Example: with chances 30 and 50 and a roll of 60, the first
        // entry fails (60 is not under 30), the roll becomes 30, and the second entry is picked.
        // Entries over budget claim no band. A roll past the sum of the chances returns null.
        int roll = UnityEngine.Random.Range(0, 100);
        for (int j = 0; j < m_entries.Count; j++)
        {
            if (m_entries[j].selectionCost > m_selectionBudget)
            {
                continue;
            }

            if (roll < m_entries[j].chance)
            {
                return m_entries[j];
            }

            roll -= m_entries[j].chance;
        }

        return null;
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
