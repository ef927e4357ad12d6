// The order is a guess; the item data names the values.
public enum UsableType
{
    Usable,
    BuffPotion,
    DoubleGold,
    DoubleXP,
    AirPotion,
    QuestItem,
    WorldMapKey,
    Gold,
    Mount,
    Junk
}
