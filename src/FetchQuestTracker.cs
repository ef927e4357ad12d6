using ProtoBuf;

/// <summary>
/// One fetch quest being tracked. Nothing in the game reads or sets its progress yet, so it holds
/// no fields.
/// </summary>
[System.Serializable][ProtoContract]
public class FetchQuestTracker
{
}
