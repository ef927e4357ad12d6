/*
 * Turns an NPC and the player to face each other when a conversation starts, and restores both
 * rotations when it ends. The start call records the original rotations and whether the actor is
 * the player. The end call restores using that same flag, so each start must be paired with an
 * end.
 */
using PixelCrushers.DialogueSystem;
using UnityEngine;

public class ConversantsFaceEachOther : MonoBehaviour
{
    public bool dontTurnIfNotPlayer = true;
    public Transform overrideTransform;

    private Transform m_transform;
    private Transform m_listenerTranform;
    private Quaternion m_originalRotation;
    private Quaternion m_originalListenerRotation;
    private bool m_isTalkingToPlayer;

    #region Private Methods

    private void Awake()
    {
        // The override lets the turning happen on another transform, such as a model root, instead
        // of the object holding this component.
        m_transform = overrideTransform != null ? overrideTransform : transform;
    }

    #endregion

    #region Public Methods

    public void OnConversationStart(Transform actor)
    {
        m_isTalkingToPlayer = actor.gameObject == PlayerController.GetGameObject();
        m_listenerTranform = actor;

        // The listener is turned only when it is the player. A non-player actor is never rotated,
        // even when the NPC turns toward it.
        if (m_isTalkingToPlayer)
        {
            m_originalListenerRotation = m_listenerTranform.rotation;
            // Each target point uses the turner's own height, so LookAt only turns the character
            // about the vertical axis and never tilts it.
            m_listenerTranform.LookAt(new Vector3(m_transform.position.x, m_listenerTranform.position.y, m_transform.position.z));
        }

        if (m_isTalkingToPlayer || !dontTurnIfNotPlayer)
        {
            m_originalRotation = m_transform.rotation;
            m_transform.LookAt(new Vector3(m_listenerTranform.position.x, m_transform.position.y, m_listenerTranform.position.z));
        }
    }

    public void OnConversationEnd(Transform actor)
    {
        if (m_isTalkingToPlayer)
        {
            m_listenerTranform.rotation = m_originalListenerRotation;
        }

        if (m_isTalkingToPlayer || !dontTurnIfNotPlayer)
            m_transform.rotation = m_originalRotation;
    }

    #endregion
}
