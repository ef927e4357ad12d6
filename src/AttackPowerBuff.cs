/*
 * Adds a fixed AttackPower bonus on Apply and subtracts it on Remove, and is the protobuf base for
 * BraveBuff (subtype 10) and CourageBuff (subtype 20). Constructors only pass the skill or item
 * source and an optional duration to Buff.
 */
using ProtoBuf;
using UnityEngine;

/// <summary>
/// 攻撃力向上バフ
/// </summary>
[System.Serializable]
[ProtoContract]
[ProtoInclude(10, typeof(BraveBuff))]
[ProtoInclude(20, typeof(CourageBuff))]
public class AttackPowerBuff : Buff
{
    // Private fields
    [ProtoMember(1)]
    private int m_attackPower;

    //COnstructor
    public AttackPowerBuff()
    {
    }

    public AttackPowerBuff(Skill skill)
        : base(skill)
    {
    }

    public AttackPowerBuff(Skill skill, float duration)
        : base(skill, duration)
    {
    }

    public AttackPowerBuff(UsableItem item)
        : base(item)
    {
    }

    public AttackPowerBuff(UsableItem item, float duration)
        : base(item, duration)
    {
    }

    /// <summary>
    ///     攻撃力上昇量
    /// </summary>
    public int AttackPower
    {
        get { return m_attackPower; }
        set { m_attackPower = value; }
    }

    /// <summary>
    /// バフ適用前処理
    /// </summary>
    public override void Apply(CharacterStats characterStats)
    {
        characterStats.AttackPower += m_attackPower;
    }

    /// <summary>
    /// バフ除去前処理
    /// </summary>
    public override void Remove(CharacterStats characterStats)
    {
        // Uses the current value, so Apply and Remove must pair with AttackPower unchanged;
        // applying 10, then setting 4 before Remove, leaves a net +6.
        characterStats.AttackPower -= m_attackPower;
    }
}
