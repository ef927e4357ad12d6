/// <summary>
/// The player's gems, bought with real money and spent in the gem shop.
/// </summary>
public static class CurrencyService
{
    public static int Gems { get; set; }
}
