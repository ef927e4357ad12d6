// Stand-in for the Android billing plugin's GoogleProductTemplate: the store's details of one product.
/// <summary>
/// A product the store has details for; the game only hands the list on.
/// </summary>
public class GoogleProductTemplate
{
}
