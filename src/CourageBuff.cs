/*
 * AttackPowerBuff subtype with no behaviour of its own; each constructor passes its skill or item
 * and optional duration straight to the base.
 */
using UnityEngine;
using ProtoBuf;

[ProtoContract()]
public class CourageBuff: AttackPowerBuff {
    #region Constructors

    public CourageBuff() { }

    public CourageBuff(Skill skill) : base(skill) { }

    public CourageBuff(Skill skill, float duration) : base(skill, duration) { }

    public CourageBuff(UsableItem item) : base(item) { }

    public CourageBuff(UsableItem item, float duration) : base(item, duration) { }

    #endregion
}
