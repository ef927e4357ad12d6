// Stand-in for the Dialogue System's BarkTrigger: barks the next line of this object's conversation.
using UnityEngine;

namespace PixelCrushers.DialogueSystem
{
    /// <summary>
    /// Barks the named conversation's next line from this object to the user.
    /// </summary>
    public class BarkTrigger : MonoBehaviour
    {
        public string conversation;

        public void OnUse(Transform actor)
        {
            DialogueManager.Bark(conversation, transform, actor);
        }
    }
}
