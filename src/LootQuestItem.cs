/*
 * A deprecated interactable that gives the player one unit of a quest item and records, through
 * the save system, that it was taken. Entering its trigger registers it as the player's
 * interaction target. Interact adds the item and, once it fits, hides the prompt and deactivates
 * the object. Load reapplies the collected state, so a taken item stays hidden after loading.
 */
using UnityEngine;

using Beldavik.Saving;
using Beldavik.UI;

public class LootQuestItem : MonoBehaviour, IIntractableItem, ISavableComponent
{
    private PlayerController m_playerController;
    private UIInterface m_uiInterface;
    /// <summary>
    /// Written by Save and restored by Load. Once true, interaction and trigger entry do nothing.
    /// </summary>
    private bool m_hasBeenCollected;

    [SerializeField]
    private int m_questItemID = -1;
    
    void Start()
    {
        Debug.LogError("LootQuestItem script has been deprecated. Please use the new PickupLoot script.", gameObject);
        
        m_playerController = PlayerController.GetInstance();
        m_uiInterface = UIInterface.Instance;
    }

    public void Interact()
    {
        if (!m_hasBeenCollected)
        {
            Inventory playerInventory = m_playerController.GetComponent<Inventory>();
            // The item counts as collected only if the single unit fit (leftover 0). With a full
            // inventory the item stays in place and can be tried again.
            int leftoverItems = playerInventory.AddUsableItem(m_questItemID, 1);
            if (leftoverItems == 0)
            {
                m_hasBeenCollected = true;
                if (m_playerController.UnregisterInteractionTarget(this))
                {
                    m_uiInterface.HideInteractPrompt();
                }
                
                // Deactivating keeps the object, and its collected flag, in the scene instead of
                // destroying it.
                gameObject.SetActive(false);
            }
        }
    }
    
    private void OnTriggerEnter(Collider other)
    {
        if (!m_hasBeenCollected)
        {
            if (other.tag == "Player")
            {
                if (m_playerController.CanInteract && m_playerController.RegisterInteractionTarget(this))
                {
                    m_uiInterface.ShowInteractPrompt();
                    m_uiInterface.SetInteractMessage("Take");
                }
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
        return new LootItemSaveData(){ savePass = savePass, hasBeenLooted = m_hasBeenCollected };
    }
    
    public void Load(ComponentStorage storage)
    {
        // The cast expects LootItemSaveData, which is the type Save returns.
        LootItemSaveData data = (LootItemSaveData)(storage);
        m_hasBeenCollected = data.hasBeenLooted;
        
        if (m_hasBeenCollected)
        {
            gameObject.SetActive(false);
        }
    }
}
