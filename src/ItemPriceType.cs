/// <summary>
/// The currency an item is offered for online.
/// </summary>
// The values are a plain guess: no caller names one.
public enum ItemPriceType
{
    Gold,
    Gems
}
