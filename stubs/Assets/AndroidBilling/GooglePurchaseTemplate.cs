// Stand-in for the Android billing plugin's GooglePurchaseTemplate: one purchase the account owns.
/// <summary>
/// A purchase of a product, by the product's id.
/// </summary>
public class GooglePurchaseTemplate
{
    public string SKU;
}
