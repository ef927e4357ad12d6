// Stand-in for the Dialogue System's DialogueDebug: which of its messages are logged, and their prefix.
namespace PixelCrushers.DialogueSystem
{
    /// <summary>
    /// Says which Dialogue System messages are logged. Warnings are on and info is off, as at the
    /// Dialogue System's default level.
    /// </summary>
    public static class DialogueDebug
    {
        public const string Prefix = "Dialogue System";

        public static bool LogInfo { get; set; }

        public static bool LogWarnings { get; set; } = true;
    }
}
