using System;

public static class EnumExtensions
{
    /// <summary>
    /// True when every bit of flag is set in value, e.g. (Sword | Bow).Has(Bow). A flag of 0 is
    /// always had.
    /// </summary>
    public static bool Has<T>(this T value, T flag) where T : struct, Enum
    {
        long bits = Convert.ToInt64(flag);
        return (Convert.ToInt64(value) & bits) == bits;
    }
}
