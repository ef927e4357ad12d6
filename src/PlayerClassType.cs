/// <summary>
/// The three player classes, by which skills and start items are keyed; play starts as Warrior.
/// </summary>
public enum PlayerClassType
{
    Warrior,
    Ranger,
    Mage
}
