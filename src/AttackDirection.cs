/// <summary>
/// Where a hit comes from, seen from the defender. Blocking works against Front and Flank only.
/// </summary>
// Back is a guess: callers name only Front and Flank.
public enum AttackDirection
{
    Front,
    Flank,
    Back
}
