/*
 * ArmorBuff subtype with no behaviour of its own; each constructor passes its skill or item and
 * optional duration straight to the base.
 */
using UnityEngine;
using ProtoBuf;

[System.Serializable]
[ProtoContract()]
public class DefenceBuff : ArmorBuff {
    #region Constructors

    public DefenceBuff() { }

    public DefenceBuff(Skill skill) : base(skill) { }

    public DefenceBuff(Skill skill, float duration) : base(skill, duration) { }

    public DefenceBuff(UsableItem item) : base(item) { }

    public DefenceBuff(UsableItem item, float duration) : base(item, duration) { }

    #endregion
}
