// Stand-in for the Dialogue System's FormattedText: the text of a line as it is shown.
namespace PixelCrushers.DialogueSystem
{
    /// <summary>
    /// The text of a line as it is shown.
    /// </summary>
    public class FormattedText
    {
        public string text;

        public FormattedText(string text)
        {
            this.text = text;
        }
    }
}
