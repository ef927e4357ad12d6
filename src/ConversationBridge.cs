/*
 * Starts a conversation with an NPC in one of three modes: after the player interacts, as soon as
 * the player enters the trigger collider, or automatically while the actor's FirstTimeTalking
 * field is true and by interaction after that. Starting a conversation passes the player transform
 * to the ConversationTrigger, tells an optional ISpeakingNPC found on the override transform, and
 * hides the player's UI and input. OnConversationEnd undoes those last steps.
 */
using PixelCrushers.DialogueSystem;
using UnityEngine;

[RequireComponent(typeof(ConversationTrigger))]
public class ConversationBridge : MonoBehaviour, ISerializationCallbackReceiver, IIntractableItem
{
    [SerializeField]
    private Transform m_overrideTransform;

    [SerializeField]
    private ConversationTrigger m_conversationTrigger;

    [SerializeField]
    private string m_actorName;

    [SerializeField]
    private ConversationTriggerMode m_interactionMode;

    private PlayerController m_playerController;
    private Beldavik.UI.UIInterface m_uiInterface;
    /// <summary>
    /// Looked up on m_overrideTransform, which falls back to this object, so the NPC component may
    /// sit on an object other than the trigger.
    /// </summary>
    private ISpeakingNPC m_speakingNPC;

    private void Start()
    {
        m_playerController = PlayerController.GetInstance();
        m_uiInterface = Beldavik.UI.UIInterface.Instance;

        if (m_conversationTrigger == null)
            m_conversationTrigger = GetComponent<ConversationTrigger>();

        if (m_overrideTransform == null)
            m_overrideTransform = transform;

        m_speakingNPC = m_overrideTransform.GetComponent<ISpeakingNPC>();
    }

    public void Interact()
    {
        StartConversation();
    }

    private void StartConversation()
    {
        if (m_conversationTrigger != null)
        {
            m_conversationTrigger.OnUse(m_playerController.transform);

            if (m_speakingNPC != null)
                m_speakingNPC.OnConversationStart();

            // The player's UI and control stay off until OnConversationEnd runs; nothing in this
            // method restores them.
            m_playerController.UI.SetActive(false);
            m_playerController.SetControllable(false);
        }
    }

    public void OnConversationEnd(Transform actor)
    {
        if (m_speakingNPC != null)
            m_speakingNPC.OnConversationEnd();

        m_playerController.UI.SetActive(true);
        m_playerController.SetControllable(true);
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player" && m_playerController.CanInteract)
        {
            // A speaking NPC can block every mode through CanStartConversation; with no such
            // component, each entry goes ahead.
            if (m_speakingNPC == null || m_speakingNPC.CanStartConversation)
            {
                if (m_interactionMode == ConversationTriggerMode.OnInteract)
                {
                    if (m_playerController.RegisterInteractionTarget(this))
                    {
                        m_uiInterface.ShowInteractPrompt();
                        m_uiInterface.SetInteractMessage("Talk");
                    }
                }
                else if (m_interactionMode == ConversationTriggerMode.OnTrigger)
                {
                    // This mode registers no interaction target, so OnTriggerExit has nothing to
                    // undo for it.
                    StartConversation();
                }
                else if (m_interactionMode == ConversationTriggerMode.AutoTriggerFirstTime)
                {
                    // The field is read again on each entry, so once it is false the same collider
                    // switches to the prompt path.
                    bool isFirstTimeTalking = DialogueLua.GetActorField(m_actorName, "FirstTimeTalking").AsBool;

                    if (isFirstTimeTalking)
                    {
                        StartConversation();
                    }
                    else
                    {
                        if (m_playerController.RegisterInteractionTarget(this))
                        {
                            m_uiInterface.ShowInteractPrompt();
                            m_uiInterface.SetInteractMessage("Talk");
                        }
                    }
                }
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.tag == "Player")
        {
            if (m_interactionMode == ConversationTriggerMode.OnInteract)
            {
                if (m_playerController.UnregisterInteractionTarget(this))
                {
                    m_uiInterface.HideInteractPrompt();
                }
            }
            else if (m_interactionMode == ConversationTriggerMode.AutoTriggerFirstTime)
            {
                // Read again on exit because only the not-first-time path registered this object,
                // so only then is there a target to remove.
                bool isFirstTimeTalking = DialogueLua.GetActorField(m_actorName, "FirstTimeTalking").AsBool;

                if (!isFirstTimeTalking && m_playerController.UnregisterInteractionTarget(this))
                {
                    m_uiInterface.HideInteractPrompt();
                }
            }
        }
    }

    #region Serialization Callbacks Methods

    public void OnAfterDeserialize()
    {
    }

    public void OnBeforeSerialize()
    {
        // Stores the sibling ConversationTrigger in the serialized field; RequireComponent ensures
        // one exists.
        if (m_conversationTrigger == null)
            m_conversationTrigger = GetComponent<ConversationTrigger>();
    }

    #endregion
}
