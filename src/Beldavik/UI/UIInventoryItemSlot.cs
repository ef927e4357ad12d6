using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Beldavik.UI
{
    /// <summary>
    /// One slot of the inventory page on screen. A hidden slot shows nothing, has ContentID -1 and
    /// still takes drops, so items can be moved onto it. Clicks and drags reach it through the event
    /// system; the inventory screen does the rest.
    /// </summary>
    public class UIInventoryItemSlot : MonoBehaviour, IPointerClickHandler, IDropHandler
    {
        [SerializeField] private Image m_icon;
        [SerializeField] private Text m_stackSize;
        [SerializeField] private GameObject m_selection;

        public event Action<UIInventoryItemSlot> Clicked;
        public event Action<UIInventoryItemSlot> DoubleClicked;
        public event Action<UIInventoryItemSlot, UIInventoryItemSlot> ItemDropReceived;
        public event Action<UIInventoryEquipSlot, UIInventoryItemSlot> EquipDropReceived;

        public int ID { get; set; }
        public ItemType Content { get; set; }
        public int ContentID { get; set; } = -1;
        public Sprite EquipSlotIcon { get; set; }

        public void Show()
        {
            m_icon.gameObject.SetActive(true);
        }

        public void Hide()
        {
            ContentID = -1;
            m_icon.gameObject.SetActive(false);
            m_stackSize.gameObject.SetActive(false);
        }

        public void SetIcon(Sprite icon)
        {
            m_icon.sprite = icon;
        }

        /// <summary>
        /// 0 hides the count (gear).
        /// </summary>
        public void SetStackSize(int stackSize)
        {
            m_stackSize.text = stackSize.ToString();
            m_stackSize.gameObject.SetActive(stackSize > 0);
        }

        public void OnSelected()
        {
            m_selection.SetActive(true);
        }

        public void OnDeselected()
        {
            m_selection.SetActive(false);
        }

        /// <summary>
        /// The second click of a double click counts as the double click.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (ContentID == -1)
            {
                return;
            }

            if (eventData.clickCount == 2)
            {
                if (DoubleClicked != null)
                {
                    DoubleClicked(this);
                }
            }
            else
            {
                if (Clicked != null)
                {
                    Clicked(this);
                }
            }
        }

        public void OnDrop(PointerEventData eventData)
        {
            if (eventData.pointerDrag == null)
            {
                return;
            }

            UIInventoryItemSlot itemSlot = eventData.pointerDrag.GetComponent<UIInventoryItemSlot>();
            if (itemSlot != null && itemSlot != this && itemSlot.ContentID != -1)
            {
                if (ItemDropReceived != null)
                {
                    ItemDropReceived(itemSlot, this);
                }
            }

            UIInventoryEquipSlot equipSlot = eventData.pointerDrag.GetComponent<UIInventoryEquipSlot>();
            if (equipSlot != null && equipSlot.ContentID != -1)
            {
                if (EquipDropReceived != null)
                {
                    EquipDropReceived(equipSlot, this);
                }
            }
        }
    }
}
