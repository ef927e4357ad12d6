/*
 * Presents the active PlayerClass as the Character the rest of the game talks to. Health, energy,
 * buffs, stats and damage reduction are read from and written to that class, and its change events
 * are forwarded as this character's own. Level, experience and faction stay on this component.
 * SetPlayerClass must run before any forwarded member is used, since those members reach the class
 * without a null check.
 */
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The player's character. Health, energy, stats and buffs belong to the current class, so every
/// class keeps its own; level and experience are shared by all classes.
/// </summary>
public class PlayerCharacter : Character, ILevelingCharacter
{
    public event UnityAction<ILevelingCharacter> LeveledUp;

    [SerializeField] private Faction m_faction = Faction.Player;
    [SerializeField] private int m_attributePointsPerLevel = 5;

    private PlayerClass m_playerClass;

    public int Level { get; set; } = 1;
    public int Experience { get; set; }
    /// <summary>
    /// Experience is a running total, so the next threshold is the formula at Level+1 and the
    /// current level's own threshold is the formula at Level.
    /// </summary>
    public int NextLevelExperience { get { return RPGUtils.FORMULA_LevelUpExperience(Level + 1); } }
    public int PreviousLevelExperience { get { return RPGUtils.FORMULA_LevelUpExperience(Level); } }
    public int AttributePointsPerLevel { get { return m_attributePointsPerLevel; } }

    /// <summary>
    /// While set, gained experience counts twice.
    /// </summary>
    public bool DoubleXP { get; set; }

    public override ICharacterStats Stats { get { return m_playerClass.Stats; } }
    public override Faction Faction { get { return m_faction; } }
    public override int MaxDamageReduction { get { return m_playerClass.MaxDamageReduction; } }
    public override int BuffCount { get { return m_playerClass.BuffCount; } }

    /// <summary>
    /// Read from the class model's animator, which the held Block button sets.
    /// </summary>
    public override bool IsBlocking
    {
        // Returns false before any class is set; otherwise the Animator must sit on the model's
        // root object.
        get { return m_playerClass != null && m_playerClass.model.GetComponent<Animator>().GetBool("IsBlocking"); }
    }

    public override int Health
    {
        get { return m_playerClass.Health; }
        set { m_playerClass.Health = value; }
    }

    public override int Energy
    {
        get { return m_playerClass.Energy; }
        set { m_playerClass.Energy = value; }
    }

    /// <summary>
    /// Makes the class the one whose health, energy, stats and buffs this character stands for.
    /// </summary>
    public void SetPlayerClass(PlayerClass playerClass)
    {
        // The old class is unhooked so that its later changes no longer raise this character's
        // events.
        if (m_playerClass != null)
        {
            m_playerClass.HealthChanged -= HandleHealthChanged;
            m_playerClass.EnergyChanged -= HandleEnergyChanged;
            m_playerClass.BuffsChanged -= HandleBuffsChanged;
        }

        m_playerClass = playerClass;
        m_playerClass.HealthChanged += HandleHealthChanged;
        m_playerClass.EnergyChanged += HandleEnergyChanged;
        m_playerClass.BuffsChanged += HandleBuffsChanged;

        // These events are raised at once so listeners show the new class's values without waiting
        // for a change.
        RaiseHealthChangedEvent();
        RaiseEnergyChangedEvent();
        RaiseBuffsChangedEvent();
    }

    /// <summary>
    /// Adds experience and levels up once for each threshold passed.
    /// </summary>
    public void GainXP(int amount)
    {
        // Example: a gain of 100 with DoubleXP set adds 200.
        Experience += DoubleXP ? amount * 2 : amount;

        // Experience is not reduced on level-up. Each Level++ moves the threshold to the next
        // formula value, so a large gain can raise LeveledUp several times in one call.
        while (Experience >= NextLevelExperience)
        {
            Level++;
            if (LeveledUp != null)
            {
                LeveledUp(this);
            }
        }
    }

    protected override void TakeDamage(int amount)
    {
        // A class that is already dead takes no more damage, so the depletion event and the death
        // message are sent only once.
        if (m_playerClass.IsDead)
        {
            return;
        }

        m_playerClass.Health -= amount;
        if (m_playerClass.IsDead)
        {
            RaiseHealthDepletedEvent();
            // Every component on this GameObject with an OnPlayerDeath method receives the
            // message; no receiver is required.
            SendMessage("OnPlayerDeath", SendMessageOptions.DontRequireReceiver);
        }
    }

    public override void Heal(int amount)
    {
        m_playerClass.Health += amount;
    }

    public override void ConsumeEnergy(int amount)
    {
        m_playerClass.Energy -= amount;
    }

    public override void RestoreEnergy(int amount)
    {
        m_playerClass.Energy += amount;
    }

    public override void AddBuff(Buff buff)
    {
        m_playerClass.AddBuff(buff);
    }

    public override void RemoveBuff(Buff buff)
    {
        m_playerClass.RemoveBuff(buff);
    }

    public override void RemoveBuff(int index)
    {
        m_playerClass.RemoveBuff(index);
    }

    public override Buff GetBuff(int index)
    {
        return m_playerClass.GetBuff(index);
    }

    /// <summary>
    /// The class argument is ignored, since only the active class is subscribed.
    /// </summary>
    private void HandleHealthChanged(PlayerClass playerClass)
    {
        RaiseHealthChangedEvent();
    }

    private void HandleEnergyChanged(PlayerClass playerClass)
    {
        RaiseEnergyChangedEvent();
    }

    private void HandleBuffsChanged(PlayerClass playerClass)
    {
        RaiseBuffsChangedEvent();
    }
}
