using System.Collections.Generic;
using PixelCrushers.DialogueSystem;
using UnityEngine;
using UnityEngine.UI;

namespace Beldavik.UI
{
    /// <summary>
    /// The HUD's list of the quests being followed: each active quest of the dialogue data whose
    /// tracking is on, its name and then its description.
    /// </summary>
    public class UIQuestTracker : MonoBehaviour
    {
        [SerializeField] private Text m_text;

        private void Start()
        {
            UpdateTracker();
        }

        /// <summary>
        /// Shows the quest with this title again after its state changed; the list is read again.
        /// </summary>
        public void UpdateTracker(string questTitle)
        {
            UpdateTracker();
        }

        /// <summary>
        /// Shows the followed quests again after their state changed.
        /// </summary>
        public void UpdateTracker()
        {
            var lines = new List<string>();
            foreach (string quest in QuestLog.GetAllQuests())
            {
                if (QuestLog.IsQuestTrackingEnabled(quest))
                {
                    lines.Add(quest);
                    lines.Add(QuestLog.GetQuestDescription(quest));
                }
            }
            m_text.text = string.Join("\n", lines);
        }
    }
}
