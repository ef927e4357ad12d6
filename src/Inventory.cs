using Beldavik.Saving;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The player's items and gold. Usable and equipable items lie on separate sets of pages, each an
/// ItemContainer with its stacking rules; equipped items belong to a class and leave the pages.
/// </summary>
public class Inventory : MonoBehaviour
{
    public event UnityAction<int> GoldValueChanged;
    public event ItemContainer.SlotChangedDelegate SlotChanged;
    public event UnityAction<PlayerEquipSlotType> ConflictingItemUnequipped;

    [SerializeField] private ItemContainer m_usableItems;
    [SerializeField] private ItemContainer m_equipableItems;
    [SerializeField] private GameObject m_lootBagPrefab;
    [SerializeField] private int m_gold;

    private PlayerClassManager m_classManager;
    private PlayerCharacter m_playerCharacter;

    public int Gold
    {
        get { return m_gold; }
    }

    /// <summary>
    /// While set, added gold counts twice (spent gold counts once).
    /// </summary>
    public bool DoubleGold { get; set; }

    public int MaxSlotsPerPage
    {
        get { return m_usableItems.MaxSlotsPerPage; }
    }

    private void Awake()
    {
        m_classManager = GetComponent<PlayerClassManager>();
        m_playerCharacter = GetComponent<PlayerCharacter>();
        // The event names the pages the slot is on: a slot emptied by a swap keeps the other slot's type.
        m_usableItems.SlotChanged += (itemType, id, page, slot) => RaiseSlotChangedEvent(ItemType.Usable, id, page, slot);
        m_equipableItems.SlotChanged += (itemType, id, page, slot) => RaiseSlotChangedEvent(ItemType.Equipable, id, page, slot);
    }

    #region Gold

    public void AddGold(int amount)
    {
        m_gold = Mathf.Max(m_gold + (DoubleGold && amount > 0 ? amount * 2 : amount), 0);
        if (GoldValueChanged != null)
        {
            GoldValueChanged(m_gold);
        }
    }

    #endregion

    #region Items

    /// <summary>
    /// Returns the quantity that found no room.
    /// </summary>
    public int AddUsableItem(int itemID, int quantity)
    {
        int left = m_usableItems.AddUsableItem(itemID, quantity);
        // A world-map key opens its gates for good: the flag is kept with the account.
        UsableItem item = ItemDatabase.GetUsable(itemID);
        if (left < quantity && item.type == UsableType.WorldMapKey)
        {
            SaveSystem.CloudStorage.SetBool(item.worldMapKeyID, true);
        }
        return left;
    }

    /// <summary>
    /// Adds to the given slot only (a stack dropped onto another); returns the quantity that found
    /// no room.
    /// </summary>
    public int AddUsableItem(int itemID, int quantity, int pageIndex, int slotIndex)
    {
        return m_usableItems.AddUsableItem(ItemDatabase.GetUsable(itemID), quantity, pageIndex, slotIndex);
    }

    public bool AddEquipableItem(int itemID)
    {
        return m_equipableItems.AddEquipableItem(itemID);
    }

    /// <summary>
    /// Returns the quantity that found no room.
    /// </summary>
    public int AddEquipableItem(int itemID, int quantity)
    {
        return m_equipableItems.AddEquipableItem(itemID, quantity);
    }

    /// <summary>
    /// True when the whole quantity fits, stacking onto the same usable item first.
    /// </summary>
    public bool HasEnoughSpaceForItems(ItemType itemType, int itemID, int quantity)
    {
        ItemContainer container = GetContainer(itemType);
        int maxStackSize = itemType == ItemType.Usable ? ItemDatabase.GetUsable(itemID).maxStackSize : 1;
        int room = 0;
        foreach (ItemContainer.Page page in container.Pages)
        {
            foreach (ItemStack stack in page.items)
            {
                if (stack.id == -1)
                {
                    room += maxStackSize;
                }
                else if (itemType == ItemType.Usable && stack.itemType == ItemType.Usable && stack.id == itemID)
                {
                    room += Mathf.Max(maxStackSize - stack.stackSize, 0);
                }
            }
        }
        return room >= quantity;
    }

    public bool HasUsableItem(int itemID)
    {
        return FindUsableItem(itemID, out int page, out int slot);
    }

    /// <summary>
    /// Takes one unit of the item (a key, a quest item) out of the inventory.
    /// </summary>
    public bool DestroyQuestItem(int itemID)
    {
        if (!FindUsableItem(itemID, out int page, out int slot))
        {
            return false;
        }
        TakeOneUsable(page, slot);
        return true;
    }

    public int GetPageCount(ItemType itemType)
    {
        return GetContainer(itemType).Pages.Count;
    }

    public bool IsSlotEmpty(ItemType itemType, int pageIndex, int slotIndex)
    {
        return GetSlotID(itemType, pageIndex, slotIndex) == -1;
    }

    public int GetSlotID(ItemType itemType, int pageIndex, int slotIndex)
    {
        return GetContainer(itemType).Pages[pageIndex].items[slotIndex].id;
    }

    public int GetSlotStackSize(ItemType itemType, int pageIndex, int slotIndex)
    {
        return GetContainer(itemType).Pages[pageIndex].items[slotIndex].stackSize;
    }

    public void SwapSlots(ItemType itemType, int pageIndex, int slotA, int slotB)
    {
        GetContainer(itemType).SwapSlots(itemType, pageIndex, slotA, slotB);
    }

    public void ChangeUsableItemStackSize(int stackSize, int pageIndex, int slotIndex)
    {
        m_usableItems.ChangeUsableItemStackSize(stackSize, pageIndex, slotIndex);
    }

    public void DestroyInventoryItemInSlot(ItemType itemType, int pageIndex, int slotIndex)
    {
        GetContainer(itemType).DestroyItem(itemType, pageIndex, slotIndex);
    }

    /// <summary>
    /// Spawns an empty loot bag at the player's feet and returns its container.
    /// </summary>
    public ItemContainer CreateLootBag()
    {
        GameObject lootBag = Instantiate(m_lootBagPrefab, transform.position, transform.rotation);
        return lootBag.GetComponent<ItemContainer>();
    }

    #endregion

    #region Equipping and using

    /// <summary>
    /// Equips the equipable item in the inventory slot into the class's equip slot, where the class
    /// shows it; an item that was equipped there takes the inventory slot.
    /// </summary>
    public bool EquipItem(PlayerClassType playerClassType, PlayerEquipSlotType equipSlot, int pageIndex, int slotIndex)
    {
        PlayerClass playerClass = m_classManager.GetPlayerClass(playerClassType);
        EquipableItem item = ItemDatabase.GetEquipable(GetSlotID(ItemType.Equipable, pageIndex, slotIndex));
        if (item == null || !MeetsRequirements(item.requiredLevel, item.restrictByClass, item.requiredClass, playerClassType))
        {
            return false;
        }

        EquipableItem previous = playerClass.GetEquippedItem(equipSlot);
        if (!playerClass.SetEquippedItem(item, equipSlot))
        {
            return false;
        }

        m_equipableItems.DestroyItem(ItemType.Equipable, pageIndex, slotIndex);
        if (previous != null && !previous.IsFists)
        {
            m_equipableItems.AddEquipableItem(previous, pageIndex, slotIndex);
        }
        PlayerEquipUtils.EquipItem(playerClass, equipSlot, m_playerCharacter);
        playerClass.CalculateStats(m_playerCharacter);
        return true;
    }

    /// <summary>
    /// Equips the item by id without taking it from the pages (restoring a saved class).
    /// </summary>
    public bool EquipItem(PlayerClassType playerClassType, PlayerEquipSlotType equipSlot, int itemID)
    {
        PlayerClass playerClass = m_classManager.GetPlayerClass(playerClassType);
        if (!playerClass.SetEquippedItem(ItemDatabase.GetEquipable(itemID), equipSlot))
        {
            return false;
        }
        PlayerEquipUtils.EquipItem(playerClass, equipSlot, m_playerCharacter);
        playerClass.CalculateStats(m_playerCharacter);
        return true;
    }

    /// <summary>
    /// Puts the usable item of the inventory slot (a potion, a mount) into the class's usable
    /// slot; the items stay on the pages and are used from there.
    /// </summary>
    public bool EquipUsableItem(PlayerClassType playerClassType, PlayerEquipSlotType equipSlot, int pageIndex, int slotIndex)
    {
        UsableItem item = ItemDatabase.GetUsable(GetSlotID(ItemType.Usable, pageIndex, slotIndex));
        PlayerClass playerClass = m_classManager.GetPlayerClass(playerClassType);
        if (item == null || !item.CanBeEquipped || !MeetsRequirements(item.requiredLevel, item.restrictByClass, item.requiredClass, playerClassType) ||
            !playerClass.SetEquippedUsableItem(item, equipSlot))
        {
            return false;
        }

        // An item sits in one usable slot at a time: equipping it in one takes it out of the other.
        PlayerEquipSlotType otherSlot = equipSlot == PlayerEquipSlotType.PrimaryUsable ? PlayerEquipSlotType.SecondaryUsable : PlayerEquipSlotType.PrimaryUsable;
        if (equipSlot != PlayerEquipSlotType.Mount && playerClass.GetEquippedUsableItem(otherSlot) == item)
        {
            playerClass.ClearEquippedUsableItem(otherSlot);
            if (ConflictingItemUnequipped != null)
            {
                ConflictingItemUnequipped(otherSlot);
            }
        }
        return true;
    }

    /// <summary>
    /// Equips the usable item by id (restoring a saved class).
    /// </summary>
    public bool EquipUsableItem(PlayerClassType playerClassType, PlayerEquipSlotType equipSlot, int itemID)
    {
        return m_classManager.GetPlayerClass(playerClassType).SetEquippedUsableItem(ItemDatabase.GetUsable(itemID), equipSlot);
    }

    /// <summary>
    /// Moves the item equipped in the class's slot into an empty inventory slot; a usable slot is
    /// just cleared.
    /// </summary>
    public bool UnequipItem(PlayerClassType playerClassType, PlayerEquipSlotType equipSlot, int pageIndex, int slotIndex)
    {
        PlayerClass playerClass = m_classManager.GetPlayerClass(playerClassType);
        EquipableItem item = playerClass.GetEquippedItem(equipSlot);
        if (item != null)
        {
            if (item.IsFists || !m_equipableItems.AddEquipableItem(item, pageIndex, slotIndex))
            {
                return false;
            }
            playerClass.ClearEquippedItem(equipSlot);
            PlayerEquipUtils.UnquipItem(playerClass, equipSlot);
            playerClass.CalculateStats(m_playerCharacter);
            return true;
        }

        if (playerClass.GetEquippedUsableItem(equipSlot) == null)
        {
            return false;
        }
        playerClass.ClearEquippedUsableItem(equipSlot);
        return true;
    }

    /// <summary>
    /// Empties the class's slot for good (the item was dropped).
    /// </summary>
    public void DestroyEquippedItem(PlayerClassType playerClassType, PlayerEquipSlotType equipSlot)
    {
        PlayerClass playerClass = m_classManager.GetPlayerClass(playerClassType);
        playerClass.ClearEquippedItem(equipSlot);
        playerClass.ClearEquippedUsableItem(equipSlot);
        PlayerEquipUtils.UnquipItem(playerClass, equipSlot);
        playerClass.CalculateStats(m_playerCharacter);
    }

    /// <summary>
    /// Uses one unit of the usable item in the inventory slot for the class: a potion heals or
    /// restores energy or air, a buff potion or double gold/XP adds its buff. Refused while the
    /// item cools down or when the class doesn't meet its requirements.
    /// </summary>
    public bool UseItem(PlayerClassType playerClassType, int pageIndex, int slotIndex)
    {
        UsableItem item = ItemDatabase.GetUsable(GetSlotID(ItemType.Usable, pageIndex, slotIndex));
        if (item == null || !item.CanBeUsed || !MeetsRequirements(item.requiredLevel, item.restrictByClass, item.requiredClass, playerClassType))
        {
            return false;
        }
        if (item.HasCooldown && TimeManager.time - item.LastUseTime < item.cooldown)
        {
            return false;
        }

        PlayerClass playerClass = m_classManager.GetPlayerClass(playerClassType);
        switch (item.type)
        {
            case UsableType.Usable:
                playerClass.Health += item.health;
                playerClass.Energy += item.energy;
                break;
            case UsableType.BuffPotion:
                playerClass.AddBuff(new PowerBuff(item, item.buffDuration)
                {
                    AttackPower = item.buffAttackPower,
                    SpellPower = item.buffSpellPower,
                    Armor = item.buffArmor,
                    MagicResistance = item.buffMagicResistance
                });
                break;
            case UsableType.DoubleGold:
                playerClass.AddBuff(new DoubleGoldBuff(item));
                break;
            case UsableType.DoubleXP:
                playerClass.AddBuff(new DoubleXPBuff(item));
                break;
            case UsableType.AirPotion:
                GetComponent<PlayerBreathController>().RestoreAir(item.airRestore);
                break;
        }

        item.LastUseTime = TimeManager.time;
        TakeOneUsable(pageIndex, slotIndex);
        return true;
    }

    #endregion

    #region Saving

    public InventorySaveData Save()
    {
        var usable = (ItemContainerSaveData)m_usableItems.Save(SavePass.Active);
        var equipable = (ItemContainerSaveData)m_equipableItems.Save(SavePass.Active);
        return new InventorySaveData()
        {
            gold = m_gold,
            usableItemPageCount = usable.pageCount,
            equipableItemPageCount = equipable.pageCount,
            usableItems = usable.items,
            equipableItems = equipable.items
        };
    }

    public void Load(InventorySaveData saveData)
    {
        m_gold = saveData.gold;
        m_usableItems.Load(new ItemContainerSaveData() { pageCount = saveData.usableItemPageCount, items = saveData.usableItems ?? new ItemStack[0], occupiedSlots = CountOccupied(saveData.usableItems) });
        m_equipableItems.Load(new ItemContainerSaveData() { pageCount = saveData.equipableItemPageCount, items = saveData.equipableItems ?? new ItemStack[0], occupiedSlots = CountOccupied(saveData.equipableItems) });
        if (GoldValueChanged != null)
        {
            GoldValueChanged(m_gold);
        }
    }

    #endregion

    #region Private Methods

    private ItemContainer GetContainer(ItemType itemType)
    {
        return itemType == ItemType.Usable ? m_usableItems : m_equipableItems;
    }

    private bool MeetsRequirements(int requiredLevel, bool restrictByClass, PlayerClassType requiredClass, PlayerClassType playerClassType)
    {
        return m_playerCharacter.Level >= requiredLevel && (!restrictByClass || requiredClass == playerClassType);
    }

    private bool FindUsableItem(int itemID, out int pageIndex, out int slotIndex)
    {
        for (pageIndex = 0; pageIndex < m_usableItems.Pages.Count; pageIndex++)
        {
            ItemStack[] items = m_usableItems.Pages[pageIndex].items;
            for (slotIndex = 0; slotIndex < items.Length; slotIndex++)
            {
                if (items[slotIndex].itemType == ItemType.Usable && items[slotIndex].id == itemID)
                {
                    return true;
                }
            }
        }
        slotIndex = -1;
        return false;
    }

    private void TakeOneUsable(int pageIndex, int slotIndex)
    {
        int stackSize = GetSlotStackSize(ItemType.Usable, pageIndex, slotIndex);
        if (stackSize > 1)
        {
            m_usableItems.ChangeUsableItemStackSize(stackSize - 1, pageIndex, slotIndex);
        }
        else
        {
            m_usableItems.DestroyItem(ItemType.Usable, pageIndex, slotIndex);
        }
    }

    private static int CountOccupied(ItemStack[] items)
    {
        int count = 0;
        foreach (ItemStack stack in items ?? new ItemStack[0])
        {
            if (stack.id != -1)
            {
                count++;
            }
        }
        return count;
    }

    private void RaiseSlotChangedEvent(ItemType itemType, int id, int pageIndex, int slotIndex)
    {
        if (SlotChanged != null)
        {
            SlotChanged(itemType, id, pageIndex, slotIndex);
        }
    }

    #endregion
}
