/*
 * Moves items from a chest or loot bag into the player's inventory. SetItemContainer must run
 * before any button is used, because it stores the container and the player's inventory that
 * TakeItem, TakeAll and ShowSlots read. Each button index maps to a page and a slot by dividing by
 * the container's slots per page. Every move goes through MoveToInventory, which removes or
 * shrinks the container's stack, and every action ends in ShowSlots so the labels match the
 * container again.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Beldavik.UI
{
    /// <summary>
    /// The window of a chest or a loot bag. It has a button for each slot of the container, pages
    /// one after another, whose label names the slot's item; clicking one moves the item into the
    /// player's inventory. Take All moves everything that fits, Close closes the window.
    /// </summary>
    public class UIItemContainerScreen : MonoBehaviour
    {
        [SerializeField] private Button[] m_slots;
        [SerializeField] private Button m_takeAllButton;
        [SerializeField] private Button m_closeButton;

        private ItemContainer m_itemContainer;
        private Inventory m_inventory;

        public event Action<UIItemContainerScreen> Closed;

        private void Awake()
        {
            for (int i = 0; i < m_slots.Length; i++)
            {
                // Copies the loop variable, so each listener keeps its own button index instead of
                // sharing the final value of i.
                int slot = i;
                m_slots[i].onClick.AddListener(() => TakeItem(slot));
            }
            m_takeAllButton.onClick.AddListener(TakeAll);
            m_closeButton.onClick.AddListener(Close);
        }

        public void SetItemContainer(ItemContainer itemContainer)
        {
            m_itemContainer = itemContainer;
            m_inventory = PlayerController.GetInstance().Inventory;
            ShowSlots();
        }

        private void TakeItem(int index)
        {
            // With 10 slots per page, button 23 is page 2, and below it is slot 23 % 10 = 3.
            int page = index / m_itemContainer.MaxSlotsPerPage;
            // Buttons beyond the container's pages do nothing; the && keeps MoveToInventory from
            // reading a page that does not exist.
            if (page < m_itemContainer.Pages.Count && !MoveToInventory(page, index % m_itemContainer.MaxSlotsPerPage))
            {
                UIInterface.Instance.PushNotification("You don't have enough space in the inventory for this item!");
            }
            ShowSlots();
        }

        private void TakeAll()
        {
            bool allFit = true;
            for (int p = 0; p < m_itemContainer.Pages.Count; p++)
            {
                for (int s = 0; s < m_itemContainer.MaxSlotsPerPage; s++)
                {
                    // The &= still calls MoveToInventory for every slot after a failure, so
                    // everything that fits is taken.
                    allFit &= MoveToInventory(p, s);
                }
            }
            if (!allFit)
            {
                UIInterface.Instance.PushNotification("You don't have enough space in the inventory for this item!");
            }
            ShowSlots();
        }

        /// <summary>
        /// Moves as much of the slot as fits; false when something had to stay.
        /// </summary>
        private bool MoveToInventory(int page, int slot)
        {
            ItemStack stack = m_itemContainer.Pages[page].items[slot];
            if (stack.id == -1)
            {
                return true;
            }

            if (stack.itemType == ItemType.Usable)
            {
                // What did not fit is written back as the container's stack size, so a stack of 5
                // with room for 3 leaves 2 behind.
                int left = m_inventory.AddUsableItem(stack.id, stack.stackSize);
                if (left > 0)
                {
                    m_itemContainer.ChangeUsableItemStackSize(left, page, slot);
                    return false;
                }
            }
            else if (!m_inventory.AddEquipableItem(stack.id))
            {
                return false;
            }

            // Reached only when the whole stack moved; an equipable item that was refused stays in
            // the container.
            m_itemContainer.DestroyItem(stack.itemType, page, slot);
            return true;
        }

        private void Close()
        {
            if (Closed != null)
            {
                Closed(this);
            }
            // Destroys the root of the hierarchy, not just this object, so the whole window goes.
            Destroy(transform.root.gameObject);
        }

        private void ShowSlots()
        {
            for (int i = 0; i < m_slots.Length; i++)
            {
                int page = i / m_itemContainer.MaxSlotsPerPage;
                bool hasSlot = page < m_itemContainer.Pages.Count;
                m_slots[i].gameObject.SetActive(hasSlot);
                if (hasSlot)
                {
                    m_slots[i].GetComponentInChildren<Text>(true).text = ItemLabel(m_itemContainer.Pages[page].items[i % m_itemContainer.MaxSlotsPerPage]);
                }
            }
        }

        /// <summary>
        /// "Health Potion x3", "Iron Sword", or empty for an empty slot.
        /// </summary>
        internal static string ItemLabel(ItemStack stack)
        {
            if (stack.id == -1)
            {
                return string.Empty;
            }
            if (stack.itemType == ItemType.Equipable)
            {
                return ItemDatabase.GetEquipable(stack.id).displayName;
            }
            return string.Format("{0} x{1}", ItemDatabase.GetUsable(stack.id).displayName, stack.stackSize);
        }
    }
}
