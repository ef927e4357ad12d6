/// <summary>
/// A weapon part that deals its attacker's damage when it hits.
/// </summary>
public interface IAttackStatus
{
    void SetAttacker(Character attacker);
}
