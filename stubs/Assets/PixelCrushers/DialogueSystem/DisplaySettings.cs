// Stand-in for the Dialogue System's DisplaySettings: the dialogue UI and the input settings.
using System;

namespace PixelCrushers.DialogueSystem
{
    /// <summary>
    /// How the Dialogue Manager shows conversations: the dialogue UI, and the input settings.
    /// </summary>
    [Serializable]
    public class DisplaySettings
    {
        /// <summary>
        /// responseTimeout: seconds a response menu waits for a choice (0: no limit).
        /// </summary>
        [Serializable]
        public class InputSettings
        {
            public float responseTimeout;
        }

        public UnityUIDialogueUI dialogueUI;
        public InputSettings inputSettings = new InputSettings();
    }
}
