// Stand-in for the Android billing plugin's BillingResult: the answer to a billing request.
/// <summary>
/// The store's answer to a request: its response code, a message and, for a purchase or a
/// consumption that went through, the purchase.
/// </summary>
public class BillingResult
{
    internal BillingResult(int response, string message, GooglePurchaseTemplate purchase)
    {
        Response = response;
        Message = message;
        Purchase = purchase;
    }

    public int Response { get; private set; }

    public string Message { get; private set; }

    public GooglePurchaseTemplate Purchase { get; private set; }

    public bool IsSuccess
    {
        get { return Response == BillingResponseCodes.OK; }
    }
}
