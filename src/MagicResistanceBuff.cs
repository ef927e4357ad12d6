/*
 * Raises the character's magic resistance by a fixed amount while active. Apply adds and Remove
 * subtracts, so several such buffs stack by addition. ProtectionBuff inherits this behaviour.
 */
using UnityEngine;

using ProtoBuf;

/// <summary>
/// Tag 10 is read within this type's own message and does not clash with Buff's tags. It must stay
/// the same to load saved ProtectionBuff data.
/// </summary>
[System.Serializable]
[ProtoContract()]
[ProtoInclude(10, typeof(ProtectionBuff))]
public class MagicResistanceBuff : Buff {
    #region Protected Variables

    [ProtoMember(1)] int m_magicResistance;

    #endregion

    #region Properties

    public int MagicResistance {
        get { return m_magicResistance; }
        set { m_magicResistance = value; }
    }

    #endregion

    #region Constructors

    public MagicResistanceBuff() { }

    public MagicResistanceBuff(Skill skill) : base(skill) { }

    public MagicResistanceBuff(Skill skill, float duration) : base(skill, duration) { }

    public MagicResistanceBuff(UsableItem item) : base(item) { }

    public MagicResistanceBuff(UsableItem item, float duration) : base(item, duration) { }

    #endregion

    #region Implementation

    public override void Apply(CharacterStats characterStats) {
        characterStats.MagicResistance += m_magicResistance;
    }

    /// <summary>
    /// Subtracts the current value. If MagicResistance changes between Apply and Remove, the
    /// difference stays on the stats.
    /// </summary>
    public override void Remove(CharacterStats characterStats) {
        characterStats.MagicResistance -= m_magicResistance;
    }
    #endregion
}
