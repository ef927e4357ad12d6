/*
 * Raises a character's Armor stat by a fixed amount on Apply and lowers it by the same amount on
 * Remove. Constructors only pass the source skill or item and an optional duration to Buff; the
 * amount is set through Armor.
 */
using ProtoBuf;
using UnityEngine;

/// <summary>
/// 防具バフ
/// </summary>
[System.Serializable]
[ProtoContract]
[ProtoInclude(10, typeof(DefenceBuff))]
public class ArmorBuff : Buff
{
    // Private fields
    [ProtoMember(1)]
    private int m_armor;

    public ArmorBuff()
    {
    }

    public ArmorBuff(Skill skill)
        : base(skill)
    {
    }

    public ArmorBuff(Skill skill, float duration)
        : base(skill, duration)
    {
    }

    public ArmorBuff(UsableItem item)
        : base(item)
    {
    }

    public ArmorBuff(UsableItem item, float duration)
        : base(item, duration)
    {
    }

    // Amor
    public int Armor
    {
        get { return m_armor; }
        set { m_armor = value; }
    }

    /// <summary>
    /// バフ適用前処理
    /// </summary>
    /// <param name="characterStats">キャラクターステータス</param>
    public override void Apply(CharacterStats characterStats)
    {
        characterStats.Armor += m_armor;
    }

    /// <summary>
    /// バフ除去前処理
    /// </summary>
    /// <param name="characterStats">キャラクターステータス</param>
    public override void Remove(CharacterStats characterStats)
    {
        // Subtracts the current m_armor, so changing Armor between Apply and Remove leaves the
        // stat off by the difference.
        characterStats.Armor -= m_armor;
    }
}
