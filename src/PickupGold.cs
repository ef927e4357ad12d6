/*
 * An interactable gold pile that the player takes by interacting after entering its trigger.
 * Interact adds a random amount to the player's inventory, shows a notice, withdraws as the
 * target, deactivates the object and raises m_onPickedUp. The collected flag is saved with the
 * same save data type as PickupLoot, and Load hides piles that were already taken.
 */
using UnityEngine;
using UnityEngine.Events;

using Beldavik.Saving;
using Beldavik.UI;

public class PickupGold : MonoBehaviour, IIntractableItem, ISavableComponent
{
    [SerializeField, Header("Events")]
    private UnityEvent m_onPickedUp;
    
    private PlayerController m_playerController;
    private UIInterface m_uiInterface;
    /// <summary>
    /// Once this is set, Interact and trigger entry do nothing.
    /// </summary>
    private bool m_hasBeenCollected;

    [MinValue(1), SerializeField]
    private int m_minGold = 10;
    [SerializeField, MinValue(1)]
    private int m_maxGold = 50;
    
    private void Start()
    {
        m_playerController = PlayerController.GetInstance();
        m_uiInterface = UIInterface.Instance;
    }

    public void Interact()
    {
        if (!m_hasBeenCollected)
        {
            // The range is inclusive because integer Random.Range excludes its upper bound: min 10
            // and max 50 give 10 to 50.
            int gold = Random.Range(m_minGold, m_maxGold + 1);
            m_playerController.Inventory.AddGold(gold);

            m_hasBeenCollected = true;
            m_uiInterface.PushNotification("+{0} Gold", gold);
            
            if (m_playerController.UnregisterInteractionTarget(this))
            {
                m_uiInterface.HideInteractPrompt();
            }

            gameObject.SetActive(false);
            // The event is raised after the object is deactivated.
            m_onPickedUp.Invoke();
        }
    }
    
    private void OnTriggerEnter(Collider other)
    {
        if (!m_hasBeenCollected && other.tag == "Player")
        {
            if (m_playerController.CanInteract && m_playerController.RegisterInteractionTarget(this))
            {
                m_uiInterface.ShowInteractPrompt();
                m_uiInterface.SetInteractMessage("Take Gold");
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
        // The cast expects PickupLootSaveData, matching what Save returns.
        PickupLootSaveData data = (PickupLootSaveData)(storage);
        m_hasBeenCollected = data.hasBeenLooted;

        if (m_hasBeenCollected)
        {
            gameObject.SetActive(false);
        }
    }
}
