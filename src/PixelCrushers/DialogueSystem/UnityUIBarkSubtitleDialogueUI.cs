using DarkTonic.MasterAudio;
using I2.Loc;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using PixelCrushers.LoveHate;

namespace PixelCrushers.DialogueSystem
{
    /// <summary>
    /// A Unity UI dialogue UI that shows subtitles through the speaker's bark UI
    /// instead of the standard subtitle panels.
    /// </summary>
    [AddComponentMenu("Dialogue System/UI/Unity UI/Dialogue/Bark Subtitle Dialogue UI")]
    public class UnityUIBarkSubtitleDialogueUI : UnityUIDialogueUI
    {

        public override void ShowSubtitle(Subtitle subtitle)
        {
            // Looks for the bark UI on the speaker and its children. Without one, the line is only
            // logged and never shown.
            var barkUI = subtitle.speakerInfo.transform.GetComponentInChildren<UnityUIBarkUI>();
            if (barkUI == null)
            {
                Debug.Log("Null bark UI: " + subtitle.formattedText.text);
            }
            else
            {
                barkUI.Bark(subtitle);
            }
            // The response menu is hidden on every subtitle, including when no bark UI was found.
            HideResponses();
        }

    }

}
