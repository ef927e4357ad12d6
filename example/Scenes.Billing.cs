// The World scene's billing: the store's billing service, as the scene holds it.
using Beldavik;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>The billing service, which the shop and class unlocks call.</summary>
    static void BuildBilling()
    {
        var billing = Inactive("BillingService");
        billing.AddComponent<BillingService>();
        billing.SetActive(true);
    }
}
