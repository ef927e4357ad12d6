/*
 * Combines four stat bonuses in one buff: attack power, spell power, armor and magic resistance.
 * Apply adds each value and Remove subtracts the same four. For example, AttackPower 10 and Armor
 * 5 on stats of 100 and 50 give 110 and 55, and Remove brings them back. Fields left at 0 have no
 * effect.
 */
using UnityEngine;

using ProtoBuf;

[System.Serializable]
[ProtoContract()]
public class PowerBuff : Buff {
    #region Protected Variables

    /// <summary>
    /// Tags 1–4 belong to this subclass's own message. They must keep their numbers for saved data
    /// to load.
    /// </summary>
    [ProtoMember(1)] int m_attackPower;
    [ProtoMember(2)] int m_spellPower;
    [ProtoMember(3)] int m_armor;
    [ProtoMember(4)] int m_magicResistance;

    #endregion

    #region Properties

    public int AttackPower {
        get { return m_attackPower; }
        set { m_attackPower = value; }
    }

    public int SpellPower {
        get { return m_spellPower; }
        set { m_spellPower = value; }
    }

    public int Armor {
        get { return m_armor; }
        set { m_armor = value; }
    }

    public int MagicResistance {
        get { return m_magicResistance; }
        set { m_magicResistance = value; }
    }

    #endregion

    #region Constructors

    public PowerBuff() { }

    public PowerBuff(Skill skill) : base(skill) { }

    public PowerBuff(Skill skill, float duration) : base(skill, duration) { }

    public PowerBuff(UsableItem item) : base(item) { }

    public PowerBuff(UsableItem item, float duration) : base(item, duration) { }

    #endregion

    #region Implementation
    public override void Apply(CharacterStats characterStats) {
        characterStats.AttackPower += m_attackPower;
        characterStats.SpellPower += m_spellPower;
        characterStats.Armor += m_armor;
        characterStats.MagicResistance += m_magicResistance;
    }

    /// <summary>
    /// Subtracts the current field values. If any of them changes while applied, the difference
    /// stays on the stats.
    /// </summary>
    public override void Remove(CharacterStats characterStats) {
        characterStats.AttackPower -= m_attackPower;
        characterStats.SpellPower -= m_spellPower;
        characterStats.Armor -= m_armor;
        characterStats.MagicResistance -= m_magicResistance;
    }
    #endregion
}
