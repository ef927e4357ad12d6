// Stand-in for the Android billing plugin's GoogleProductTemplate: the store's details of one product.
/// <summary>
/// A product the store has details for, by its id.
/// </summary>
public class GoogleProductTemplate
{
    public string SKU;
}
