/// <summary>
/// An NPC that takes part in the conversations a ConversationBridge starts: it may refuse to
/// talk, and is told when the conversation starts and ends.
/// </summary>
public interface ISpeakingNPC
{
    bool CanStartConversation { get; }

    void OnConversationStart();

    void OnConversationEnd();
}
