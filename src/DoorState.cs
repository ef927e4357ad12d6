/// <summary>
/// Where a door or gate is in its open and close cycle.
/// </summary>
// The order is a guess.
public enum DoorState
{
    Closed,
    Opening,
    Open,
    Closing
}
