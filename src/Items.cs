/*
 * Inspector-editable data records for the two item families. Usable items carry stacking,
 * cooldown, potion, buff, key and mount data. Equipable items carry combat stats, resistances,
 * model paths and weapon sockets. Read-only properties derive what an item may do solely from its
 * type field, so each new enum value falls into or out of each set through these tests.
 * FormerlySerializedAs attributes let data saved under older field names load into the renamed
 * fields.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

[System.Serializable]
public class UsableItem
{
    //****************************
    // General
    //****************************
    [MinValue(0)]
    public int id;
    [Header("General")]
    public string name = string.Empty;
    public string displayName = string.Empty;
    [Multiline]
    public string description = string.Empty;
    public Sprite inventoryIcon;
    public Sprite screenSlotIcon;
    public Sprite equipSlotIcon;
    public string inventorySoundGroup;
    public string inventoryUseSoundGroup;
    public string equipSoundGroup;
    /// <summary>
    /// ItemContainer uses this as the per-slot cap when stacking, so a slot at 15 accepts no more
    /// of the item.
    /// </summary>
    public int maxStackSize = 15;
    public int cooldown;

    /// <summary>
    /// Unity does not serialize this auto-property, so it starts fresh each run; ItemDatabase seeds
    /// it when it builds its cache.
    /// </summary>
    public float LastUseTime { get; set; }

    /// <summary>
    /// Covers the same set of types as CanBeUsed.
    /// </summary>
    public bool HasCooldown
    {
        get { return type == UsableType.Usable || type == UsableType.BuffPotion || type == UsableType.DoubleGold || type == UsableType.DoubleXP  || type == UsableType.AirPotion; }
    }

    [FormerlySerializedAs("price")]
    public int goldPrice;
    public int gemPrice;
    public ItemPriceType onlinePriceType;
    public UsableType type;

    //****************************
    // Health
    //****************************

    [Header("Health")]
    public int health;
    public int energy;

    //****************************
    // Buff
    //****************************

    [Header("Buff")]
    public int buffAttackPower;
    public int buffSpellPower;
    public int buffArmor;
    public int buffMagicResistance;
    [MinValue(1)]
    public float buffDuration = 1f;

    //****************************
    // Swimming
    //****************************

    [Header("Swimming")]
    [Range(0, 100)]
    public int airRestore;

    //****************************
    // Requirements
    //****************************

    [MinValue(1)]
    public int requiredLevel = 1;

    /// <summary>
    /// Excludes quest items, world map keys and gold. CanBeStoredInContainer, CanBeDropped and
    /// CanBeDestroyed use exactly this test.
    /// </summary>
    public bool CanRequireLevel
    {
        get { return type != UsableType.QuestItem && type != UsableType.WorldMapKey && type != UsableType.Gold; }
    }

    [Header("Requirements")]
    public bool restrictByClass;

    [FormerlySerializedAs("classType")]
    public PlayerClassType requiredClass;

    //****************************
    // Quest
    //****************************

    [Header("Quest")]
    public string actorName = string.Empty;
    public string actorField = string.Empty;

    //****************************
    // World Map Key
    //****************************
    [Header("World Map Key")]
    public string worldMapKeyID = string.Empty;

    //****************************
    // Mount
    //****************************
    [Header("Mount")]
    public string mountPrefabPath = string.Empty;

    public bool CanBeStoredInContainer
    {
        get { return type != UsableType.QuestItem && type != UsableType.WorldMapKey && type != UsableType.Gold; }
    }

    public bool CanBeUsed
    {
        get { return type == UsableType.Usable || type == UsableType.BuffPotion || type == UsableType.DoubleGold || type == UsableType.DoubleXP  || type == UsableType.AirPotion; }
    }

    /// <summary>
    /// The types allowed by CanBeUsed, plus Mount.
    /// </summary>
    public bool CanBeEquipped
    {
        get { return type == UsableType.Usable || type == UsableType.BuffPotion || type == UsableType.DoubleGold || type == UsableType.DoubleXP || type == UsableType.Mount  || type == UsableType.AirPotion; }
    }

    /// <summary>
    /// The types allowed by CanBeEquipped, plus Junk.
    /// </summary>
    public bool CanBeSold
    {
        get { return type == UsableType.Usable || type == UsableType.BuffPotion || type == UsableType.DoubleGold || type == UsableType.DoubleXP || type == UsableType.Mount || type == UsableType.Junk  || type == UsableType.AirPotion; }
    }

    public bool CanBeDropped
    {
        get { return type != UsableType.QuestItem && type != UsableType.WorldMapKey && type != UsableType.Gold; }
    }

    public bool CanBeDestroyed
    {
        get { return type != UsableType.QuestItem && type != UsableType.WorldMapKey && type != UsableType.Gold; }
    }
}

/// <summary>
/// Definition of one piece of equipment. ItemContainer stores one per slot, and GemShop compares
/// requiredLevel with the player's level.
/// </summary>
[System.Serializable]
public class EquipableItem
{
    //****************************
    // General
    //****************************
    [MinValue(0)]
    public int id;
    [Header("General")]
    public string name = string.Empty;
    public string displayName = string.Empty;
    [Multiline]
    public string description = string.Empty;
    public Sprite inventoryIcon;
    public Sprite equipSlotIcon;
    public string inventorySoundGroup;
    public string equipSoundGroup;

    //****************************
    // Main Properties
    //****************************

    [FormerlySerializedAs("price")]
    public int goldPrice;
    public int gemPrice;
    public ItemPriceType onlinePriceType;
    public EquipableType type;
    public EquipmentTier tier;

    //****************************
    // Damage
    //****************************

    [Header("Stats")]
    public IntRange physicalDamage;
    public IntRange magicalDamage;
    public int fireDamage;
    public int iceDamage;
    public int earthDamage;
    public int lightningDamage;
    public int attackPower;
    public int attackSpeed;
    public int spellPower;
    public int armor;
    public int magicResistance;
    public int healthRegeneration;
    public int energyRegeneration;
    public int lifeOnHit;
    public int healthBonus;
    public int energyBonus;
    public int criticalDamage;
    /// <summary>
    /// The Range attributes in this block limit each value to 0–100 in the Inspector.
    /// </summary>
    [Range(0, 100)]
    public int criticalChance;
    [Range(0, 100)]
    public int staggerChance;

    //****************************
    // Defensive
    //****************************

    [Range(0, 100)]
    public int blockReduction;

    [Range(0, 100)]
    public int fireResistance;

    [Range(0, 100)]
    public int iceResistance;

    [Range(0, 100)]
    public int earthResistance;

    [Range(0, 100)]
    public int lightningResistance;

    [Range(0, 100)]
    public int stunResistance;

    [Range(0, 100)]
    public int staggerResistance;

    [Range(0, 100)]
    public int poisonResistance;

    //****************************
    // Armor Properties
    //****************************

    [Header("Armor Properties")]
    public string maleAvatarSlotPath;
    public string femaleAvatarSlotPath;

    //****************************
    // Weapon Properties
    //****************************

    [Header("Weapon Properties")]
    public bool dualWield;
    public bool twoHanded;
    public bool isPassive;

    public string weaponModelPath;

    [FormerlySerializedAs("attackPrefabPath")]
    public string projectilePrefabPath;
    public string aimTransform;
    public Vector3 aimAxis;

    [FormerlySerializedAs("primaryMountSlot")]
    public WeaponSocket primaryHolsterSocket;

    [FormerlySerializedAs("primaryHandSlot")]
    public WeaponSocket primaryHandSocket;

    [FormerlySerializedAs("secondaryMountSlot")]
    public WeaponSocket secondaryHolsterSocket;

    [FormerlySerializedAs("secondaryHandSlot")]
    public WeaponSocket secondaryHandSocket;

    //****************************
    // Requirements
    //****************************

    [Header("Requirements")]
    [MinValue(1)]
    public int requiredLevel = 1;

    /// <summary>
    /// Unlike UsableItem, class restriction is on by default here.
    /// </summary>
    public bool restrictByClass = true;

    [FormerlySerializedAs("classType")]
    public PlayerClassType requiredClass;

    //****************************
    // Helper Properties
    //****************************

    public bool IsFists
    {
        get { return type == EquipableType.Fists; }
    }

    /// <summary>
    /// The union of IsMeleeWeapon and IsRangedWeapon.
    /// </summary>
    public bool IsWeapon
    {
        get { return type == EquipableType.Sword || type == EquipableType.Bow || type == EquipableType.Staff || type == EquipableType.SpellBook || type == EquipableType.Rifle; }
    }

    public bool IsMeleeWeapon
    {
        get { return type == EquipableType.Sword; }
    }

    public bool IsRangedWeapon
    {
        get { return type == EquipableType.Bow || type == EquipableType.Staff || type == EquipableType.SpellBook || type == EquipableType.Rifle; }
    }

    /// <summary>
    /// Shield and Neckless types are not armor here; IsShield and IsJewelry test for them instead.
    /// </summary>
    public bool IsArmor
    {
        get { return type == EquipableType.Torso || type == EquipableType.Helmet || type == EquipableType.Trousers || type == EquipableType.Boots || type == EquipableType.Gloves || type == EquipableType.Shoulders; }
    }

    public bool IsShield
    {
        get { return type == EquipableType.Shield; }
    }

    public bool IsJewelry
    {
        get { return type == EquipableType.Neckless; }
    }
}
