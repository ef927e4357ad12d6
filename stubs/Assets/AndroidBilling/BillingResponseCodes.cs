// Stand-in for the Android billing plugin's BillingResponseCodes: the store's response codes and their names.
/// <summary>
/// The response codes of the store's billing service (the store's own numbering).
/// </summary>
public static class BillingResponseCodes
{
    internal const int OK = 0;
    internal const int USER_CANCELED = 1;
    internal const int SERVICE_UNAVAILABLE = 2;
    internal const int ITEM_ALREADY_OWNED = 7;
    internal const int ITEM_NOT_OWNED = 8;

    /// <summary>
    /// The code's name, e.g. "USER_CANCELED (1)".
    /// </summary>
    public static string Print(int response)
    {
        string name;
        switch (response)
        {
            case OK: name = "OK"; break;
            case USER_CANCELED: name = "USER_CANCELED"; break;
            case SERVICE_UNAVAILABLE: name = "SERVICE_UNAVAILABLE"; break;
            case ITEM_ALREADY_OWNED: name = "ITEM_ALREADY_OWNED"; break;
            case ITEM_NOT_OWNED: name = "ITEM_NOT_OWNED"; break;
            default: name = "UNKNOWN"; break;
        }
        return name + " (" + response + ")";
    }
}
