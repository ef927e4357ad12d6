/*
 * Holds a merchant's stock as pages of item stacks and handles adding, resizing, removing, saving
 * and loading them. A slot whose id is -1 is empty and must have a stack size of 0, because adding
 * to it increments that size. Save flattens all pages into one array of pageCount times
 * m_maxSlotsPerPage stacks. Load rebuilds pages of that width from the array, so the page width
 * has to match between save and load.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Beldavik.Saving;

/// <summary>
/// A shop that holds equipable and consumable items for sale.
/// </summary>
public class ItemShop : MonoBehaviour, ISavableComponent
{
    [Serializable]
    public class Page
    {
        public ItemStack[] items;
    }
    [SerializeField]
    private int m_maxSlotsPerPage;
    [Range(0.1f, 1.0f), SerializeField, Tooltip("How much of the base item value will you get if you sell this item")]
    private float m_sellValue = 1.0f;
    [SerializeField, Tooltip("How much of the base item value will you pay for the item"), Range(0.1f, 1.0f)]
    private float m_buyValue = 1.0f;

    [SerializeField]
    private List<Page> m_pages = new List<Page>();

    /// <summary>
    /// Returns the list itself, so callers can change the stock directly.
    /// </summary>
    public List<Page> Pages { get { return m_pages; } }

    public float SellValue { get { return m_sellValue; } }

    public float BuyValue { get { return m_buyValue; } }
    
    /// <summary>
    /// Scanning page by page, fills the first slot that is either empty or a usable stack with the
    /// same id below its maximum. It adds one unit and returns false when no such slot exists.
    /// </summary>
    public bool AddUsableItem(UsableItem item)
    {
        for (int p = 0; p < m_pages.Count; p++)
        {
            for (int i = 0; i < m_pages[p].items.Length; i++)
            {
                bool isEmptySlot = (m_pages[p].items[i].id == -1);
                bool isSameItem = (m_pages[p].items[i].itemType == ItemType.Usable && m_pages[p].items[i].id == item.id);
                bool canAddToStack = (m_pages[p].items[i].stackSize < item.maxStackSize);
                
                if (isEmptySlot || (isSameItem && canAddToStack))
                {
                    if (m_pages[p].items[i].id == -1)  // empty slot
                    {
                        m_pages[p].items[i].itemType = ItemType.Usable;
                    }
                    m_pages[p].items[i].id = item.id;
                    // An empty slot starts at 0, so one added unit gives a stack of 1, while a
                    // matching stack grows by one.
                    m_pages[p].items[i].stackSize++;
                    return true;
                }
            }
        }

        return false;
    }

    public bool AddEquipableItem(EquipableItem item)
    {
        // Fists are never stocked.
        if (item.type == EquipableType.Fists)
            return false;

        for (int p = 0; p < m_pages.Count; p++)
        {
            for (int i = 0; i < m_pages[p].items.Length; i++)
            {
                // Equipables never stack: each one takes the first empty slot with a stack size of
                // 1.
                if (m_pages[p].items[i].id == -1)
                {
                    m_pages[p].items[i].itemType = ItemType.Equipable;
                    m_pages[p].items[i].id = item.id;
                    m_pages[p].items[i].stackSize = 1;
                    return true;
                }
            }
        }
        
        return false;
    }
    
    public void ChangeUsableItemStackSize(int stackSize, int pageIndex, int slotIndex)
    {
        // A page or slot out of range, or a size below 1, leaves the shop unchanged. Emptying a
        // slot goes through DestroyItem instead.
        if (pageIndex < 0 || pageIndex >= m_pages.Count || 
            slotIndex < 0 || slotIndex >= m_maxSlotsPerPage ||
            stackSize <= 0)
        {
            return;
        }
        
        // Only usable slots take a new stack size.
        if (m_pages[pageIndex].items[slotIndex].itemType == ItemType.Usable)
        {
            m_pages[pageIndex].items[slotIndex].stackSize = stackSize;
        }
    }
    
    public void DestroyItem(ItemType itemType, int pageIndex, int slotIndex)
    {
        if (pageIndex < 0 || pageIndex >= m_pages.Count || 
            slotIndex < 0 || slotIndex >= m_maxSlotsPerPage)
        {
            return;
        }
        
        bool isMatchingUsableItemSlot = (itemType == ItemType.Usable && m_pages[pageIndex].items[slotIndex].itemType == ItemType.Usable);
        bool isMatchingEquipableItemSlot = (itemType == ItemType.Equipable && m_pages[pageIndex].items[slotIndex].itemType == ItemType.Equipable);
        // A type mismatch leaves the slot untouched.
        if (isMatchingUsableItemSlot || isMatchingEquipableItemSlot)
        {
            m_pages[pageIndex].items[slotIndex].id = -1; // indicate that slot is empty
            m_pages[pageIndex].items[slotIndex].stackSize = 0; // reset stack size
        }
    }

    public ComponentStorage Save(SavePass savePass)
    {
        ItemShopSaveData itemShopSaveData = new ItemShopSaveData();
        itemShopSaveData.savePass = savePass;
        itemShopSaveData.pageCount = m_pages.Count;

        // Example: 3 pages of 8 slots give a 24-element array, filled page by page.
        itemShopSaveData.items = new ItemStack[m_pages.Count * m_maxSlotsPerPage];
        int i = 0;
        for (int p = 0; p < m_pages.Count; p++)
        {
            for (int s = 0; s < m_pages[p].items.Length; s++)
            {
                itemShopSaveData.items[i++] = m_pages[p].items[s];
            }
        }

        return itemShopSaveData;
    }

    public void Load(ComponentStorage storage)
    {
        ItemShopSaveData itemShopSaveData = (storage as ItemShopSaveData);

        // The saved layout replaces the existing pages entirely.
        m_pages.Clear();

        int itemIndex = 0;
        for (int p = 0; p < itemShopSaveData.pageCount; p++)
        {
            Page page = new Page();
            page.items = new ItemStack[m_maxSlotsPerPage];
            for (int s = 0; s < page.items.Length; s++)
            {
                // If the saved array is shorter than pageCount times the page width, the rest is
                // padded with empty usable slots.
                if (itemIndex < itemShopSaveData.items.Length)
                {
                    page.items[s] = itemShopSaveData.items[itemIndex++];
                }
                else // pad with empty slots
                {
                    page.items[s].itemType = ItemType.Usable;
                    page.items[s].id = -1;
                    page.items[s].stackSize = 0;
                }
            }
            m_pages.Add(page);
        }
    }
}
