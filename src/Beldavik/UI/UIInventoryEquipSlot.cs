using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Beldavik.UI
{
    /// <summary>
    /// One equip slot of the class shown on the inventory screen. An inventory item dropped on it
    /// asks to be equipped; dragging its item away starts an unequip or a drop.
    /// </summary>
    public class UIInventoryEquipSlot : MonoBehaviour, IPointerClickHandler, IBeginDragHandler, IDropHandler
    {
        [SerializeField] private PlayerEquipSlotType m_equipType;
        [SerializeField] private Image m_icon;
        [SerializeField] private GameObject m_selection;

        public event Action<UIInventoryEquipSlot> Clicked;
        public event Action<UIInventoryEquipSlot> DragStarted;
        public event Action<UIInventoryEquipSlot, UIInventoryItemSlot> OnEquip;

        public int ID { get; set; }
        public ItemType Content { get; private set; }
        public int ContentID { get; private set; } = -1;

        public PlayerEquipSlotType EquipType
        {
            get { return m_equipType; }
        }

        public void SetContent(ItemType content, int contentID, Sprite icon)
        {
            Content = content;
            ContentID = contentID;
            m_icon.sprite = icon;
            m_icon.gameObject.SetActive(true);
        }

        public void ClearContent()
        {
            ContentID = -1;
            m_icon.sprite = null;
            m_icon.gameObject.SetActive(false);
        }

        /// <summary>
        /// The usable slots take what can be equipped there (potions, buffs); the mount slot takes
        /// mounts only.
        /// </summary>
        public bool IsCompatibleWithItem(UsableItem item)
        {
            if (m_equipType == PlayerEquipSlotType.Mount)
            {
                return item.type == UsableType.Mount;
            }
            return (m_equipType == PlayerEquipSlotType.PrimaryUsable || m_equipType == PlayerEquipSlotType.SecondaryUsable) &&
                item.CanBeEquipped && item.type != UsableType.Mount;
        }

        /// <summary>
        /// Both weapon slots take any weapon; every other gear slot is named after the item type it
        /// takes (Torso, Shield, Neckless...).
        /// </summary>
        public bool IsCompatibleWithItem(EquipableItem item)
        {
            if (m_equipType == PlayerEquipSlotType.Weapon || m_equipType == PlayerEquipSlotType.QuickSwapWeapon)
            {
                return item.IsWeapon;
            }
            return item.type.ToString() == m_equipType.ToString();
        }

        public void OnSelected()
        {
            m_selection.SetActive(true);
        }

        public void OnDeselected()
        {
            m_selection.SetActive(false);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (ContentID != -1)
            {
                if (Clicked != null)
                {
                    Clicked(this);
                }
            }
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (ContentID != -1)
            {
                if (DragStarted != null)
                {
                    DragStarted(this);
                }
            }
        }

        public void OnDrop(PointerEventData eventData)
        {
            UIInventoryItemSlot itemSlot = eventData.pointerDrag != null ? eventData.pointerDrag.GetComponent<UIInventoryItemSlot>() : null;
            if (itemSlot != null && itemSlot.ContentID != -1)
            {
                if (OnEquip != null)
                {
                    OnEquip(this, itemSlot);
                }
            }
        }
    }
}
