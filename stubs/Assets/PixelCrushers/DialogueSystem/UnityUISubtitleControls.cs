// Stand-in for the Dialogue System's UnityUISubtitleControls: the panel that shows a line.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace PixelCrushers.DialogueSystem
{
    /// <summary>
    /// A subtitle panel with the speaker's name and the line.
    /// </summary>
    [Serializable]
    public class UnityUISubtitleControls
    {
        public GameObject panel;
        public Text portraitName;
        public Text line;

        public void SetActive(bool value)
        {
            if (panel != null)
                panel.SetActive(value);
        }

        internal void ShowSubtitle(Subtitle subtitle)
        {
            SetActive(true);
            if (portraitName != null)
                portraitName.text = subtitle.speakerInfo.Name;
            if (line != null)
                line.text = subtitle.formattedText.text;
        }
    }
}
