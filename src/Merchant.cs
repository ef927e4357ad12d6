/*
 * Opens a shop window for this object's ItemShop when a conversation ends in which OpenShop was
 * called.
 */
using UnityEngine;
using Beldavik.UI;

[RequireComponent(typeof(ItemShop))]
public class Merchant : MonoBehaviour
{
    [SerializeField]
    private GameObject m_shopUIPrefab;
    
    private UIItemShopScreen m_shopWindow;
    private ItemShop m_itemShop;
    private bool m_isOpen;
    /// <summary>
    /// Set by OpenShop and reset at the start of each conversation, so a request made in an earlier
    /// conversation does not open the shop.
    /// </summary>
    private bool m_openShopAtConversationEnd;
    
    private void Start()
    {
        m_itemShop = GetComponent<ItemShop>();
        m_isOpen = false;
        m_openShopAtConversationEnd = false;
    }
    
    public void OpenShop()
    {
        // No request is recorded while a shop window is already open.
        if (!m_isOpen)
        {
            // Defer the opening of the shop until the conversation gets finished
            m_openShopAtConversationEnd = true;
        }
    }
    
    public void OnConversationStart(Transform actor)
    {
        m_openShopAtConversationEnd = false;
    }
    
    public void OnConversationEnd(Transform actor)
    {
        if (m_openShopAtConversationEnd)
        {
            m_isOpen = true;
            GameObject uiGO = Instantiate(m_shopUIPrefab);
            m_shopWindow = uiGO.GetComponentInChildren<UIItemShopScreen>();
            m_shopWindow.SetItemShop(m_itemShop);
            m_shopWindow.Closed += HandleShopWindowClosed;
        }
    }
    
    private void HandleShopWindowClosed(UIItemShopScreen sw)
    {
        // Clearing m_isOpen lets a later conversation open the shop again.
        m_isOpen = false;
        m_shopWindow.Closed -= HandleShopWindowClosed;
        m_shopWindow = null;
    }
}
