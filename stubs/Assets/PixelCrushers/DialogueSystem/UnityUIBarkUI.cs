// Stand-in for the Dialogue System's UnityUIBarkUI: shows a bark over a character.
using UnityEngine;
using UnityEngine.UI;

namespace PixelCrushers.DialogueSystem
{
    /// <summary>
    /// Shows a barked line in barkText for duration seconds.
    /// </summary>
    public class UnityUIBarkUI : MonoBehaviour
    {
        public Text barkText;
        public float duration = 4f;

        public void Bark(Subtitle subtitle)
        {
            barkText.text = subtitle.formattedText.text;
            barkText.gameObject.SetActive(true);
            CancelInvoke("Hide");
            Invoke("Hide", duration);
        }

        private void Hide()
        {
            barkText.gameObject.SetActive(false);
        }
    }
}
