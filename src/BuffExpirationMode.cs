/// <summary>
/// External buffs last until Expire is called; Duration buffs end when their time is up.
/// </summary>
public enum BuffExpirationMode
{
    External,
    Duration
}
