/*
 * An AttackPowerBuff subtype with no fields or behaviour of its own; each constructor forwards to
 * the matching AttackPowerBuff constructor.
 */
using ProtoBuf;
using UnityEngine;

/// <summary>
/// 勇敢バフ
/// </summary>
[System.Serializable]
[ProtoContract]
public class BraveBuff : AttackPowerBuff
{
    public BraveBuff()
    {
    }

    public BraveBuff(Skill skill)
        : base(skill)
    {
    }

    public BraveBuff(Skill skill, float duration)
        : base(skill, duration)
    {
    }

    public BraveBuff(UsableItem item)
        : base(item)
    {
    }

    public BraveBuff(UsableItem item, float duration)
        : base(item, duration)
    {
    }
}
