/*
 * Item-only buff that runs for one hour and turns on the DoubleXP flag of the PlayerCharacter on
 * the player's object. It ignores the CharacterStats argument.
 */
using UnityEngine;

using ProtoBuf;

[System.Serializable]
[ProtoContract()]
public class DoubleXPBuff : Buff {

    /// <summary>
    /// 3600 seconds, counted through TimeManager.deltaTime in Buff.Update.
    /// </summary>
    const float DURATION = 3600.0f;

    #region Constructors

    public DoubleXPBuff() { }

    public DoubleXPBuff(UsableItem item) : base(item, DURATION) { }

    #endregion

    public override void Apply(CharacterStats characterStats) {
        PlayerCharacter pc = PlayerController.GetGameObject().GetComponent<PlayerCharacter>();
        pc.DoubleXP = true;
    }

    /// <summary>
    /// Sets the flag to false outright, so removing one of two such buffs also clears it.
    /// </summary>
    public override void Remove(CharacterStats characterStats) {
        PlayerCharacter pc = PlayerController.GetGameObject().GetComponent<PlayerCharacter>();
        pc.DoubleXP = false;
    }
}
