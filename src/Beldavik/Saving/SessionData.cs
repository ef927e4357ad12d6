using System.Collections.Generic;

namespace Beldavik.Saving
{
    /// <summary>
    /// What was chosen for this session before the game started: the appearance of each class.
    /// </summary>
    public class SessionData
    {
        private Dictionary<PlayerClassType, CustomizationSaveData> m_customizations = new Dictionary<PlayerClassType, CustomizationSaveData>();

        /// <summary>
        /// The appearance chosen for the class, or null for the class's default.
        /// </summary>
        public CustomizationSaveData GetCustomization(PlayerClassType playerClass)
        {
            return m_customizations.TryGetValue(playerClass, out CustomizationSaveData saveData) ? saveData : null;
        }

        /// <summary>
        /// Keeps the appearance chosen for the class; null goes back to the class's default.
        /// </summary>
        public void SetCustomization(PlayerClassType playerClass, CustomizationSaveData saveData)
        {
            m_customizations[playerClass] = saveData;
        }
    }
}
