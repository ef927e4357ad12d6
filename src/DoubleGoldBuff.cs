/*
 * Item-only buff that runs for one hour and turns on the Inventory's DoubleGold flag on the
 * player's object. It ignores the CharacterStats argument.
 */
using UnityEngine;
using ProtoBuf;

[System.Serializable]
[ProtoContract()]
public class DoubleGoldBuff : Buff {

    /// <summary>
    /// 3600 seconds, counted through TimeManager.deltaTime in Buff.Update.
    /// </summary>
    const float DURATION = 3600.0f; 

    #region Constructors

    public DoubleGoldBuff() { }

    public DoubleGoldBuff(UsableItem item) : base(item, DURATION) { }

    #endregion

    public override void Apply(CharacterStats characterStats) {
        Inventory inventory = PlayerController.GetGameObject().GetComponent<Inventory>();
        inventory.DoubleGold = true;
    }

    /// <summary>
    /// Sets the flag to false outright, so removing one of two such buffs also clears it.
    /// </summary>
    public override void Remove(CharacterStats characterStats) {
        Inventory inventory = PlayerController.GetGameObject().GetComponent<Inventory>();
        inventory.DoubleGold = false;
    }
}
