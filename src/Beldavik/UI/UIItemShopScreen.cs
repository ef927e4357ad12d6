/*
 * Trades single items between the player's inventory and a merchant. SetItemShop must run before
 * any button works, because it stores the shop, the player's inventory and the HUD that Buy, Sell
 * and ShowSlots use. Shop buttons map to a page and a slot through FindShopSlot, which allows
 * pages of different lengths. Inventory buttons use one flat index over the usable pages, followed
 * by the gear pages. Each trade runs its checks first, then changes the item counts, then the
 * gold, and ends in ShowSlots, which relabels every button with its price and shows the gold.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Beldavik.UI
{
    /// <summary>
    /// A merchant's window. A button for each slot of the shop, pages one after another, buys one
    /// of its item; a button for each slot of the player's pages (usable pages first, then gear)
    /// sells one. Prices are the item's gold price times the shop's buy or sell value. Close closes
    /// the window.
    /// </summary>
    public class UIItemShopScreen : MonoBehaviour
    {
        [SerializeField] private Button[] m_shopSlots;
        [SerializeField] private Button[] m_inventorySlots;
        [SerializeField] private Text m_goldField;
        [SerializeField] private Button m_closeButton;

        private ItemShop m_itemShop;
        private Inventory m_inventory;
        private UIInterface m_uiInterface;

        public event Action<UIItemShopScreen> Closed;

        private void Awake()
        {
            for (int i = 0; i < m_shopSlots.Length; i++)
            {
                int slot = i;
                // Each listener captures its own copy of the index.
                m_shopSlots[i].onClick.AddListener(() => Buy(slot));
            }
            for (int i = 0; i < m_inventorySlots.Length; i++)
            {
                int slot = i;
                m_inventorySlots[i].onClick.AddListener(() => Sell(slot));
            }
            m_closeButton.onClick.AddListener(Close);
        }

        public void SetItemShop(ItemShop itemShop)
        {
            m_itemShop = itemShop;
            m_inventory = PlayerController.GetInstance().Inventory;
            m_uiInterface = UIInterface.Instance;
            ShowSlots();
        }

        private void Buy(int index)
        {
            int page, slot;
            // The || reads the page only after FindShopSlot has found it; a button on an empty
            // slot does nothing.
            if (!FindShopSlot(index, out page, out slot) || m_itemShop.Pages[page].items[slot].id == -1)
            {
                return;
            }

            ItemStack stack = m_itemShop.Pages[page].items[slot];
            int price = GetPrice(stack.itemType, stack.id, m_itemShop.BuyValue);
            // Gold is checked before space, so a player short of both is told only about the gold.
            if (m_inventory.Gold < price)
            {
                m_uiInterface.PushNotification("You don't have enough gold!");
                return;
            }
            // Only one unit is bought; a usable item counts as added only when AddUsableItem left
            // nothing over.
            bool added = stack.itemType == ItemType.Usable ? m_inventory.AddUsableItem(stack.id, 1) == 0 : m_inventory.AddEquipableItem(stack.id);
            if (!added)
            {
                m_uiInterface.PushNotification("You don't have enough space in the inventory for this item!");
                return;
            }

            // Gold is taken only once the item is in the inventory, so a refused item costs
            // nothing.
            m_inventory.AddGold(-price);
            if (stack.itemType == ItemType.Usable && stack.stackSize > 1)
            {
                // A stack of 4 becomes 3; buying the last unit removes the slot's item instead.
                m_itemShop.ChangeUsableItemStackSize(stack.stackSize - 1, page, slot);
            }
            else
            {
                m_itemShop.DestroyItem(stack.itemType, page, slot);
            }
            ShowSlots();
        }

        private void Sell(int index)
        {
            ItemType itemType = ItemType.Usable;
            // Inventory buttons index the usable slots first: with 2 usable pages of 10, buttons 0
            // to 19 are usable, and button 23 is gear index 3, which is page 0, slot 3.
            int usableSlots = m_inventory.GetPageCount(ItemType.Usable) * m_inventory.MaxSlotsPerPage;
            if (index >= usableSlots)
            {
                itemType = ItemType.Equipable;
                index -= usableSlots;
            }
            int page = index / m_inventory.MaxSlotsPerPage, slot = index % m_inventory.MaxSlotsPerPage;
            // Buttons past the pages of their type, or on an empty slot, do nothing.
            if (page >= m_inventory.GetPageCount(itemType) || m_inventory.IsSlotEmpty(itemType, page, slot))
            {
                return;
            }

            int id = m_inventory.GetSlotID(itemType, page, slot);
            if (itemType == ItemType.Usable)
            {
                UsableItem item = ItemDatabase.GetUsable(id);
                // CanBeSold is checked first, so the shop is never offered an item that cannot be
                // sold; a refusal returns before the inventory is changed.
                if (!item.CanBeSold || !m_itemShop.AddUsableItem(item))
                {
                    m_uiInterface.PushNotification("The merchant doesn't take this item!");
                    return;
                }
                // As with buying, one unit is sold and the rest of the stack stays.
                int stackSize = m_inventory.GetSlotStackSize(itemType, page, slot);
                if (stackSize > 1)
                {
                    m_inventory.ChangeUsableItemStackSize(stackSize - 1, page, slot);
                }
                else
                {
                    m_inventory.DestroyInventoryItemInSlot(itemType, page, slot);
                }
            }
            else
            {
                if (!m_itemShop.AddEquipableItem(ItemDatabase.GetEquipable(id)))
                {
                    m_uiInterface.PushNotification("The merchant doesn't take this item!");
                    return;
                }
                m_inventory.DestroyInventoryItemInSlot(itemType, page, slot);
            }
            // Pays at the SellValue rate after the item has left the inventory; id was read before
            // the slot was cleared.
            m_inventory.AddGold(GetPrice(itemType, id, m_itemShop.SellValue));
            ShowSlots();
        }

        private void Close()
        {
            if (Closed != null)
            {
                Closed(this);
            }
            Destroy(transform.root.gameObject);
        }

        private bool FindShopSlot(int index, out int page, out int slot)
        {
            // Pages are walked by their own lengths: with pages of 8 and 6 items, index 10 is page
            // 1, slot 2, and index 14 is past both, so the search fails.
            for (page = 0; page < m_itemShop.Pages.Count; page++)
            {
                if (index < m_itemShop.Pages[page].items.Length)
                {
                    slot = index;
                    return true;
                }
                index -= m_itemShop.Pages[page].items.Length;
            }
            slot = -1;
            return false;
        }

        /// <summary>
        /// The gold price times the value, rounded to the nearest coin (the rounding is a guess).
        /// </summary>
        private static int GetPrice(ItemType itemType, int id, float value)
        {
            int goldPrice = itemType == ItemType.Usable ? ItemDatabase.GetUsable(id).goldPrice : ItemDatabase.GetEquipable(id).goldPrice;
            // Mathf.RoundToInt rounds halves to the even number: 25 gold at 0.5 is 12.5, which
            // gives 12.
            return Mathf.RoundToInt(goldPrice * value);
        }

        private void ShowSlots()
        {
            for (int i = 0; i < m_shopSlots.Length; i++)
            {
                int page, slot;
                bool hasSlot = FindShopSlot(i, out page, out slot);
                m_shopSlots[i].gameObject.SetActive(hasSlot);
                if (hasSlot)
                {
                    SetLabel(m_shopSlots[i], m_itemShop.Pages[page].items[slot], m_itemShop.BuyValue);
                }
            }

            int usableSlots = m_inventory.GetPageCount(ItemType.Usable) * m_inventory.MaxSlotsPerPage;
            for (int i = 0; i < m_inventorySlots.Length; i++)
            {
                ItemType itemType = i < usableSlots ? ItemType.Usable : ItemType.Equipable;
                int index = i < usableSlots ? i : i - usableSlots;
                int page = index / m_inventory.MaxSlotsPerPage, slot = index % m_inventory.MaxSlotsPerPage;
                bool hasSlot = page < m_inventory.GetPageCount(itemType);
                m_inventorySlots[i].gameObject.SetActive(hasSlot);
                if (hasSlot)
                {
                    // Wraps the inventory slot in an ItemStack so it is labelled by the same code
                    // as the shop side.
                    var stack = new ItemStack { itemType = itemType, id = m_inventory.GetSlotID(itemType, page, slot), stackSize = m_inventory.GetSlotStackSize(itemType, page, slot) };
                    SetLabel(m_inventorySlots[i], stack, m_itemShop.SellValue);
                }
            }

            m_goldField.text = m_inventory.Gold.ToString();
        }

        /// <summary>
        /// "Health Potion x3 (25 gold)", or empty for an empty slot.
        /// </summary>
        private static void SetLabel(Button button, ItemStack stack, float value)
        {
            string label = UIItemContainerScreen.ItemLabel(stack);
            if (stack.id != -1)
            {
                label += string.Format(" ({0} gold)", GetPrice(stack.itemType, stack.id, value));
            }
            button.GetComponentInChildren<Text>(true).text = label;
        }
    }
}
