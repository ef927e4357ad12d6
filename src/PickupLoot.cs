/*
 * An interactable item pickup that adds its item to the player's inventory either all at once or
 * not at all. Entering its trigger registers it as the interaction target. Interact first checks
 * that the whole quantity fits, then adds it, raises m_onPickedUp, withdraws as the target and
 * deactivates the object. The collected flag is saved and reapplied on load, so a taken pickup
 * stays hidden.
 */
using UnityEngine;
using UnityEngine.Events;

using Beldavik.Saving;
using Beldavik.UI;

public class PickupLoot : MonoBehaviour, IIntractableItem, ISavableComponent
{
    [SerializeField]
    private ItemType m_itemType;
    [SerializeField, MinValue(0)]
    private int m_itemID;
    [SerializeField, Header("Events")]
    private UnityEvent m_onPickedUp;
    
    private PlayerController m_playerController;
    private UIInterface m_uiInterface;
    private bool m_hasBeenCollected;

    [MinValue(1), SerializeField]
    private int m_itemQuantity = 1;
    
    void Start()
    {
        m_playerController = PlayerController.GetInstance();
        m_uiInterface = UIInterface.Instance;
    }

    public void Interact()
    {
        if (!m_hasBeenCollected)
        {
            // On failure nothing changes: the pickup stays registered and can be taken once space
            // is freed.
            if (AddItemToInventory())
            {
                // Unlike PickupGold, this raises the event before the object is deactivated.
                m_onPickedUp.Invoke();
                
                m_hasBeenCollected = true;
                if (m_playerController.UnregisterInteractionTarget(this))
                {
                    m_uiInterface.HideInteractPrompt();
                }
                
                gameObject.SetActive(false);
            }
        }
    }
    
    private bool AddItemToInventory()
    {
        // Checking space first means a partial add never happens: 5 potions with room for only 3
        // add none and show the notice.
        bool hasEnoughRoom = m_playerController.Inventory.HasEnoughSpaceForItems(m_itemType, m_itemID, m_itemQuantity);
        if (hasEnoughRoom)
        {
            if (m_itemType == ItemType.Usable)
            {
                m_playerController.Inventory.AddUsableItem(m_itemID, m_itemQuantity);
            }
            else
            {
                // An equipable item is added as a single item, whatever m_itemQuantity holds.
                m_playerController.Inventory.AddEquipableItem(m_itemID);
            }
        }
        else
        {
            m_uiInterface.PushNotification("You don't have enough space in the inventory for this item!");
        }

        return hasEnoughRoom;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!m_hasBeenCollected && other.tag == "Player")
        {
            if (m_playerController.CanInteract && m_playerController.RegisterInteractionTarget(this))
            {
                m_uiInterface.ShowInteractPrompt();
                m_uiInterface.SetInteractMessage("Take");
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
    
    public ComponentStorage Save(SavePass savePass)
    {
        return new PickupLootSaveData(){ savePass = savePass, hasBeenLooted = m_hasBeenCollected};
    }
    
    public void Load(ComponentStorage storage)
    {
        PickupLootSaveData data = (PickupLootSaveData)(storage);
        // A loaded true flag deactivates the object; false leaves it as it is.
        m_hasBeenCollected = data.hasBeenLooted;

        if (m_hasBeenCollected)
        {
            gameObject.SetActive(false);
        }
    }
}
