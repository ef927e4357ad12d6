// Stand-in for the Android billing plugin's AndroidInventory: the account's product details and purchases.
using System.Collections.Generic;

/// <summary>
/// What the store told about the account: the details of the products and the purchases it owns.
/// A new account owns nothing.
/// </summary>
public class AndroidInventory
{
    private readonly List<GoogleProductTemplate> m_products = new List<GoogleProductTemplate>();
    private readonly List<GooglePurchaseTemplate> m_purchases = new List<GooglePurchaseTemplate>();

    public List<GoogleProductTemplate> Products
    {
        get { return m_products; }
    }

    public bool IsProductPurchased(string sku)
    {
        return GetPurchase(sku) != null;
    }

    internal GooglePurchaseTemplate GetPurchase(string sku)
    {
        foreach (GooglePurchaseTemplate purchase in m_purchases)
        {
            if (purchase.SKU == sku)
            {
                return purchase;
            }
        }
        return null;
    }

    internal void RemovePurchase(GooglePurchaseTemplate purchase)
    {
        m_purchases.Remove(purchase);
    }
}
