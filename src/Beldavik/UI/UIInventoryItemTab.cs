using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Beldavik.UI
{
    /// <summary>
    /// A tab of the inventory screen choosing which items the page shows; lit while its items are
    /// shown.
    /// </summary>
    public class UIInventoryItemTab : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField] private ItemType m_content;
        [SerializeField] private GameObject m_highlight;

        public event Action<UIInventoryItemTab> Clicked;

        public ItemType Content
        {
            get { return m_content; }
        }

        public void OnContentChanged(ItemType content)
        {
            m_highlight.SetActive(content == m_content);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (Clicked != null)
            {
                Clicked(this);
            }
        }
    }
}
