/// <summary>
/// Something the player can use with the interact button while it is the player's interaction
/// target.
/// </summary>
public interface IIntractableItem
{
    void Interact();
}
