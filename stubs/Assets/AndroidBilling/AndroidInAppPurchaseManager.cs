// Stand-in for the Android billing plugin's AndroidInAppPurchaseManager: the client of the store's billing service.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Talks to the store for an account that has bought nothing. Every request is answered in the
/// client's next Update through its Action* event: connecting and reading product details succeed, a
/// purchase is cancelled by the user (or refused when the product is already owned), and only an
/// owned product can be consumed, which removes it from the inventory.
/// </summary>
public class AndroidInAppPurchaseManager : MonoBehaviour
{
    private static AndroidInAppPurchaseManager s_client;

    public static event Action<BillingResult> ActionBillingSetupFinished;
    public static event Action<BillingResult> ActionRetrieveProducsFinished;
    public static event Action<BillingResult> ActionProductPurchased;
    public static event Action<BillingResult> ActionProductConsumed;

    private readonly AndroidInventory m_inventory = new AndroidInventory();
    private readonly List<Action> m_answers = new List<Action>();
    private bool m_isConnected;

    /// <summary>
    /// The one client, made on first use and kept across scenes.
    /// </summary>
    public static AndroidInAppPurchaseManager Client
    {
        get
        {
            if (s_client == null)
            {
                var go = new GameObject("AndroidInAppPurchaseManager");
                DontDestroyOnLoad(go);
                s_client = go.AddComponent<AndroidInAppPurchaseManager>();
            }
            return s_client;
        }
    }

    public AndroidInventory Inventory
    {
        get { return m_inventory; }
    }

    public void Connect()
    {
        m_isConnected = true;
        Answer(() => ActionBillingSetupFinished, new BillingResult(BillingResponseCodes.OK, "Billing setup finished.", null));
    }

    /// <summary>
    /// Answers that the details were read. The store here lists no products, so the inventory's
    /// Products stay as they are.
    /// </summary>
    public void RetrieveProducDetails()
    {
        if (!m_isConnected)
        {
            Answer(() => ActionRetrieveProducsFinished, NotConnected());
            return;
        }
        Answer(() => ActionRetrieveProducsFinished, new BillingResult(BillingResponseCodes.OK, "Product details retrieved.", null));
    }

    public void Purchase(string sku)
    {
        if (!m_isConnected)
        {
            Answer(() => ActionProductPurchased, NotConnected());
        }
        else if (m_inventory.IsProductPurchased(sku))
        {
            Answer(() => ActionProductPurchased, new BillingResult(BillingResponseCodes.ITEM_ALREADY_OWNED, "Item already owned.", null));
        }
        else
        {
            Answer(() => ActionProductPurchased, new BillingResult(BillingResponseCodes.USER_CANCELED, "User canceled the purchase.", null));
        }
    }

    public void Consume(string sku)
    {
        GooglePurchaseTemplate purchase = m_inventory.GetPurchase(sku);
        if (!m_isConnected)
        {
            Answer(() => ActionProductConsumed, NotConnected());
        }
        else if (purchase == null)
        {
            Answer(() => ActionProductConsumed, new BillingResult(BillingResponseCodes.ITEM_NOT_OWNED, "Item not owned.", null));
        }
        else
        {
            m_inventory.RemovePurchase(purchase);
            Answer(() => ActionProductConsumed, new BillingResult(BillingResponseCodes.OK, "Item consumed.", purchase));
        }
    }

    private static BillingResult NotConnected()
    {
        return new BillingResult(BillingResponseCodes.SERVICE_UNAVAILABLE, "Billing service is not connected.", null);
    }

    /// <summary>
    /// Raises the event with the result in the next Update, as the store answers asynchronously.
    /// The event is read then, so handlers added after the request still get the answer.
    /// </summary>
    private void Answer(Func<Action<BillingResult>> handlers, BillingResult result)
    {
        m_answers.Add(() =>
        {
            Action<BillingResult> handler = handlers();
            if (handler != null)
            {
                handler(result);
            }
        });
    }

    private void Update()
    {
        Action[] answers = m_answers.ToArray();
        m_answers.Clear();
        foreach (Action answer in answers)
        {
            answer();
        }
    }
}
