/*
 * Defines a skill as inspector data with a list of ranks and keeps its runtime state: the unlocked
 * rank index, a cooldown timer and one reusable SkillInstance. Initialize picks the starting rank
 * and Update counts the cooldown down each frame. Use checks CanUse and gets an instance from
 * GetInstance, which reuses the old instance when its type matches the current rank's template and
 * otherwise clones the template. Use then starts the instance, sets the cooldown and spends
 * energy. Dispose destroys the instance and returns the skill to the locked state, rank index -1.
 */
using UnityEngine;

using System;

using PowerTools;
using Beldavik.Skills;

[Serializable]
public class Skill : ISerializationCallbackReceiver
{
    [Serializable]
    public class Rank
    {
        [SerializeField]
        private SkillInstance m_template;

        [SerializeField]
        [Multiline]
        private string m_stats;

        [SerializeField]
        [MinValue(0.0f)]
        private float m_cooldown;

        [SerializeField]
        [MinValue(0)]
        private int m_price;

        [SerializeField]
        [MinValue(0)]
        private int m_energyCost;

        [SerializeField]
        [MinValue(1)]
        private int m_requiredLevel;

        public SkillInstance Template { get { return m_template; } }
        public string Stats { get { return m_stats; } }
        public float Cooldown { get { return m_cooldown; } }
        public int Price { get { return m_price; } }
        public int EnergyCost { get { return m_energyCost; } }
        public int RequiredLevel { get { return m_requiredLevel; } }
    }

    [SerializeField]
    private string m_name;

    [MinValue(0)]
    [SerializeField]
    private int m_id;

    [SerializeField]
    private PlayerClassType m_playerClass;

    [SerializeField]
    private Sprite m_skillWindowIcon;

    [SerializeField]
    private Sprite m_screenSlotIcon;

    [SerializeField]
    private int m_animationID;

    [SerializeField]
    private bool m_startUnlocked;

    [SerializeField]
    private bool m_onlyInCombat = true;

    [SerializeField]
    [EnumMask]
    private WeaponType m_requiredWeapon = WeaponType.Sword;

    [SerializeField]
    private Rank[] m_ranks;

    // NOTE: Runtime variables below.
    private SkillInstance m_instance = null;
    /// <summary>
    /// Seconds left before the skill can be used again; Update counts it down to 0.
    /// </summary>
    private float m_cooldown = 0.0f;
    /// <summary>
    /// Index -1 means locked, with CurrentRank null. The field starts at 0, but CurrentRank stays
    /// null until the CurrentRankIndex setter runs, so an Initialize overload must be called before
    /// use.
    /// </summary>
    private int m_currentRankIndex = 0;

    #region Properties

    public string Name { get { return m_name; } }
    public int ID { get { return m_id; } }
    public PlayerClassType PlayerClass { get { return m_playerClass; } }
    public Sprite ScreenSlotIcon { get { return m_screenSlotIcon; } }
    public Sprite SkillWindowIcon { get { return m_skillWindowIcon; } }
    public int AnimationID { get { return m_animationID; } }
    public int NumberOfRanks { get { return m_ranks.Length; } }
    /// <summary>
    /// For a locked skill (-1) the next rank is rank 0; at the last index it is null, and
    /// NextRankPrice and NextRankLevel then read 0.
    /// </summary>
    public Rank NextRank { get { return (CurrentRankIndex + 1 >= 0 && CurrentRankIndex + 1 < m_ranks.Length) ? m_ranks[CurrentRankIndex + 1] : null; } }
    public int NextRankPrice { get { return (NextRank != null) ? NextRank.Price : 0; } }
    public int NextRankLevel { get { return (NextRank != null) ? NextRank.RequiredLevel : 0; } }
    /// <summary>
    /// True at the last index: with 3 ranks, index 2 is fully unlocked while -1 and 0 are not.
    /// </summary>
    public bool IsFullyUnlocked { get { return CurrentRankIndex >= m_ranks.Length - 1; } }
    public bool CanBeEquipped { get { return CurrentRank != null; } }
    /// <summary>
    /// Fraction of the cooldown still remaining. A 10 s cooldown with 2.5 s left gives 0.25; right
    /// after use it is 1, and it is 0 when ready or when the rank has no cooldown.
    /// </summary>
    public float CooldownProgress { get { return (CurrentRank != null && CurrentRank.Cooldown > 0.0f) ? Mathf.Clamp01(m_cooldown / CurrentRank.Cooldown) : 0.0f; } }
    public float Cooldown { get { return m_cooldown; } }

    public int CurrentRankIndex
    {
        get
        {
            return m_currentRankIndex;
        }
        // Setting the index here keeps CurrentRank in sync; an index outside the array gives null.
        private set
        {
            m_currentRankIndex = value;
            CurrentRank = (m_currentRankIndex >= 0 && m_currentRankIndex < m_ranks.Length) ? m_ranks[m_currentRankIndex] : null;
        }
    }

    public Rank CurrentRank { get; private set; }

    #endregion

    #region Functions

    public void Initialize()
    {
        Dispose();

        m_cooldown = 0.0f;
        CurrentRankIndex = (m_startUnlocked) ? 0 : -1;
    }
    
    /// <summary>
    /// Restores saved state. An out-of-range rank, such as 5 with 3 ranks, locks the skill but
    /// still keeps the given cooldown.
    /// </summary>
    public void Initialize(int rank, float cooldown)
    {
        Dispose();

        m_cooldown = cooldown;
        CurrentRankIndex = (rank >= 0 && rank < m_ranks.Length) ? rank : -1;
    }
    
    public void Update()
    {
        m_cooldown = Mathf.Max(m_cooldown - Time.deltaTime, 0.0f);
    }

    /// <summary>
    /// Only the next rank's required level is compared here; its price is not checked.
    /// </summary>
    public bool CanUnlockNextRank(PlayerCharacter playerCharacter)
    {
        return (NextRank != null) ? (playerCharacter.Level >= NextRankLevel) : false;
    }

    public void UnlockNextRank(PlayerCharacter playerCharacter)
    {
        if (CanUnlockNextRank(playerCharacter))
        {
            CurrentRankIndex++;
        }
    }

    /// <summary>
    /// Reports true for a locked skill, as does HasRightWeapon; CanUse still rejects a locked
    /// skill.
    /// </summary>
    public bool HasEnoughEnergy(PlayerCharacter playerCharacter)
    {
        return (CurrentRank != null) ? playerCharacter.Energy >= CurrentRank.EnergyCost : true;
    }

    public bool HasRightWeapon(PlayerClass playerClass)
    {
        return (CurrentRank != null) ? IsWeaponOfRequiredType(playerClass) : true;
    }

    /// <summary>
    /// Needs PlayerController.GetInstance() to return a controller while a rank is unlocked,
    /// because its stance and class are read directly. An instance that is still active passes only
    /// if it can be aborted, since GetInstance aborts it on reuse.
    /// </summary>
    public bool CanUse(PlayerCharacter playerCharacter)
    {
        if (CurrentRank != null)
        {
            var controller = PlayerController.GetInstance();
            bool enoughEnergy = playerCharacter.Energy >= CurrentRank.EnergyCost;
            bool cooldownPassed = m_cooldown <= 0.0f;
            bool inCorrectStance = (m_onlyInCombat && controller.IsInCombatStance) || !m_onlyInCombat;
            bool isRequiredWeapon = IsWeaponOfRequiredType(controller.CurrentClass);
            bool isInstanceNotBusy = (m_instance != null) ? (!m_instance.IsActive || m_instance.CanBeAborted) : true;

            return enoughEnergy && cooldownPassed && inCorrectStance && isRequiredWeapon && isInstanceNotBusy;
        }

        return false;
    }

    /// <summary>
    /// m_requiredWeapon is a flag set, and any flag that matches passes: Sword|Bow accepts a
    /// one-handed sword or a bow. With no weapon only Any passes, and the Shield flag matches only
    /// a one-handed, non-dual-wield sword while a shield is equipped.
    /// </summary>
    private bool IsWeaponOfRequiredType(PlayerClass playerClass)
    {
        if (m_requiredWeapon == WeaponType.Any)
        {
            return true;
        }

        var weapon = playerClass.weapon;
        var shield = playerClass.shield;
        bool match = false;

        if (weapon != null)
        {
            if (m_requiredWeapon.Has(WeaponType.Sword))
            {
                match = match || (weapon.type == EquipableType.Sword && !weapon.twoHanded && !weapon.dualWield);
            }

            if (m_requiredWeapon.Has(WeaponType.TwoHandedSword))
            {
                match = match || (weapon.type == EquipableType.Sword && weapon.twoHanded);
            }

            if (m_requiredWeapon.Has(WeaponType.DualWieldSword))
            {
                match = match || (weapon.type == EquipableType.Sword && weapon.dualWield);
            }

            if (m_requiredWeapon.Has(WeaponType.Bow))
            {
                match = match || (weapon.type == EquipableType.Bow);
            }

            if (m_requiredWeapon.Has(WeaponType.Rifle))
            {
                match = match || (weapon.type == EquipableType.Rifle);
            }

            if (m_requiredWeapon.Has(WeaponType.SpellBook))
            {
                match = match || (weapon.type == EquipableType.SpellBook);
            }

            if (m_requiredWeapon.Has(WeaponType.Staff))
            {
                match = match || (weapon.type == EquipableType.Staff);
            }

            if (shield != null)
            {
                match = match || (m_requiredWeapon.Has(WeaponType.Shield) && weapon.type == EquipableType.Sword&& !weapon.twoHanded && !weapon.dualWield);
            }
        }

        return match;
    }

    /// <summary>
    /// Returns null when the skill cannot be used; on success the instance is started before the
    /// cooldown and energy are charged.
    /// </summary>
    public SkillInstance Use(PlayerCharacter playerCharacter)
    {
        if (CanUse(playerCharacter))
        {
            var instance = GetInstance();

            if (instance != null)
            {
                // Awake instance, set cooldown, and consume energy.
                instance.OnAwake(this);
                m_cooldown = CurrentRank.Cooldown;
                playerCharacter.ConsumeEnergy(CurrentRank.EnergyCost);

                return instance;
            }
        }

        return null;
    }

    /// <summary>
    /// Keeps one instance per skill. A rank change that switches the template type replaces the
    /// instance, while a same-type change copies the new rank's data into it.
    /// </summary>
    private SkillInstance GetInstance()
    {
        if (m_instance == null || m_instance.GetType() != CurrentRank.Template.GetType())
        {
            // Instance's type doesn't match required type: create a new instance using template.
            DestroyInstance();

            m_instance = CurrentRank.Template.Clone();
            m_instance.OnCreate();
        }
        else
        {
            // Instance hasn't completed its life cycle: abort life cycle.
            if (m_instance.IsActive)
            {
                m_instance.Abort();
            }

            // Instance isn't at desired rank: copy rank data to instance.
            if (m_instance.Rank != CurrentRankIndex)
            {
                CurrentRank.Template.CopyTo(m_instance);
            }
        }

        return m_instance;
    }

    public Rank GetRank(int index)
    {
        return (index >= 0 && index < m_ranks.Length) ? m_ranks[index] : null;
    }

    /// <summary>
    /// Guaranteeing at least one rank keeps rank 0 valid for unlocked starts and next-rank lookups.
    /// </summary>
    public void OnBeforeSerialize()
    {
        // Create a default rank if the skill doesn't have at least 1 rank.
        if (m_ranks == null || m_ranks.Length == 0)
        {
            m_ranks = new Rank[] { new Rank() };
        }
    }

    public void OnAfterDeserialize()
    {
    }

    /// <summary>
    /// Both Initialize overloads call this first, so re-initializing always destroys any previous
    /// instance.
    /// </summary>
    public void Dispose()
    {
        DestroyInstance();
        CurrentRankIndex = -1;
        m_cooldown = 0.0f;
        m_instance = null;
    }

    private void DestroyInstance()
    {
        if (m_instance != null)
        {
            // If instance is still active, then abort life cycle before destroying it.
            if (m_instance.IsActive)
            {
                m_instance.Abort();
            }

            // NOTE: Gracefully continue working even if message to abort life cycle hasn't been processed yet.

            UnityEngine.Object.Destroy(m_instance);
        }
    }

    #endregion
}
