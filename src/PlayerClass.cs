/*
 * Holds one playable class's configured starting values and art assets together with the runtime
 * state of a character using it: attributes, derived stats, health, energy, active buffs, equipped
 * items and attachment transforms. Initialize must run before anything that touches stats or
 * buffs. It creates those containers, computes stats, fills health and energy to their maxima, and
 * loads appearance from the save session or from the class's template defaults. Buff methods apply
 * or undo each buff's effect on the shared stats object and raise BuffsChanged. The health and
 * energy setters clamp to the current maxima and raise their own events. Equipment lives in plain
 * fields reached through switches on the slot enum.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using Beldavik.Customization;
using Beldavik.Saving;
using UMA;

[Serializable]
public class PlayerClass
{
    public event UnityAction<PlayerClass> BuffsChanged;
    public event UnityAction<PlayerClass> HealthChanged;
    public event UnityAction<PlayerClass> EnergyChanged;

    /// <summary>
    /// FormerlySerializedAs lets data saved under the old field names still load into the renamed
    /// fields.
    /// </summary>
    [SerializeField, FormerlySerializedAs("type")] private PlayerClassType m_type;
    [SerializeField, FormerlySerializedAs("gender")] private PlayerGender m_gender;
    [FormerlySerializedAs("icon"), SerializeField] private Sprite m_icon;

    [SerializeField, FormerlySerializedAs("malePrefab")] private GameObject m_malePrefab;
    [FormerlySerializedAs("femalePrefab"), SerializeField] private GameObject m_femalePrefab;

    [SerializeField, FormerlySerializedAs("maleTemplate")] private AvatarTemplate m_maleTemplate;
    [FormerlySerializedAs("femaleTemplate"), SerializeField] private AvatarTemplate m_femaleTemplate;

    [FormerlySerializedAs("baseAnimatorController"), SerializeField] private RuntimeAnimatorController m_defaultAnimatorController;
    [SerializeField] private int m_startHealth;
    [SerializeField] private int m_startEnergy;
    [SerializeField] private int m_startCriticalDamage;
    [SerializeField, Range(0, 100)] private int m_startCriticalChance;
    /// <summary>
    /// Percentage cap, 0–100, exposed through MaxDamageReduction; it defaults to 80.
    /// </summary>
    [SerializeField, Range(0, 100)] private int m_maxDamageReduction = 80;
    [SerializeField, Range(0, 100)] private int m_chanceForRandomBlock;
    [SerializeField] private CharacterAttributes m_startAttributes;

    /// <summary>
    /// Runtime-only fields that Unity serialization skips. Initialize creates only the two weapon
    /// model lists; the others stay null until they are assigned elsewhere.
    /// </summary>
    [NonSerialized] public GameObject model;
    [NonSerialized] public PlayerMotionController controller;
    [NonSerialized] public Transform[] weaponSockets;
    [NonSerialized] public Transform[] aimTransforms;
    [NonSerialized] public Transform defaultAimTransform;
    [NonSerialized] public Transform defaultAimTarget;
    [NonSerialized] public UMADynamicAvatar umaDynamicAvatar;
    [NonSerialized] public AvatarPrefabSettings avatarProperties;
    [NonSerialized] public PlayerCustomization customization;
    [NonSerialized] public EquipableItem weapon;
    [NonSerialized] public EquipableItem quickSwapWeapon;
    [NonSerialized] public EquipableItem torso;
    [NonSerialized] public EquipableItem helmet;
    [NonSerialized] public EquipableItem trousers;
    [NonSerialized] public EquipableItem boots;
    [NonSerialized] public EquipableItem gloves;
    [NonSerialized] public EquipableItem shoulders;
    [NonSerialized] public EquipableItem shield;
    [NonSerialized] public EquipableItem quiver;
    [NonSerialized] public EquipableItem necklace;
    [NonSerialized] public EquipableItem ring;
    [NonSerialized] public UsableItem mount;
    [NonSerialized] public UsableItem primaryUsable;
    [NonSerialized] public UsableItem secondaryUsable;
    [NonSerialized] public Skill[] skills;
    [NonSerialized] public Skill castingSkill;
    [NonSerialized] public SkillInstance castingSkillInstance;
    [NonSerialized] public CombatProjectile weaponProjectile;
    [NonSerialized] public CombatProjectile quickSwapWeaponProjectile;
    [NonSerialized] public CombatProjectile quiverProjectile;
    [NonSerialized] public CombatProjectile overrideProjectile;
    [NonSerialized] public Transform shieldModel;
    [NonSerialized] public Transform quiverModel;
    [NonSerialized] public List<Transform> weaponModels;
    [NonSerialized] public List<Transform> quickSwapWeaponModels;
    [NonSerialized] public Vector3 defaultAimAxis = Vector3.zero;

    /// <summary>
    /// These stay null until Initialize runs, so BuffCount, the Health and Energy setters and every
    /// buff method depend on it having been called.
    /// </summary>
    private CharacterAttributes m_attributes;
    private CharacterStats m_stats;
    private int m_health;
    private int m_energy;
    private List<Buff> m_buffs;

    public CharacterAttributes Attributes => m_attributes;
    public ICharacterStats Stats => m_stats;
    public int AttributePoints { get; set; }
    public int BuffCount => m_buffs.Count;
    public int MaxDamageReduction => m_maxDamageReduction;
    public int ChanceForRandomBlock => m_chanceForRandomBlock;
    /// <summary>
    /// The Health setter clamps at zero, so a dead character's health is exactly 0.
    /// </summary>
    public bool IsDead => Health <= 0;
    public PlayerClassType Type => m_type;
    public PlayerGender Gender => m_gender;
    public Sprite Icon => m_icon;
    public GameObject MalePrefab => m_malePrefab;
    public GameObject FemalePrefab => m_femalePrefab;
    public AvatarTemplate MaleTemplate => m_maleTemplate;
    public AvatarTemplate FemaleTemplate => m_femaleTemplate;
    public RuntimeAnimatorController DefaultAnimatorController => m_defaultAnimatorController;

    public int Health
    {
        get => m_health;
        set
        {
            // The event is raised whenever the requested value differs from the stored one, and
            // the value is clamped before it is stored. Example: with MaxHealth 100, setting 130
            // stores 100.
            if (value != m_health)
            {
                m_health = Mathf.Clamp(value, 0, m_stats.MaxHealth);
                HealthChanged?.Invoke(this);
            }
        }
    }

    public int Energy
    {
        get => m_energy;
        set
        {
            if (value != m_energy)
            {
                // Clamped the same way as Health, against MaxEnergy.
                m_energy = Mathf.Clamp(value, 0, m_stats.MaxEnergy);
                EnergyChanged?.Invoke(this);
            }
        }
    }

    public void Initialize(ILeveledCharacter character)
    {
        weaponModels = new List<Transform>();
        quickSwapWeaponModels = new List<Transform>();

        // The containers must exist before CalculateStats, which reads m_buffs and fills m_stats.
        m_attributes = new CharacterAttributes(m_startAttributes);
        m_stats = new CharacterStats();
        m_buffs = new List<Buff>();
        AttributePoints = 0;

        CalculateStats(character);

        // Health and Energy come after the stats calculation because their setters clamp to
        // MaxHealth and MaxEnergy. m_health starts at 0, so this assignment raises HealthChanged
        // whenever MaxHealth is positive.
        Health = Stats.MaxHealth;
        Energy = Stats.MaxEnergy;

        // Runs last; saved data can replace m_gender here.
        LoadCustomizaton();
    }

    public void Revive()
    {
        if (IsDead)
        {
            // Only acts when the character is dead, and restores a quarter of max health,
            // truncated: MaxHealth 150 gives 37.
            Health = (int)(Stats.MaxHealth * 0.25f);
        }
    }

    public void AddBuff(Buff buff)
    {
        // A buff already in the list is ignored, so its effect is never applied to the stats
        // twice.
        if (!m_buffs.Contains(buff))
        {
            m_buffs.Add(buff);
            buff.Apply(m_stats);

            RaiseBuffsChangedEvent();
        }
    }

    public void RemoveBuff(Buff buff)
    {
        // An unknown buff makes Remove return false, so nothing is undone and no event is raised.
        if (m_buffs.Remove(buff))
        {
            buff.Remove(m_stats);
            RaiseBuffsChangedEvent();
        }
    }

    public void RemoveBuff(int index)
    {
        // An out-of-range index is ignored silently, unlike GetBuff(int), which throws.
        if (index >= 0 && index < m_buffs.Count)
        {
            m_buffs[index].Remove(m_stats);
            m_buffs.RemoveAt(index);

            RaiseBuffsChangedEvent();
        }
    }

    public void ClearBuffs()
    {
        // Each buff undoes its effect before the list is emptied. The event is raised even when
        // there were no buffs.
        for (int i = 0; i < m_buffs.Count; i++)
        {
            m_buffs[i].Remove(m_stats);
        }

        m_buffs.Clear();
        RaiseBuffsChangedEvent();
    }

    public Buff GetBuff(int index)
    {
        return m_buffs[index];
    }

    public T GetBuff<T>() where T : Buff
    {
        // Matches the exact runtime type, so a subclass of T is not found. Returns the first match
        // or null.
        return m_buffs.Find(buff => buff.GetType() == typeof(T)) as T;
    }

    public void UpdateBuffs()
    {
        // The count snapshot lets one BuffsChanged event cover any number of buffs removed in this
        // pass.
        int buffCount = m_buffs.Count;

        for (int i = 0; i < m_buffs.Count; i++)
        {
            if (m_buffs[i].Update())
            {
                m_buffs[i].Remove(m_stats);
                // The decrement keeps the loop on the element that moved into the freed slot.
                // Example: for [A, B, C], if A is removed at i = 0, i drops to -1 and then back to
                // 0, so B, now at index 0, is checked next.
                m_buffs.RemoveAt(i--);
            }
        }

        if (m_buffs.Count != buffCount)
        {
            RaiseBuffsChangedEvent();
        }
    }

    public void CalculateStats(ILeveledCharacter character)
    {
        // Passes the level, the start values, the buffs and every equip slot except the quick-swap
        // weapon; usable items are not included.
        RPGUtils.CalculateStats(
            m_stats,
            m_attributes,
            character.Level,
            m_startHealth,
            m_startEnergy,
            m_startCriticalChance,
            m_startCriticalDamage,
            m_buffs,
            weapon,
            torso,
            trousers,
            gloves,
            boots,
            helmet,
            shoulders,
            shield,
            quiver,
            necklace,
            ring
        );
    }

    public EquipableItem GetEquippedItem(PlayerEquipSlotType equipSlot)
    {
        // Usable slots such as Mount fall through and return null; they are read through
        // GetEquippedUsableItem.
        switch (equipSlot)
        {
            case PlayerEquipSlotType.Weapon: return weapon;
            case PlayerEquipSlotType.QuickSwapWeapon: return quickSwapWeapon;
            case PlayerEquipSlotType.Torso: return torso;
            case PlayerEquipSlotType.Helmet: return helmet;
            case PlayerEquipSlotType.Trousers: return trousers;
            case PlayerEquipSlotType.Boots: return boots;
            case PlayerEquipSlotType.Gloves: return gloves;
            case PlayerEquipSlotType.Shoulders: return shoulders;
            case PlayerEquipSlotType.Shield: return shield;
            case PlayerEquipSlotType.Quiver: return quiver;
            case PlayerEquipSlotType.Neckless: return necklace;
            case PlayerEquipSlotType.Ring: return ring;
        }

        return null;
    }

    public UsableItem GetEquippedUsableItem(PlayerEquipSlotType equipSlot)
    {
        switch (equipSlot)
        {
            case PlayerEquipSlotType.PrimaryUsable: return primaryUsable;
            case PlayerEquipSlotType.SecondaryUsable: return secondaryUsable;
            case PlayerEquipSlotType.Mount: return mount;
        }

        return null;
    }

    public bool SetEquippedItem(EquipableItem item, PlayerEquipSlotType equipSlot)
    {
        // A null item returns false, so emptying a slot goes through ClearEquippedItem.
        // Usable-slot values reach the default case and also return false. Stats change only when
        // CalculateStats is called again.
        if (item == null)
            return false;

        switch (equipSlot)
        {
            case PlayerEquipSlotType.Weapon: weapon = item; break;
            case PlayerEquipSlotType.QuickSwapWeapon: quickSwapWeapon = item; break;
            case PlayerEquipSlotType.Torso: torso = item; break;
            case PlayerEquipSlotType.Helmet: helmet = item; break;
            case PlayerEquipSlotType.Trousers: trousers = item; break;
            case PlayerEquipSlotType.Boots: boots = item; break;
            case PlayerEquipSlotType.Gloves: gloves = item; break;
            case PlayerEquipSlotType.Shoulders: shoulders = item; break;
            case PlayerEquipSlotType.Shield: shield = item; break;
            case PlayerEquipSlotType.Quiver: quiver = item; break;
            case PlayerEquipSlotType.Neckless: necklace = item; break;
            case PlayerEquipSlotType.Ring: ring = item; break;
            default: return false;
        }

        return true;
    }

    public bool SetEquippedUsableItem(UsableItem item, PlayerEquipSlotType equipSlot)
    {
        if (item == null)
            return false;

        switch (equipSlot)
        {
            case PlayerEquipSlotType.PrimaryUsable: primaryUsable = item; break;
            case PlayerEquipSlotType.SecondaryUsable: secondaryUsable = item; break;
            case PlayerEquipSlotType.Mount: mount = item; break;
            default: return false;
        }

        return true;
    }

    public void ClearEquippedItem(PlayerEquipSlotType equipSlot)
    {
        // Slots that are not handled here are a no-op.
        switch (equipSlot)
        {
            case PlayerEquipSlotType.Weapon: weapon = null; break;
            case PlayerEquipSlotType.QuickSwapWeapon: quickSwapWeapon = null; break;
            case PlayerEquipSlotType.Torso: torso = null; break;
            case PlayerEquipSlotType.Helmet: helmet = null; break;
            case PlayerEquipSlotType.Trousers: trousers = null; break;
            case PlayerEquipSlotType.Boots: boots = null; break;
            case PlayerEquipSlotType.Gloves: gloves = null; break;
            case PlayerEquipSlotType.Shoulders: shoulders = null; break;
            case PlayerEquipSlotType.Shield: shield = null; break;
            case PlayerEquipSlotType.Quiver: quiver = null; break;
            case PlayerEquipSlotType.Neckless: necklace = null; break;
            case PlayerEquipSlotType.Ring: ring = null; break;
        }
    }

    public void ClearEquippedUsableItem(PlayerEquipSlotType equipSlot)
    {
        switch (equipSlot)
        {
            case PlayerEquipSlotType.PrimaryUsable: primaryUsable = null; break;
            case PlayerEquipSlotType.SecondaryUsable: secondaryUsable = null; break;
            case PlayerEquipSlotType.Mount: mount = null; break;
        }
    }

    public Transform FindWeaponSocket(string name)
    {
        // Linear search by GameObject name that returns the first match. A null or empty name, or
        // having no sockets, yields null.
        if (string.IsNullOrEmpty(name) || weaponSockets == null || weaponSockets.Length == 0)
            return null;

        for (int i = 0; i < weaponSockets.Length; i++)
        {
            if (weaponSockets[i].name == name)
            {
                return weaponSockets[i];
            }
        }

        return null;
    }

    public Transform FindAimTransform(string name)
    {
        // Same lookup as FindWeaponSocket, run over the aim transforms.
        if (string.IsNullOrEmpty(name) || aimTransforms == null || aimTransforms.Length == 0)
            return null;

        for (int i = 0; i < aimTransforms.Length; i++)
        {
            if (aimTransforms[i].name == name)
            {
                return aimTransforms[i];
            }
        }

        return null;
    }

    private void LoadCustomizaton()
    {
        // Saved customization for this class type wins and also overrides the serialized gender.
        // The template defaults are used only when nothing is saved.
        var saveData = SaveSystem.Session.GetCustomization(m_type);
        if (saveData != null)
        {
            m_gender = saveData.gender;
            customization = new PlayerCustomization(saveData);
        }
        else
        {
            customization = GetDefaultCustomization();
        }
    }

    private PlayerCustomization GetDefaultCustomization()
    {
        PlayerCustomization customization = new PlayerCustomization();
        // Any gender other than Female uses the male template. Only the body-shape values are
        // copied, so the overlays and slots stay null from the parameterless constructor.
        var umaData = m_gender == PlayerGender.Female ? m_femaleTemplate.dna.humanoidDNA : m_maleTemplate.dna.humanoidDNA;

        customization.breastSize = umaData.breastSize;
        customization.upperWeight = umaData.upperWeight;
        customization.lowerWeight = umaData.lowerWeight;
        customization.waist = umaData.waist;
        customization.noseSize = umaData.noseSize;
        customization.noseInclination = umaData.noseInclination;
        customization.jawSize = umaData.jawsSize;
        customization.mouthSize = umaData.mouthSize;
        customization.height = umaData.height;

        return customization;
    }

    private void RaiseBuffsChangedEvent()
    {
        BuffsChanged?.Invoke(this);
    }
}
