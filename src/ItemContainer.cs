/*
 * Holds items in pages of ItemStack slots; id -1 marks an empty slot and m_occupiedSlots counts
 * the filled ones. Usable items top up matching stacks and fill empty slots in page-then-slot
 * order, up to each item's maxStackSize. Equipable items take one empty slot per item. Both kinds
 * of add return the quantity that did not fit. Each method that changes a slot raises SlotChanged
 * with the slot's page and index; bulk adds raise their events only after all slots are written.
 * Save flattens the pages into one array, and Load rebuilds pages of m_maxSlotsPerPage slots from
 * it. Most slot access indexes up to m_maxSlotsPerPage, so every page's items array needs at least
 * that many entries.
 */
using Beldavik.Saving;
using System;
using UnityEngine;
using System.Collections.Generic;

public class ItemContainer : MonoBehaviour, ISavableComponent
{
    #region Properties and Variables

    /// <summary>
    /// Listeners receive the type and id now in the slot. An id of -1 means the slot is empty after
    /// the change.
    /// </summary>
    public delegate void SlotChangedDelegate(ItemType itemType, int id, int page, int slot);
    public event SlotChangedDelegate SlotChanged;

    [SerializeField]
    private int m_maxSlotsPerPage;
    [SerializeField]
    private List<Page> m_pages = new List<Page>();

    /// <summary>
    /// Shared buffer of flattened (page, slot) pairs: entries 2k and 2k+1 describe one changed
    /// slot. Each bulk add clears it at the start.
    /// </summary>
    private List<int> m_changedSlots;
    /// <summary>
    /// Every add into an empty slot increments this count and every destroy decrements it. Awake
    /// recounts it, and Load takes the saved value.
    /// </summary>
    private int m_occupiedSlots;

    public List<Page> Pages
    {
        get { return m_pages; }
    }

    public int MaxSlotsPerPage
    {
        get { return m_maxSlotsPerPage; }
    }

    public bool IsEmpty
    {
        get { return m_occupiedSlots == 0; }
    }

    public bool IsFull
    {
        // Full when every slot is filled; for example, 3 pages of 20 slots need 60 occupied slots.
        get { return m_occupiedSlots == m_pages.Count * m_maxSlotsPerPage; }
    }

    [Serializable]
    public class Page
    {
        public ItemStack[] items;
    }

    #endregion

    #region MonoBehaviour Methods

    private void Awake()
    {
        m_changedSlots = new List<int>();
        // Recounts from the serialized pages so IsEmpty and IsFull are correct before the first
        // add.
        CheckOccupiedSlots();
    }

    #endregion

    #region Public Usable Items Methods

    /// <summary>
    /// Looks the item up in ItemDatabase by id, then uses the bulk overload.
    /// </summary>
    public int AddUsableItem(int itemID, int quantity)
    {
        UsableItem item = ItemDatabase.GetUsable(itemID);
        return AddUsableItem(item, quantity);
    }

    public int AddUsableItem(UsableItem item, int quantity)
    {
        // Quantity left
        int left = quantity;

        // Backup value to take actual quantity added
        int quantityBackup = quantity;

        int pageIdx = 0, slotIdx = 0;

        bool empty = false, sameItem = false, fullStackSize = false;

        m_changedSlots.Clear();

        // Do this until the entire quantity is added or until we run out of space
        while (left > 0 && pageIdx < m_pages.Count)
        {
            // Slots are tried strictly in page-then-slot order, so an empty slot that comes before
            // a partly filled matching stack is filled first.
            while (left > 0 && slotIdx < m_maxSlotsPerPage)
            {
                empty = m_pages[pageIdx].items[slotIdx].id == -1;
                sameItem = m_pages[pageIdx].items[slotIdx].itemType == ItemType.Usable && m_pages[pageIdx].items[slotIdx].id == item.id;
                fullStackSize = m_pages[pageIdx].items[slotIdx].stackSize >= item.maxStackSize;

                // A slot accepts items if it is empty, or if it holds the same usable item below
                // the cap. Any other slot is passed over.
                if ((empty || (sameItem && !fullStackSize)))
                {
                    // Worked example with maxStackSize 15 and 12 to add: a matching stack of 10
                    // takes 5 and leaves 7. The next empty slot, at stackSize 0, then takes all 7
                    // and leaves 0.
                    if (m_pages[pageIdx].items[slotIdx].id == -1)
                    {
                        m_pages[pageIdx].items[slotIdx].itemType = ItemType.Usable;
                        // Counted only when the slot changes from empty to filled.
                        m_occupiedSlots++;
                    }

                    // Slots are recorded here and announced after both loops, so listeners see
                    // only the finished result.
                    m_changedSlots.Add(pageIdx);
                    m_changedSlots.Add(slotIdx);

                    // Make a backup just in case
                    quantityBackup = left;

                    // Calculate what we cannot add
                    left = Mathf.Max(quantityBackup - (item.maxStackSize - m_pages[pageIdx].items[slotIdx].stackSize), 0);

                    // Assign the item
                    m_pages[pageIdx].items[slotIdx].id = item.id;

                    // Assign the difference
                    m_pages[pageIdx].items[slotIdx].stackSize += (quantityBackup - left);
                }

                slotIdx++;
            }

            // Each new page starts again at slot 0.
            slotIdx = 0;

            pageIdx++;
        }

        for (int i = 0; i < m_changedSlots.Count; i += 2)
        {
            RaiseSlotChangedEvent(ItemType.Usable, item.id, m_changedSlots[i], m_changedSlots[i + 1]);
        }

        // Zero when everything fit; otherwise, the number of items that found no room.
        return left;
    }

    /// <summary>
    /// Tries only the given slot. Bad indices, a null item or a zero quantity return the quantity
    /// unchanged. A slot holding a different item or a full stack also changes nothing.
    /// </summary>
    public int AddUsableItem(UsableItem item, int quantity, int pageIndex, int slotIndex)
    {
        // Ensure indices are within bounds
        if (pageIndex < 0 || pageIndex >= m_pages.Count || slotIndex < 0 || slotIndex >= m_maxSlotsPerPage || item == null || quantity == 0)
            return quantity;

        // Left
        int left = quantity;

        // Is the slot empty, does the slot have the same item and is the stack size not used?
        bool empty = m_pages[pageIndex].items[slotIndex].id == -1;
        bool sameItem = m_pages[pageIndex].items[slotIndex].itemType == ItemType.Usable && m_pages[pageIndex].items[slotIndex].id == item.id;
        bool stackHasRoom = m_pages[pageIndex].items[slotIndex].stackSize < item.maxStackSize;

        // Check
        if (empty || (sameItem && stackHasRoom))
        {
            // Update other properties if the slot is empty
            if (m_pages[pageIndex].items[slotIndex].id == -1)
            {
                // Counted only when the slot changes from empty to filled, as in the bulk
                // overload.
                m_occupiedSlots++;
                m_pages[pageIndex].items[slotIndex].itemType = ItemType.Usable;
            }

            // Calculate what we cannot add
            left = Mathf.Max(quantity - (item.maxStackSize - m_pages[pageIndex].items[slotIndex].stackSize), 0);

            // Assign the item
            m_pages[pageIndex].items[slotIndex].id = item.id;

            // Assign the difference
            m_pages[pageIndex].items[slotIndex].stackSize += (quantity - left);
        }

        // Raise stack size changed event if stack size changed
        if (left < quantity)
        {
            // Raised only when at least one item was added.
            RaiseSlotChangedEvent(ItemType.Usable, item.id, pageIndex, slotIndex);
        }

        // Return what we cannot add
        return left;
    }

    #endregion

    #region Public Equipable Items Methods

    /// <summary>
    /// The id overloads look the item up in ItemDatabase and then delegate.
    /// </summary>
    public bool AddEquipableItem(int itemID)
    {
        EquipableItem item = ItemDatabase.GetEquipable(itemID);
        return AddEquipableItem(item);
    }

    public int AddEquipableItem(int itemID, int quantity)
    {
        EquipableItem item = ItemDatabase.GetEquipable(itemID);
        return AddEquipableItem(item, quantity);
    }

    /// <summary>
    /// Takes the first empty slot in page-then-slot order, scanning each page's full items array,
    /// and raises the event at once. Returns false when no slot is free or when the item is fists.
    /// </summary>
    public bool AddEquipableItem(EquipableItem item)
    {
        if (item.type != EquipableType.Fists)
        {
            ItemStack stack;

            for (int pageIdx = 0; pageIdx < m_pages.Count; pageIdx++)
            {
                for (int slotIdx = 0; slotIdx < m_pages[pageIdx].items.Length; slotIdx++)
                {
                    stack = m_pages[pageIdx].items[slotIdx];

                    // If the slot is empty, we can add it
                    if (stack.id == -1)
                    {
                        m_occupiedSlots++;

                        m_pages[pageIdx].items[slotIdx].itemType = ItemType.Equipable;
                        m_pages[pageIdx].items[slotIdx].id = item.id;
                        // Each equipable stack holds exactly one item.
                        m_pages[pageIdx].items[slotIdx].stackSize = 1;

                        RaiseSlotChangedEvent(ItemType.Equipable, item.id, pageIdx, slotIdx);

                        return true;
                    }
                }
            }
        }

        // Not enough space or the item wasn't found
        return false;
    }

    /// <summary>
    /// Places the item into the given slot only if that slot is empty. An occupied slot, bad
    /// indices, a null item or fists return false.
    /// </summary>
    public bool AddEquipableItem(EquipableItem item, int pageIndex, int slotIndex)
    {
        // Ensure indices are within bounds
        if (pageIndex < 0 || pageIndex >= m_pages.Count || slotIndex < 0 || slotIndex >= m_maxSlotsPerPage || item == null)
            return false;

        if (item.type != EquipableType.Fists)
        {
            Page page = m_pages[pageIndex];

            // If the slot is empty, we can add it
            if (page.items[slotIndex].id == -1)
            {
                m_occupiedSlots++;

                m_pages[pageIndex].items[slotIndex].itemType = ItemType.Equipable;
                m_pages[pageIndex].items[slotIndex].id = item.id;
                m_pages[pageIndex].items[slotIndex].stackSize = 1;

                RaiseSlotChangedEvent(ItemType.Equipable, item.id, pageIndex, slotIndex);

                return true;
            }
        }

        // Not enough space or the item wasn't found
        return false;
    }

    /// <summary>
    /// Places one item per empty slot until the quantity runs out or the pages end. Returns how
    /// many were not placed; fists are never placed.
    /// </summary>
    public int AddEquipableItem(EquipableItem item, int quantity)
    {
        // Quantity left
        int left = quantity;
        int pageIdx = 0, slotIdx = 0;

        bool empty = false;

        m_changedSlots.Clear();

        // Do this until the entire quantity is added or until we run out of space
        while (item.type != EquipableType.Fists && left > 0 && pageIdx < m_pages.Count)
        {
            while (left > 0 && slotIdx < m_maxSlotsPerPage)
            {
                empty = m_pages[pageIdx].items[slotIdx].id == -1;

                if (empty)
                {
                    m_changedSlots.Add(pageIdx);
                    m_changedSlots.Add(slotIdx);

                    // Each empty slot consumes one item, so quantity 3 fills the first three empty
                    // slots found.
                    left--;

                    m_occupiedSlots++;

                    m_pages[pageIdx].items[slotIdx].itemType = ItemType.Equipable;
                    m_pages[pageIdx].items[slotIdx].id = item.id;
                    m_pages[pageIdx].items[slotIdx].stackSize = 1;
                }

                slotIdx++;
            }

            slotIdx = 0;

            pageIdx++;
        }

        // Events are raised after all writes, as in the bulk usable add.
        for (int i = 0; i < m_changedSlots.Count; i += 2)
        {
            RaiseSlotChangedEvent(ItemType.Equipable, item.id, m_changedSlots[i], m_changedSlots[i + 1]);
        }

        return left;
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Returns without change for bad indices or a size of zero or less. Only slots whose stored
    /// type is Usable are resized.
    /// </summary>
    public void ChangeUsableItemStackSize(int stackSize, int pageIndex, int slotIndex)
    {
        if (pageIndex < 0 || pageIndex >= m_pages.Count || slotIndex < 0 || slotIndex >= m_maxSlotsPerPage || stackSize <= 0)
            return;

        if (m_pages[pageIndex].items[slotIndex].itemType == ItemType.Usable)
        {
            m_pages[pageIndex].items[slotIndex].stackSize = stackSize;
            // The event carries the slot's current id.
            RaiseSlotChangedEvent(ItemType.Usable, m_pages[pageIndex].items[slotIndex].id, pageIndex, slotIndex);
        }
    }

    public void DestroyItem(ItemType itemType, int pageIndex, int slotIndex)
    {
        // Ensure indices are within bounds
        if (pageIndex < 0 || pageIndex >= m_pages.Count || slotIndex < 0 || slotIndex >= m_maxSlotsPerPage)
            return;

        // A slot is cleared only if it is occupied and its stored type matches itemType, so a call
        // naming the wrong type changes nothing.
        if (m_pages[pageIndex].items[slotIndex].id != -1 &&
            ((itemType == ItemType.Usable && m_pages[pageIndex].items[slotIndex].itemType == ItemType.Usable) ||
            (itemType == ItemType.Equipable && m_pages[pageIndex].items[slotIndex].itemType == ItemType.Equipable)))
        {
            // itemType is left as it was; the id of -1 alone marks the slot empty.
            m_pages[pageIndex].items[slotIndex].id = -1;
            m_pages[pageIndex].items[slotIndex].stackSize = 0;

            // Decremented only after the occupied check above, matching the increment made when
            // the slot was filled.
            m_occupiedSlots--;

            RaiseSlotChangedEvent(itemType, -1, pageIndex, slotIndex);
        }
    }

    /// <summary>
    /// Exchanges the type, id and stack size of two slots on one page; empty slots can be swapped
    /// too. The occupied count stays the same because the number of filled slots does not change.
    /// Both slots get an event carrying their new contents.
    /// </summary>
    public void SwapSlots(ItemType itemType, int pageIndex, int slotA, int slotB)
    {
        if (pageIndex < 0 || pageIndex >= m_pages.Count || slotA == slotB || slotA < 0 || slotA >= m_maxSlotsPerPage || slotB < 0 || slotB >= m_maxSlotsPerPage)
            return;

        // Swap item types
        ItemType itemTypeBackup = m_pages[pageIndex].items[slotA].itemType;
        m_pages[pageIndex].items[slotA].itemType = m_pages[pageIndex].items[slotB].itemType;
        m_pages[pageIndex].items[slotB].itemType = itemTypeBackup;

        // Swap ids
        int idBackup = m_pages[pageIndex].items[slotA].id;
        m_pages[pageIndex].items[slotA].id = m_pages[pageIndex].items[slotB].id;
        m_pages[pageIndex].items[slotB].id = idBackup;

        // Swap stack sizes
        int stackSizeBackup = m_pages[pageIndex].items[slotA].stackSize;
        m_pages[pageIndex].items[slotA].stackSize = m_pages[pageIndex].items[slotB].stackSize;
        m_pages[pageIndex].items[slotB].stackSize = stackSizeBackup;

        // Raise events
        RaiseSlotChangedEvent(m_pages[pageIndex].items[slotA].itemType, m_pages[pageIndex].items[slotA].id, pageIndex, slotA);
        RaiseSlotChangedEvent(m_pages[pageIndex].items[slotB].itemType, m_pages[pageIndex].items[slotB].id, pageIndex, slotB);
    }

    #endregion

    #region ISavable Implementation

    /// <summary>
    /// Copies the pages in order into one array of pageCount × m_maxSlotsPerPage entries, and saves
    /// the occupied count alongside.
    /// </summary>
    public ComponentStorage Save(SavePass savePass)
    {
        ItemContainerSaveData storage = new ItemContainerSaveData();
        storage.savePass = savePass;
        storage.pageCount = m_pages.Count;
        storage.occupiedSlots = m_occupiedSlots;
        storage.items = new ItemStack[m_pages.Count * m_maxSlotsPerPage]; // Allocate for all items so we avoid having jagged arrays

        int i = 0, j = 0;

        for (; i < m_pages.Count; i++)
        {
            for (int k = 0; k < m_pages[i].items.Length; k++)
            {
                storage.items[j++] = m_pages[i].items[k];
            }
        }

        return storage;
    }

    /// <summary>
    /// Replaces all pages with pageCount new pages of m_maxSlotsPerPage slots each, filled in order
    /// from the flat array.
    /// </summary>
    public void Load(ComponentStorage storage)
    {
        ItemContainerSaveData containerStorage = storage as ItemContainerSaveData;

        m_pages.Clear();

        // itemIdx runs on across pages, so page p slot s reads entry p × m_maxSlotsPerPage + s.
        int pageIdx = 0, itemIdx = 0;

        for (; pageIdx < containerStorage.pageCount; pageIdx++)
        {
            Page page = new Page();
            page.items = new ItemStack[m_maxSlotsPerPage];

            for (int j = 0; j < page.items.Length; j++)
            {
                // If the array runs short, the remaining slots become empty usable stacks. For
                // example, 20 saved stacks loaded into 2 pages of 12 give page 0 entries 0-11, and
                // page 1 entries 12-19 plus 4 empty slots.
                if (itemIdx < containerStorage.items.Length)
                {
                    page.items[j] = containerStorage.items[itemIdx++];
                }
                else
                {
                    page.items[j].itemType = ItemType.Usable;
                    page.items[j].id = -1;
                    page.items[j].stackSize = 0;
                }
            }

            m_pages.Add(page);
        }

        // Taken from the save rather than recounted as in Awake.
        m_occupiedSlots = containerStorage.occupiedSlots;
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Counts every slot whose id is not -1, across all pages.
    /// </summary>
    private void CheckOccupiedSlots()
    {
        m_occupiedSlots = 0;

        foreach (Page page in m_pages)
        {
            foreach (ItemStack item in page.items)
            {
                if (item.id != -1)
                    m_occupiedSlots++;
            }
        }
    }

    private void RaiseSlotChangedEvent(ItemType itemType, int id, int pageIndex, int slotIndex)
    {
        // The null check covers the case where no listener is subscribed.
        if (SlotChanged != null)
        {
            SlotChanged(itemType, id, pageIndex, slotIndex);
        }
    }

    #endregion
}
