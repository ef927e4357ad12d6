/*
 * Raises the character's damage multiplier by a fixed amount while active. Apply adds and Remove
 * subtracts, so buffs stack by addition: two buffs of 0.5 raise the multiplier by 1.0.
 */
using UnityEngine;

using ProtoBuf;

[System.Serializable]
[ProtoContract()]
public class DamageMultiplierBuff : Buff {

    #region Protected Variables

    /// <summary>
    /// Tag 1 here belongs to this subclass's own message, so it does not clash with Buff's tag 1.
    /// </summary>
    [ProtoMember(1)] float m_damageMultiplier;

    #endregion

    #region Properties

    public float DamageMultiplier {
        get { return m_damageMultiplier; }
        set { m_damageMultiplier = value; }
    }

    #endregion

    #region Constructors

    public DamageMultiplierBuff() { }

    public DamageMultiplierBuff(Skill skill) : base(skill) { }

    public DamageMultiplierBuff(Skill skill, float duration) : base(skill, duration) { }

    public DamageMultiplierBuff(UsableItem item) : base(item) { }

    public DamageMultiplierBuff(UsableItem item, float duration) : base(item, duration) { }

    #endregion

    #region Implementation
    public override void Apply(CharacterStats characterStats) {
        characterStats.DamageMultiplier += m_damageMultiplier;
    }

    /// <summary>
    /// Subtracts the current value. If DamageMultiplier changes between Apply and Remove, the
    /// difference stays on the stats.
    /// </summary>
    public override void Remove(CharacterStats characterStats) {
        characterStats.DamageMultiplier -= m_damageMultiplier;
    }
    #endregion
}
