/// <summary>
/// TEMPORARY until Buff.cs joins the build with the player (issue 4): Character and RPGUtils name
/// Buff, but Buff.cs needs Skill, SkillDatabase and the player. This holds only the two members
/// they call; delete this file when Buff.cs comes off the exclusion list.
/// </summary>
public abstract class Buff
{
    public abstract void Apply(CharacterStats characterStats);
    public abstract void Remove(CharacterStats characterStats);
}
