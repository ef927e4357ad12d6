/*
 * Makes a dropped bag that the player opens to take items from its container. Unlike the chest,
 * Interact spawns the container window at once with no animation, and m_isOpen blocks a second
 * window until this one closes. If the container is empty when the window closes, the bag
 * withdraws as the interaction target, hides the prompt and is destroyed.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using Beldavik.UI;

[RequireComponent(typeof(ItemContainer))]
public class LootBag : MonoBehaviour, IIntractableItem
{
    [SerializeField]
    private GameObject m_containerUIPrefab;
    [SerializeField]
    private string m_openingSoundGroup;
    [SerializeField]
    private string m_closingSoundGroup;

    private PlayerController m_playerController;
    private UIItemContainerScreen m_containerWindow;
    private UIInterface m_uiInterface;
    private ItemContainer m_itemContainer;
    private bool m_isOpen;
    
    private void Start()
    {
        m_playerController = PlayerController.GetInstance();
        m_uiInterface = UIInterface.Instance;
        m_itemContainer = GetComponent<ItemContainer>();
        m_isOpen = false;
    }

    public void Interact()
    {
        if (!m_isOpen)
        {
            m_isOpen = true;
            GameObject uiGO = Instantiate(m_containerUIPrefab);
            m_containerWindow = uiGO.GetComponentInChildren<UIItemContainerScreen>();
            m_containerWindow.SetItemContainer(m_itemContainer);
            // HandleContainerWindowClosed detaches this handler and clears m_isOpen.
            m_containerWindow.Closed += HandleContainerWindowClosed;

            MasterAudio.PlaySound(m_openingSoundGroup);
        }
    }

    private void HandleContainerWindowClosed(UIItemContainerScreen cw)
    {
        // m_isOpen is cleared first, so a bag that still holds items can be opened again.
        m_isOpen = false;
        m_containerWindow.Closed -= HandleContainerWindowClosed;
        m_containerWindow = null;

        MasterAudio.PlaySound(m_closingSoundGroup);

        // Destroy bag if empty
        if (m_itemContainer.IsEmpty)
        {
            if (m_playerController.UnregisterInteractionTarget(this))
            {
                m_uiInterface.HideInteractPrompt();
            }

            // Destroy takes effect at the end of the frame, so the collider is disabled first to
            // stop trigger contacts in the meantime.
            GetComponent<Collider>().enabled = false;
            Destroy(gameObject);
        }
    }
    
    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            // Entering registers the bag only when the player can interact and accepts it. The
            // label shows whether the bag is empty.
            if (m_playerController.CanInteract && m_playerController.RegisterInteractionTarget(this))
            {
                m_uiInterface.ShowInteractPrompt();
                m_uiInterface.SetInteractMessage(m_itemContainer.IsEmpty ? "Search(Empty)" : "Search");
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.tag == "Player")
        {
            if (m_playerController.UnregisterInteractionTarget(this))
            {
                m_uiInterface.HideInteractPrompt();
            }
        }
    }
}
