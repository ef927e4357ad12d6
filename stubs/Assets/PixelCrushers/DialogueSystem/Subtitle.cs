// Stand-in for the Dialogue System's Subtitle: a line handed to a dialogue or bark UI.
namespace PixelCrushers.DialogueSystem
{
    /// <summary>
    /// A line being shown: its speaker and its text.
    /// </summary>
    public class Subtitle
    {
        public CharacterInfo speakerInfo;
        public FormattedText formattedText;

        public Subtitle(CharacterInfo speakerInfo, FormattedText formattedText)
        {
            this.speakerInfo = speakerInfo;
            this.formattedText = formattedText;
        }
    }
}
