using UnityEngine;
using UnityEngine.UI;

namespace Beldavik.UI
{
    /// <summary>
    /// The HUD's list of the quest being followed.
    /// </summary>
    public class UIQuestTracker : MonoBehaviour
    {
        [SerializeField] private Text m_text;

        /// <summary>
        /// Shows the quest with this title.
        /// </summary>
        public void UpdateTracker(string questTitle)
        {
            m_text.text = questTitle;
        }

        /// <summary>
        /// Shows the followed quests again after their state changed.
        /// </summary>
        public void UpdateTracker()
        {
        }
    }
}
