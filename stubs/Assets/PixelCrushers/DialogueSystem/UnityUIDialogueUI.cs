// Stand-in for the Dialogue System's UnityUIDialogueUI: shows a conversation's lines and alerts.
using UnityEngine;
using UnityEngine.UI;

namespace PixelCrushers.DialogueSystem
{
    /// <summary>
    /// The dialogue UI the Dialogue Manager plays conversations through: each line goes to the
    /// subtitle panel, and alerts show for alertDuration seconds.
    /// </summary>
    public class UnityUIDialogueUI : MonoBehaviour
    {
        public UnityUISubtitleControls subtitle;
        public UnityUIResponseMenuControls responseMenu;
        public Text alertText;
        public float alertDuration = 5f;

        public virtual void ShowSubtitle(Subtitle subtitle)
        {
            this.subtitle.ShowSubtitle(subtitle);
        }

        public virtual void HideResponses()
        {
            if (responseMenu != null)
                responseMenu.SetActive(false);
        }

        internal void ShowAlert(string message)
        {
            alertText.text = message;
            alertText.gameObject.SetActive(true);
            CancelInvoke("HideAlert");
            Invoke("HideAlert", alertDuration);
        }

        /// <summary>
        /// Hides the panels when the conversation ends.
        /// </summary>
        internal void Close()
        {
            if (subtitle != null)
                subtitle.SetActive(false);
            HideResponses();
        }

        private void HideAlert()
        {
            alertText.gameObject.SetActive(false);
        }
    }
}
