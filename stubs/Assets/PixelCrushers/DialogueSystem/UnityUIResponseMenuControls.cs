// Stand-in for the Dialogue System's UnityUIResponseMenuControls: the response menu panel.
using System;
using UnityEngine;

namespace PixelCrushers.DialogueSystem
{
    /// <summary>
    /// The response menu panel. Conversations here play their lines in order, so it only hides.
    /// </summary>
    [Serializable]
    public class UnityUIResponseMenuControls
    {
        public GameObject panel;

        public void SetActive(bool value)
        {
            if (panel != null)
                panel.SetActive(value);
        }
    }
}
