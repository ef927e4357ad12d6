/// <summary>
/// A leveled character that gains experience and levels up.
/// </summary>
public interface ILevelingCharacter : ILeveledCharacter
{
    int NextLevelExperience { get; }
    int PreviousLevelExperience { get; }
    int AttributePointsPerLevel { get; }

    void GainXP(int amount);
}
