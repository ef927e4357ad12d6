// Stand-in for the Dialogue System's ChatMapperProject: a dialogue project as XML.
namespace PixelCrushers.DialogueSystem.ChatMapper
{
    /// <summary>
    /// A dialogue project kept as an XML file; nothing in the game reads what it holds.
    /// </summary>
    public class ChatMapperProject
    {
    }
}
