using UnityEngine;

namespace PixelCrushers.DialogueSystem
{

    /// <summary>
    /// Add this component to an actor to indicate that you want to use different Unity UI controls
    /// when speaking with this actor--for example, a different subtitle panel style or a unique
    /// response menu for a boss or special character. The assigned controls start hidden.
    /// </summary>
    [AddComponentMenu("Dialogue System/UI/Unity UI/Dialogue/Override/Override Unity UI Dialogue Controls")]
    public class OverrideUnityUIDialogueControls : MonoBehaviour
    {

        [Tooltip("Use these controls when playing subtitles through this actor")]
        public UnityUISubtitleControls subtitle;

        [Tooltip("Use these controls when showing subtitle reminders for actor")]
        public UnityUISubtitleControls subtitleReminder;

        [Tooltip("Use these controls when showing a response menu involving this actor")]
        public UnityUIResponseMenuControls responseMenu;

        /// <summary>
        /// Each assigned control set is hidden at start so none shows until a conversation uses it.
        /// Unassigned fields are skipped. Overrides should call this base method to keep the
        /// controls hidden.
        /// </summary>
        public virtual void Start()
        {
            if (subtitle != null) subtitle.SetActive(false);
            if (subtitleReminder != null) subtitleReminder.SetActive(false);
            if (responseMenu != null) responseMenu.SetActive(false);
        }

    }

}
