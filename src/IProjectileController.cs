/// <summary>
/// Moves a fired projectile for the character that fired it.
/// </summary>
public interface IProjectileController
{
    void SetAttacker(Character attacker);
}
