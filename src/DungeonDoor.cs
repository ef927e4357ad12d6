/*
 * Runs a door that the player opens or closes by interacting inside its trigger, optionally kept
 * locked until a key item is spent. The state goes Closed, Opening, Open, Closing and back to
 * Closed: Interact fires animator triggers and enters the moving states, and the animator calls
 * OnDoorOpened and OnDoorClosed to finish them. The interact prompt is hidden while the door moves
 * and comes back at each end if the player still targets the door. Only the lock flag is saved and
 * loaded.
 */
using UnityEngine;
using Beldavik.Saving;
using Beldavik.UI;

/// <summary>
/// This isn't the best way to handle doors, especially when you have a big dungeon with many doors.
/// Doors could have a lot of different states: locked, closed, opening, open, closing
/// If you add more door states and special cases, it would just turn it into a complicated mess.
/// It'd be better to have the transitions, locked, and opened situations be handled with timer.
/// Use separate controllers to make it more modular.
/// Maybe Unity 2017's animation mixer thing could help with this as well.
/// This way there's modular controller parts for each thing: opening, closing, and double-toggling open/close prevention.
/// Locked would change the animator controller to one that doesn't contain a closing, opening, open action.
/// </summary>
public class DungeonDoor : MonoBehaviour, IIntractableItem, ISavableComponent
{
    [SerializeField]
    private bool m_requireKey;

    [SerializeField]
    [Header("Animator")]
    private Animator m_animator;

    private PlayerController m_playerController;
    private Inventory m_playerInventory;
    private UIInterface m_uiInterface;
    private bool m_isLocked;

    private DoorState m_state;

    /// <summary>
    /// The key identifier
    /// </summary>
    [SerializeField]
    [ItemID(ItemType.Usable)]
    private int m_keyID = -1;

    [SerializeField]
    private string m_openParameter = "Open";

    [SerializeField]
    private string m_closeParameter = "Close";

    void Awake()
    {
        // Doors that need a key start locked, and every door starts closed.
        m_isLocked = m_requireKey;
        m_state = DoorState.Closed;
    }

    void Start()
    {
        // A PlayerController instance must exist by Start; its Inventory and the UI are cached for
        // all later calls.
        m_playerController = PlayerController.GetInstance();
        m_playerInventory = m_playerController.GetComponent<Inventory>();
        m_uiInterface = UIInterface.Instance;
    }

    public void Interact()
    {
        // Opening and Closing match neither branch, so input during an animation is ignored.
        if (m_state == DoorState.Open)
        {
            m_animator.SetTrigger(m_closeParameter);

            m_uiInterface.HideInteractPrompt();

            m_state = DoorState.Closing;
        }
        else if(m_state == DoorState.Closed)
        {
            // A locked door is unlocked and then opened by the same call when the player has the
            // key; without the key nothing happens.
            if(m_isLocked
            && DoesPlayerHaveTheKey())
            {
                Unlock();
            }

            if(!m_isLocked)
            {
                m_animator.SetTrigger(m_openParameter);

                m_uiInterface.HideInteractPrompt();

                m_state = DoorState.Opening;
            }
        }
    }

    private bool DoesPlayerHaveTheKey()
    {
        return m_playerInventory.HasUsableItem(m_keyID);
    }

    private void Unlock()
    {
        // The lock clears only if the inventory reports that the key item was destroyed; otherwise
        // the door stays locked and does not open.
        var destroyedQuestItem = m_playerInventory.DestroyQuestItem(m_keyID);
        if (destroyedQuestItem)
        {
            m_isLocked = false;
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            // No prompt is shown while the player is riding, or when the player controller does
            // not register this door as its interaction target.
            if(!m_playerController.IsRiding
            && m_playerController.RegisterInteractionTarget(this))
            {
                m_uiInterface.ShowInteractPrompt();

                // During Opening or Closing, the prompt is shown with whatever message it already
                // had.
                if(m_state == DoorState.Open)
                {
                    m_uiInterface.SetInteractMessage("Close");
                }
                else if(m_state == DoorState.Closed)
                {
                    if(m_isLocked)
                    {
                        m_uiInterface.SetInteractMessage(DoesPlayerHaveTheKey() ? "Unlock" : "*Locked*");
                    }
                    else
                    {
                        m_uiInterface.SetInteractMessage("Open");
                    }
                }
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.tag == "Player")
        {
            // Hides the prompt only if this door was the registered target.
            if(m_playerController.UnregisterInteractionTarget(this))
            {
                m_uiInterface.HideInteractPrompt();
            }
        }
    }

    /// <summary>
    /// Called from the animator
    /// </summary>
    public void OnDoorClosed()
    {
	// The prompt comes back only if the player is still targeting this door.
	if (m_playerController.InteractionTarget == this)
	{
	    m_uiInterface.ShowInteractPrompt();
	    m_uiInterface.SetInteractMessage("Open");
	}

	m_state = DoorState.Closed;
    }

    /// <summary>
    /// Called from the animator
    /// </summary>
    public void OnDoorOpened()
    {
	if (m_playerController.InteractionTarget == this)
	{
	    m_uiInterface.ShowInteractPrompt();
	    m_uiInterface.SetInteractMessage("Close");
	}

	m_state = DoorState.Open;
    }

    public ComponentStorage Save(SavePass savePass)
    {
        // The open or closed state is not part of the saved data.
        return new LockedDoorSaveData
        {
	    savePass = savePass,
            isLocked = m_isLocked,
        };
    }

    public void Load(ComponentStorage storage)
    {
        // The storage must be a LockedDoorSaveData; any other type throws InvalidCastException.
        LockedDoorSaveData saveData = (LockedDoorSaveData)storage;
        m_isLocked = saveData.isLocked;
    }
}
