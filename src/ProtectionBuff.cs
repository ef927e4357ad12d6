/*
 * MagicResistanceBuff subtype with no behaviour of its own; each constructor passes its skill or
 * item and optional duration straight to the base.
 */
using UnityEngine;
using ProtoBuf;

[System.Serializable]
[ProtoContract()]
public class ProtectionBuff : MagicResistanceBuff {
    #region Constructors

    public ProtectionBuff() { }

    public ProtectionBuff(Skill skill) : base(skill) { }

    public ProtectionBuff(Skill skill, float duration) : base(skill, duration) { }

    public ProtectionBuff(UsableItem item) : base(item) { }

    public ProtectionBuff(UsableItem item, float duration) : base(item, duration) { }

    #endregion
}
