/*
 * Sells items from tier lists set up in the inspector, unlocking one tier at a time and filtering
 * equipment by the player's level. Awake first clears world map keys whose flag is already set,
 * then finds the player. UpdateItemPool then fills Items with (tier, index) references into the
 * unlocked tiers, and GetItemStack turns those references back into stacks. Stacks are edited in
 * place by index, and id -1 marks a cleared slot. Save flattens all tiers into one list, and Load
 * splits it again using the stored per-tier counts. ItemDatabase must already have its instance
 * set, because purging and filtering both look items up through it.
 */
using Beldavik.Saving;
using System.Collections.Generic;
using UnityEngine;

public class GemShop : MonoBehaviour
{
    [System.Serializable]
    public struct Item
    {
        public readonly int tier;
        public readonly int index;

        public Item(int tier, int index)
        {
            this.tier = tier;
            this.index = index;
        }
    }

    [SerializeField]
    private int m_levelRange;
    [SerializeField]
    private List<ItemTier> m_itemTiers;

    private ILeveledCharacter m_playerCharacter;
    private List<Item> m_items;
    /// <summary>
    /// Number of unlocked tiers, counted from tier 0. UpdateItemPool reads only the tiers below
    /// this value.
    /// </summary>
    private int m_currentTier;

    public List<Item> Items
    {
        get { return m_items; }
    }

    private void Awake()
    {
        m_items = new List<Item>();
        // Starts with one tier unlocked, or none when no tiers are configured.
        m_currentTier = Mathf.Min(1, m_itemTiers.Count);
        
        PurgePurchasedItems();

        PlayerController playerController = PlayerController.GetInstance();
        m_playerCharacter = playerController.GetComponent<PlayerCharacter>();
    }

    public void IncreaseItemTier()
    {
        // Capped at the tier count, so the loop in UpdateItemPool never indexes past m_itemTiers.
        m_currentTier = Mathf.Min(m_currentTier + 1, m_itemTiers.Count);
    }

    public void UpdateItemPool()
    {
        // The pool is rebuilt from scratch on each call, so call it again after unlocking a tier,
        // a level change or a load to refresh Items.
        m_items.Clear();

        for (int j = 0; j < m_currentTier; j++)
        {
            ItemTier tier = m_itemTiers[j];

            for (int i = 0; i < tier.items.Length; i++)
            {
                // Skip free slots
                if (tier.items[i].id == -1)
                    continue;

                if (tier.items[i].itemType == ItemType.Usable)
                {
                    m_items.Add(new Item(j, i));
                }
                else
                {
                    EquipableItem equipableItem = ItemDatabase.GetEquipable(tier.items[i].id);

                    // Usable items skip this check. Equipment is kept only if its required level
                    // lies in the inclusive window around the player's level.
                    if (equipableItem.requiredLevel >= m_playerCharacter.Level - m_levelRange &&
                        equipableItem.requiredLevel <= m_playerCharacter.Level + m_levelRange)
                    {
                        m_items.Add(new Item(j, i));
                    }
                }
            }
        }
    }

    public ItemStack GetItemStack(Item item)
    {
        return GetItemStack(item.tier, item.index);
    }

    public ItemStack GetItemStack(int tier, int index)
    {
        // Bad indices throw here, whereas the editing methods below silently ignore them.
        if (tier < 0 || tier >= m_itemTiers.Count)
            throw new System.IndexOutOfRangeException("Item tier is out of range");

        if (index < 0 || index >= m_itemTiers[tier].items.Length)
            throw new System.IndexOutOfRangeException("Item index is out of range");

        return m_itemTiers[tier].items[index];
    }

    public void ChangeUsableItemStackSize(int stackSize, int tier, int index)
    {
        // Returns without change for bad indices or a size of zero or less. Only stacks of the
        // Usable type are resized.
        if (tier < 0 || tier >= m_itemTiers.Count || index < 0 || index >= m_itemTiers[tier].items.Length || stackSize <= 0)
            return;

        if (m_itemTiers[tier].items[index].itemType == ItemType.Usable)
        {
            m_itemTiers[tier].items[index].stackSize = stackSize;
        }
    }

    public void DestroyItem(int tier, int itemIndex)
    {
        if (tier < 0 || tier >= m_itemTiers.Count || itemIndex < 0 || itemIndex >= m_itemTiers[tier].items.Length)
            return;

        // The slot is cleared in place and the array keeps its length, so indices already held in
        // Items still point at the same positions.
        m_itemTiers[tier].items[itemIndex].id = -1;
        m_itemTiers[tier].items[itemIndex].stackSize = 0;
    }

    public GlobalItemShopSaveData Save()
    {
        GlobalItemShopSaveData shopData = new GlobalItemShopSaveData();
        // itemCountPerTier records each tier's length so Load can cut the flat list back into
        // tiers. For example, counts [2,3] mean list entries 0-1 belong to tier 0 and entries 2-4
        // to tier 1.
        shopData.itemCountPerTier = new int[m_itemTiers.Count];
        shopData.items = new List<ItemStack>();
        shopData.currentTier = m_currentTier;

        for (int j = 0; j < m_itemTiers.Count; j++)
        {
            shopData.itemCountPerTier[j] = m_itemTiers[j].items.Length;

            for (int i = 0; i < m_itemTiers[j].items.Length; i++)
            {
                shopData.items.Add(m_itemTiers[j].items[i]);
            }
        }
        
        return shopData;
    }

    public void Load(GlobalItemShopSaveData saveData)
    {
        if (saveData == null)
            return;

        m_currentTier = saveData.currentTier;
        // The inspector-configured tiers are replaced entirely by the saved layout.
        m_itemTiers.Clear();
        int k = 0, itemIndex = 0;

        for (; k < saveData.itemCountPerTier.Length; k++)
        {
            ItemTier tier = new ItemTier();
            tier.items = new ItemStack[saveData.itemCountPerTier[k]];

            for (int m = 0; m < tier.items.Length; m++)
            {
                tier.items[m] = saveData.items[itemIndex++];
            }

            m_itemTiers.Add(tier);
        }

        // Purged again so that world map keys whose flag was set after saving are also cleared.
        PurgePurchasedItems();
    }

    private void PurgePurchasedItems()
    {
        for (int j = 0; j < m_itemTiers.Count; j++)
        {
            for (int i = 0; i < m_itemTiers[j].items.Length; i++)
            {
                if (m_itemTiers[j].items[i].itemType == ItemType.Usable && m_itemTiers[j].items[i].id != -1)
                {
                    UsableItem item = ItemDatabase.GetUsable(m_itemTiers[j].items[i].id);

                    // GetBool falls back to false, so a key with no stored flag stays in the shop.
                    if (item.type == UsableType.WorldMapKey && SaveSystem.CloudStorage.GetBool(item.worldMapKeyID, false))
                    {
                        m_itemTiers[j].items[i].id = -1;
                        m_itemTiers[j].items[i].stackSize = 0;
                    }
                }
            }
        }
    }

    [System.Serializable]
    private class ItemTier
    {
        public string name;
        public ItemStack[] items = new ItemStack[0];
    }
}
