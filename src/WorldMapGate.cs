/*
 * Interactable gate that opens only once unlocked by a key flag in cloud storage, and saves
 * whether it is locked. Interact moves Closed to Opening, unlocking first if the key is held, and
 * Open to Closing; OnDoorOpened and OnDoorClosed complete those transitions. Trigger enter and
 * exit register the gate as the player's interaction target and show a prompt matching its state.
 */
using UnityEngine;
using Beldavik.UI;
using Beldavik.Saving;

public class WorldMapGate : MonoBehaviour, IIntractableItem, ISavableComponent
{
    [SerializeField] private string m_keyID;

    [Header("Animator")]
    [SerializeField] private Animator m_animator;

    [SerializeField] private string m_openParameter = "Open";
    [SerializeField] private string m_closeParameter = "Close";

    private PlayerController m_playerController;
    private UIInterface m_uiInterface;

    private DoorState m_state;
    private bool m_isLocked;

    private void Awake()
    {
        m_state = DoorState.Closed;
        // Starts closed and locked every time; Load replaces only the lock flag, so the open or
        // closed state is never restored from a save.
        m_isLocked = true;
    }

    private void Start()
    {
        m_playerController = PlayerController.GetInstance();
        m_uiInterface = UIInterface.Instance;
    }

    public void Interact()
    {
        // Nothing happens while Opening or Closing, so repeated presses cannot restart an
        // animation mid-transition.
        if(m_state == DoorState.Open)
        {
            m_animator.SetTrigger(m_closeParameter);
            m_uiInterface.HideInteractPrompt();
            m_state = DoorState.Closing;
        }
        else if (m_state == DoorState.Closed)
        {
            // Once the key check passes the lock stays cleared for this instance, and Save stores
            // that.
            if (m_isLocked && DoesPlayerHaveTheKey())
            {
                m_isLocked = false;
            }

            if (m_isLocked == false)
            {
                m_animator.SetTrigger(m_openParameter);
                m_uiInterface.HideInteractPrompt();
                m_state = DoorState.Opening;
            }
        }
    }

    private bool DoesPlayerHaveTheKey()
    {
        // The key is a cloud bool named by m_keyID; an unset key counts as absent.
        return SaveSystem.CloudStorage.GetBool(m_keyID, false);
    }

    private void OnTriggerEnter(Collider other)
    {
        // The prompt appears only when the player is on foot and RegisterInteractionTarget accepts
        // this gate. During Opening or Closing it shows whatever message was set last.
        if(other.tag == "Player" && m_playerController.IsRiding == false && m_playerController.RegisterInteractionTarget(this))
        {
            m_uiInterface.ShowInteractPrompt();
            if(m_state == DoorState.Open)
            {
                m_uiInterface.SetInteractMessage("Close");
            }
            else if(m_state == DoorState.Closed)
            {
                if(m_isLocked == true)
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

    private void OnTriggerExit(Collider other)
    {
        if (other.tag == "Player" && m_playerController.UnregisterInteractionTarget(this))
        {
            m_uiInterface.HideInteractPrompt();
        }
    }

    public void OnDoorClosed()
    {
        m_state = DoorState.Closed;
        // If the player still targets the gate, the prompt returns offering Open, without checking
        // the lock.
        if (m_playerController.InteractionTarget == this)
        {
            m_uiInterface.ShowInteractPrompt();
            m_uiInterface.SetInteractMessage("Open");
        }
    }

    public void OnDoorOpened()
    {
        m_state = DoorState.Open;
        if (m_playerController.InteractionTarget == this)
        {
            m_uiInterface.ShowInteractPrompt();
            m_uiInterface.SetInteractMessage("Close");
        }
    }

    /// <summary>
    /// Only the lock flag is stored, not whether the gate is open.
    /// </summary>
    public ComponentStorage Save(SavePass savePass)
    {
        LockedDoorSaveData saveData = new LockedDoorSaveData();
        saveData.savePass = savePass;
        saveData.isLocked = m_isLocked;
        return saveData;
    }

    public void Load(ComponentStorage storage)
    {
        // The cast throws InvalidCastException if the storage is some other ComponentStorage type.
        LockedDoorSaveData saveData = (LockedDoorSaveData)storage;
        m_isLocked = saveData.isLocked;
    }
}
