// Stand-in for the Dialogue System's ConversationTrigger: starts this object's conversation.
using UnityEngine;

namespace PixelCrushers.DialogueSystem
{
    /// <summary>
    /// Starts the named conversation between the user (the actor) and this object (the conversant).
    /// </summary>
    public class ConversationTrigger : MonoBehaviour
    {
        public string conversation;

        public void OnUse(Transform actor)
        {
            DialogueManager.StartConversation(conversation, actor, transform);
        }
    }
}
