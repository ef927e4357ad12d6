/// <summary>
/// When a ConversationBridge starts its conversation: when the player interacts, on contact, or
/// on contact only the first time (then on interact).
/// </summary>
public enum ConversationTriggerMode
{
    // Order guessed: interact first, as it is the usual mode.
    OnInteract,
    OnTrigger,
    AutoTriggerFirstTime
}
