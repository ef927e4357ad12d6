/*
 * Drives the World scene's BillingService through Connect, PurchaseProduct and ClearInventory.
 * Ownership is faked by writing purchases straight into the Android inventory's private list. Each
 * call returns a GooglePlayTask that Finish waits out, and results are read from the class
 * unlocks, the cloud "Player.<class>" flags and the gem balance. xUnit makes a new instance for
 * each test, so the constructor zeroes gems every time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Beldavik;
using Beldavik.Saving;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The World scene's billing service against the store stand-in, which answers for an account that
/// has bought nothing.
/// </summary>
public class BillingTests : WorldTest
{
    /// <summary>
    /// Product IDs and gem pack sizes come from this asset, so the tests follow whatever SKUs the
    /// data holds.
    /// </summary>
    readonly OnlineProductID m_ids = Resources.Load<OnlineProductID>("Data/online_product_id");
    readonly BillingService m_billing;
    readonly PlayerController m_player;

    public BillingTests()
    {
        // Gems is static and outlives a test, so it is zeroed before each one.
        CurrencyService.Gems = 0;
        m_billing = UnityEngine.Object.FindObjectOfType<BillingService>();
        m_player = Player;
    }

    /// <summary>Makes the store's account own the products, as a purchase made earlier would.</summary>
    static void Own(params string[] skus)
    {
        // Reflection into the private list; products added here count as bought the next time the
        // service reads the inventory.
        FieldInfo purchases = typeof(AndroidInventory).GetField("m_purchases", BindingFlags.Instance | BindingFlags.NonPublic);
        var list = (List<GooglePurchaseTemplate>)purchases.GetValue(AndroidInAppPurchaseManager.Client.Inventory);
        foreach (string sku in skus)
        {
            list.Add(new GooglePurchaseTemplate { SKU = sku });
        }
    }

    /// <summary>
    /// Every task gets ten frames; one still running after that fails the test.
    /// </summary>
    static GooglePlayTask Finish(GooglePlayTask task)
    {
        Assert.NotNull(task);
        Frames(10);
        Assert.False(task.IsRunning);
        return task;
    }

    /// <summary>
    /// The cloud bool named "Player." plus the class name, read as false when unset.
    /// </summary>
    bool CloudFlag(PlayerClassType type) => SaveSystem.CloudStorage.GetBool("Player." + type, false);

    [Fact]
    public void ConnectingUnpaidUnlocksNothingAndReconnects()
    {
        Assert.True(Finish(m_billing.Connect()).Success);
        Assert.False(m_player.ClassManager.IsRangerUnlocked || m_player.ClassManager.IsMageUnlocked);
        Assert.False(CloudFlag(PlayerClassType.Ranger) || CloudFlag(PlayerClassType.Mage));
        Assert.Equal(0, CurrencyService.Gems);
        Assert.False(m_billing.IsProductPurchased(m_ids.RangerClassID));

        // Connecting again, connected or after a disconnect, finishes at once.
        Assert.True(Finish(m_billing.Connect()).Success);
        // After Disconnect nothing is reported as purchased, and a later Connect still succeeds.
        m_billing.Disconnect();
        Assert.False(m_billing.IsProductPurchased(m_ids.RangerClassID));
        Assert.True(Finish(m_billing.Connect()).Success);
    }

    [Fact]
    public void PurchasesFailWithTheStoresMessageAndUnlockNothing()
    {
        Finish(m_billing.Connect());
        foreach (string sku in new[] { m_ids.MageClassID, m_ids.LargeGemPackID })
        {
            GooglePlayTask purchase = Finish(m_billing.PurchaseProduct(sku));
            Assert.False(purchase.Success);
            // The store's own error text comes back through the task unchanged.
            Assert.Equal("User canceled the purchase.", purchase.Error);
        }
        Assert.False(m_player.ClassManager.IsMageUnlocked);
        Assert.False(CloudFlag(PlayerClassType.Mage));
        Assert.Equal(0, CurrencyService.Gems);
    }

    [Fact]
    public void ConnectingWithOwnedProductsUnlocksClassesAndConsumesGemPacks()
    {
        // These are owned before connecting, so Connect itself processes them.
        Own(m_ids.RangerClassID, m_ids.MageClassID, m_ids.SmallGemPackID, m_ids.LargeGemPackID);
        Assert.True(Finish(m_billing.Connect()).Success);

        Assert.True(m_player.ClassManager.IsRangerUnlocked && m_player.ClassManager.IsMageUnlocked);
        Assert.True(CloudFlag(PlayerClassType.Ranger) && CloudFlag(PlayerClassType.Mage));
        // Gem packs are consumed into gems and no longer count as purchased, while the class
        // products stay owned.
        Assert.Equal(m_ids.SmallGemPackSize + m_ids.LargeGemPackSize, CurrencyService.Gems);
        Assert.True(m_billing.IsProductPurchased(m_ids.MageClassID));
        Assert.False(m_billing.IsProductPurchased(m_ids.SmallGemPackID));

        // The next start reads the unlocks from the cloud flags.
        SceneManager.LoadScene(Scenes.First);
        Frames(5);
        Assert.True(PlayerController.GetInstance().ClassManager.IsRangerUnlocked);
    }

    [Fact]
    public void ClearInventoryConsumesOwnedProducts()
    {
        Finish(m_billing.Connect());
        // These are owned after connecting, so only ClearInventory handles them. It consumes the
        // class product too and credits the medium pack once.
        Own(m_ids.RangerClassID, m_ids.MediumGemPackID);
        Assert.True(Finish(m_billing.ClearInventory()).Success);
        Assert.False(m_billing.IsProductPurchased(m_ids.RangerClassID));
        Assert.False(m_billing.IsProductPurchased(m_ids.MediumGemPackID));
        Assert.Equal(m_ids.MediumGemPackSize, CurrencyService.Gems);
    }
}
