/*
 * Lets the player set off a one-off bark from a nearby object. Entering the trigger collider
 * registers this object with the player controller and shows a "Talk" prompt. Interact fires the
 * BarkTrigger toward the player, and leaving the collider unregisters the object and hides the
 * prompt. A flag blocks repeat barks until OnBarkEnd clears it.
 */
using PixelCrushers.DialogueSystem;
using UnityEngine;

[RequireComponent(typeof(BarkTrigger))]
public class BarkBridge : MonoBehaviour, ISerializationCallbackReceiver, IIntractableItem
{
    [SerializeField]
    private BarkTrigger m_barkTrigger;

    private PlayerController m_playerController;
    private Beldavik.UI.UIInterface m_uiInterface;

    /// <summary>
    /// Set by Interact and cleared only by OnBarkEnd; while it is true, further Interact calls do
    /// nothing.
    /// </summary>
    private bool m_isBarking;

    private void Start()
    {
        m_playerController = PlayerController.GetInstance();
        m_uiInterface = Beldavik.UI.UIInterface.Instance;

        m_isBarking = false;

        if (m_barkTrigger == null)
            m_barkTrigger = GetComponent<BarkTrigger>();
    }

    public void Interact()
    {
        if (m_barkTrigger != null && !m_isBarking)
        {
            m_barkTrigger.OnUse(m_playerController.transform);
            m_isBarking = true;
        }
    }

    public void OnBarkEnd()
    {
        m_isBarking = false;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player" && m_playerController.CanInteract)
        {
            // The prompt appears only when the controller accepts the registration, so a refused
            // registration leaves the UI unchanged.
            if (m_playerController.RegisterInteractionTarget(this))
            {
                m_uiInterface.ShowInteractPrompt();
                m_uiInterface.SetInteractMessage("Talk");
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.tag == "Player")
        {
            // The prompt is hidden only if this object was the registered target, so leaving does
            // not hide a prompt that belongs to another target.
            if (m_playerController.UnregisterInteractionTarget(this))
            {
                m_uiInterface.HideInteractPrompt();
            }
        }
    }

    #region Serialization Callbacks Methods

    public void OnAfterDeserialize()
    {
    }

    public void OnBeforeSerialize()
    {
        if (m_barkTrigger == null)
            m_barkTrigger = GetComponent<BarkTrigger>();
    }

    #endregion
}
