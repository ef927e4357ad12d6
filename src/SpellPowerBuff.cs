/*
 * Raises the character's spell power by a fixed amount while active. Apply adds and Remove
 * subtracts, so several such buffs stack by addition. FaithBuff inherits this behaviour.
 */
using UnityEngine;

using ProtoBuf;

[System.Serializable]
[ProtoContract()]
[ProtoInclude(10, typeof(FaithBuff))]
public class SpellPowerBuff : Buff {
    #region Protected Variables

    [ProtoMember(1)] int m_spellPower;

    #endregion

    #region Properties

    public int SpellPower {
        get { return m_spellPower; }
        set { m_spellPower = value; }
    }

    #endregion

    #region Constructors

    public SpellPowerBuff() { }

    public SpellPowerBuff(Skill skill) : base(skill) { }

    public SpellPowerBuff(Skill skill, float duration) : base(skill, duration) { }

    public SpellPowerBuff(UsableItem item) : base(item) { }

    public SpellPowerBuff(UsableItem item, float duration) : base(item, duration) { }

    #endregion

    #region Implementation

    public override void Apply(CharacterStats characterStats) {
        characterStats.SpellPower += m_spellPower;
    }

    /// <summary>
    /// Subtracts the current value. If SpellPower changes between Apply and Remove, the difference
    /// stays on the stats.
    /// </summary>
    public override void Remove(CharacterStats characterStats) {
        characterStats.SpellPower -= m_spellPower;
    }
    #endregion
}
