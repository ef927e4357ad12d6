using UnityEngine;
using UnityEngine.UI;

namespace Beldavik.UI
{
    /// <summary>
    /// One line of the character stats on the inventory screen: a label and the value of the stat
    /// for the class shown.
    /// </summary>
    public class UIInventoryStatField : MonoBehaviour
    {
        [SerializeField] private Text m_text;

        private CharacterStatID m_statID;
        private string m_label;

        public void Initialize(CharacterStatID statID, string label)
        {
            m_statID = statID;
            m_label = label;
        }

        /// <summary>
        /// The stat is the class's stat of the same name.
        /// </summary>
        public void OnPlayerClassChanged(PlayerClass playerClass)
        {
            object value = playerClass.Stats.GetType().GetProperty(m_statID.ToString()).GetValue(playerClass.Stats);
            m_text.text = string.Format("{0}: {1}", m_label, value);
        }
    }
}
