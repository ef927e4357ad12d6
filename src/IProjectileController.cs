/// <summary>
/// Moves a pooled projectile: armed when fired, reset when taken from the pool again, stopped
/// when it expires.
/// </summary>
public interface IProjectileController
{
    void SetAttacker(Character attacker);
    void OnFired();
    void OnRestored();
    void OnExpired();
}
