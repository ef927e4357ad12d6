/*
 * Raises the character's LifeOnHit stat while active. After each hit that goes through
 * Character.TakeDamage, the attacker is healed by that stat.
 */
using UnityEngine;

using ProtoBuf;

[System.Serializable]
[ProtoContract()]
public class LifeAndDeathBuff : Buff {
    #region Protected Variables

    /// <summary>
    /// Added in Apply and subtracted in Remove. It should not change while the buff is applied, or
    /// the difference stays on the stats.
    /// </summary>
    [ProtoMember(1)] int m_lifeOnHit;

    #endregion

    #region Properties

    public int LifeOnHit {
        get { return m_lifeOnHit; }
        set { m_lifeOnHit = value; }
    }

    #endregion

    #region Constructors

    public LifeAndDeathBuff() { }

    public LifeAndDeathBuff(Skill skill) : base(skill) { }

    public LifeAndDeathBuff(Skill skill, float duration) : base(skill, duration) { }

    public LifeAndDeathBuff(UsableItem item) : base(item) { }

    public LifeAndDeathBuff(UsableItem item, float duration) : base(item, duration) { }

    #endregion

    #region Implementation

    public override void Apply(CharacterStats characterStats) {
        characterStats.LifeOnHit += m_lifeOnHit;
    }

    public override void Remove(CharacterStats characterStats) {
        characterStats.LifeOnHit -= m_lifeOnHit;
    }
    #endregion
}
