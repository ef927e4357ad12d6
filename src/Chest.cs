/*
 * Turns this object into a chest whose item window is tied to its animation. Interact plays the
 * "Open" trigger and sound. An animation event, forwarded by ChestAnimEventHelper, then calls
 * OnChestOpened, which spawns the container window. Closing the window plays "Close", and that
 * animation's event calls OnChestClosed. Only that call clears m_isOpen, so the chest cannot be
 * reopened while either animation is still running.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using Beldavik.UI;

[RequireComponent(typeof(ItemContainer))]
public class Chest : MonoBehaviour, IIntractableItem
{
    [SerializeField]
    private GameObject m_containerUIPrefab;
    [SerializeField]
    private Animator m_animator;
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
            m_animator.SetTrigger("Open");
            MasterAudio.PlaySound(m_openingSoundGroup);
        }
    }

    private void HandleContainerWindowClosed(UIItemContainerScreen cw)
    {
        // Detach from this window before dropping the reference, so the handler does not stay
        // registered on it.
        m_containerWindow.Closed -= HandleContainerWindowClosed;
        m_containerWindow = null;

        // Update the interact message to reflect the state of the container
        m_uiInterface.SetInteractMessage(m_itemContainer.IsEmpty ? "Search(Empty)" : "Search");
        
        m_animator.SetTrigger("Close");
        MasterAudio.PlaySound(m_closingSoundGroup);
    }
    
    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            // The prompt appears only when the player can interact and accepts this chest as its
            // target. The label shows whether the container still holds items.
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
            // The prompt is hidden only when unregistering this chest succeeds.
            if (m_playerController.UnregisterInteractionTarget(this))
            {
                m_uiInterface.HideInteractPrompt();
            }
        }
    }
    
    public void OnChestOpened()
    {
        // Called from the open animation's event, so the window appears at that point of the
        // animation rather than when Interact runs.
        GameObject uiGO = Instantiate(m_containerUIPrefab);
        m_containerWindow = uiGO.GetComponentInChildren<UIItemContainerScreen>();    
        m_containerWindow.SetItemContainer(m_itemContainer);
        m_containerWindow.Closed += HandleContainerWindowClosed;
    }
    
    public void OnChestClosed()
    {
        m_isOpen = false;
    }
}
