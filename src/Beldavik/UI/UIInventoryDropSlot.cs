/*
 * Turns a drop on this area into an event. It looks at the dragged object, and if that object is
 * an equip slot or an inventory slot holding an item, it raises the matching event with that slot
 * for listeners to act on.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Beldavik.UI
{
    /// <summary>
    /// The area of the inventory screen that drops what is dragged onto it (into a loot bag).
    /// </summary>
    public class UIInventoryDropSlot : MonoBehaviour, IDropHandler
    {
        public event Action<UIInventoryEquipSlot> OnDropEquippedItem;
        public event Action<UIInventoryItemSlot> OnDropInventoryItem;

        public void OnDrop(PointerEventData eventData)
        {
            // There is no drag source, so there is nothing to inspect.
            if (eventData.pointerDrag == null)
            {
                return;
            }

            UIInventoryEquipSlot equipSlot = eventData.pointerDrag.GetComponent<UIInventoryEquipSlot>();
            if (equipSlot != null && equipSlot.ContentID != -1)
            {
                if (OnDropEquippedItem != null)
                {
                    OnDropEquippedItem(equipSlot);
                }
            }

            // Checked separately from the equip slot, so an object with both components raises
            // both events.
            UIInventoryItemSlot itemSlot = eventData.pointerDrag.GetComponent<UIInventoryItemSlot>();
            if (itemSlot != null && itemSlot.ContentID != -1)
            {
                if (OnDropInventoryItem != null)
                {
                    OnDropInventoryItem(itemSlot);
                }
            }
        }
    }
}
