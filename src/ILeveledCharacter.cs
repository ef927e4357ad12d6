/// <summary>
/// A character with a level; the player's classes calculate their stats from it.
/// </summary>
public interface ILeveledCharacter
{
    int Level { get; }
}
