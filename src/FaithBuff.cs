/*
 * SpellPowerBuff subtype with no behaviour of its own; each constructor passes its skill or item
 * and optional duration straight to the base.
 */
using UnityEngine;
using ProtoBuf;

[System.Serializable]
[ProtoContract()]
public class FaithBuff : SpellPowerBuff {
    #region Constructors

    public FaithBuff() { }

    public FaithBuff(Skill skill) : base(skill) { }

    public FaithBuff(Skill skill, float duration) : base(skill, duration) { }

    public FaithBuff(UsableItem item) : base(item) { }

    public FaithBuff(UsableItem item, float duration) : base(item, duration) { }

    #endregion
}
