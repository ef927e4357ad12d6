/*
 * Builds the character's stats once in Awake from its level, attributes, start values and weapon,
 * then fills health and energy to their maxima. Health and energy are changed only through
 * clamping setters, which raise their change events only when the stored value really changes.
 * Each frame, expired buffs are taken out of the stats, and the AI's combat modules then re-check
 * their opponents. Damage, status effects and the messages the engine sends are passed to the AI's
 * modules by testing each module's type against a fixed set of classes, and modules that match
 * none are skipped.
 */
using System.Collections.Generic;
using RAIN.Core;
using UnityEngine;

/// <summary>
/// A character the game plays: an enemy, a creature, a companion. Its stats come from its level,
/// attributes, start values and weapon, its side from its faction. It is also the bridge between
/// the engine and its AI: hits, stuns, knock-downs, calls for help and death reach the AI's modules
/// through it, a rebuilt avatar gives them the new Animator, and every frame they check their
/// opponents.
/// </summary>
public class AICharacter : Character, IStatusEffectHandler, ICompanionNPC
{
    [SerializeField] private Faction m_faction;
    [SerializeField] private int m_level = 1;
    [SerializeField] private int m_startHealth;
    [SerializeField] private int m_startEnergy;
    [SerializeField] private int m_startCriticalChance;
    [SerializeField] private int m_startCriticalDamage;
    /// <summary>
    /// Percent cap returned unchanged by MaxDamageReduction; the inspector limits it to 0–100.
    /// </summary>
    [SerializeField, Range(0, 100)] private int m_maxDamageReduction = 80;
    [SerializeField] private CharacterAttributes m_attributes;
    /// <summary>
    /// The item its hits deal the damage of, as a class's weapon: fists for a bandit.
    /// </summary>
    [SerializeField] private EquipableItem m_weapon;
    [SerializeField] private Vector3 m_followOffset;
    /// <summary>
    /// Seconds from death until the modules hear OnResurected (a companion comes back); 0 never.
    /// </summary>
    [SerializeField] private float m_resurrectDelay;

    /// <summary>
    /// Created in Awake, so the Health and Energy setters, which clamp against it, must not run
    /// before Awake.
    /// </summary>
    private CharacterStats m_stats;
    /// <summary>
    /// Holds only buffs applied to m_stats; each is removed from the stats when it leaves this
    /// list.
    /// </summary>
    private List<Buff> m_buffs;
    private int m_health;
    private int m_energy;
    /// <summary>
    /// May be null; Modules then yields an empty list, so every dispatch below does nothing.
    /// </summary>
    private AIRig m_aiRig;
    /// <summary>
    /// Replaced when the avatar is rebuilt, so IsBlocking reads the current model's Animator.
    /// </summary>
    private Animator m_animator;

    public override ICharacterStats Stats { get { return m_stats; } }
    public override Faction Faction { get { return m_faction; } }
    public override int MaxDamageReduction { get { return m_maxDamageReduction; } }
    public override int BuffCount { get { return m_buffs.Count; } }
    public Vector3 FollowOffset { get { return m_followOffset; } }

    /// <summary>
    /// The Animator's IsBlocking bool, as the AI's status module reads it.
    /// </summary>
    public override bool IsBlocking
    {
        // With no Animator the character counts as not blocking, rather than throwing.
        get { return m_animator != null && m_animator.GetBool("IsBlocking"); }
    }

    public override int Health
    {
        get { return m_health; }
        set
        {
            // With MaxHealth 100, a value of 130 is stored as 100 and −20 as 0; healing a
            // character already at full health raises no event.
            int health = Mathf.Clamp(value, 0, m_stats.MaxHealth);
            if (health != m_health)
            {
                m_health = health;
                RaiseHealthChangedEvent();
            }
        }
    }

    public override int Energy
    {
        get { return m_energy; }
        set
        {
            // Clamped like Health; draining energy that is already at 0 raises no event.
            int energy = Mathf.Clamp(value, 0, m_stats.MaxEnergy);
            if (energy != m_energy)
            {
                m_energy = energy;
                RaiseEnergyChangedEvent();
            }
        }
    }

    /// <summary>
    /// Starts with full health and energy.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        m_aiRig = GetComponentInChildren<AIRig>();
        m_animator = GetComponentInChildren<Animator>();
        m_stats = new CharacterStats();
        m_buffs = new List<Buff>();
        // The stats are computed with the empty buff list, so Awake's values hold no buff effects.
        RPGUtils.CalculateStats(m_stats, m_attributes, m_level, m_startHealth, m_startEnergy, m_startCriticalChance, m_startCriticalDamage, m_buffs, m_weapon);
        // Health is still 0 here, so this raises HealthChanged once, unless MaxHealth is 0.
        Health = m_stats.MaxHealth;
        Energy = m_stats.MaxEnergy;

        // The generator is optional; creating and updating the avatar both go to the same handler.
        RuntimeAvatarGenerator generator = GetComponent<RuntimeAvatarGenerator>();
        if (generator != null)
        {
            generator.CharacterCreated += HandleAvatarChanged;
            generator.CharacterUpdated += HandleAvatarChanged;
        }
    }

    private void Update()
    {
        // The count is taken before the loop, so BuffsChanged is raised at most once a frame,
        // however many buffs expire.
        int buffCount = m_buffs.Count;
        for (int i = 0; i < m_buffs.Count; i++)
        {
            // A buff whose Update returns true is taken out of the stats and then out of the list.
            if (m_buffs[i].Update())
            {
                m_buffs[i].Remove(m_stats);
                // Stepping i back re-checks the buff that shifts into this index: with A and B, A
                // expiring at 0 moves B to 0, and i returns to 0.
                m_buffs.RemoveAt(i--);
            }
        }
        if (m_buffs.Count != buffCount)
        {
            RaiseBuffsChangedEvent();
        }

        // Runs after buff expiry, so the modules check opponents with this frame's stats.
        ValidateOpponents();
    }

    #region Character
    /// <summary>
    /// On the hit that empties its health the modules hear OnDead, then HealthDepleted is raised.
    /// </summary>
    protected override void TakeDamage(int amount)
    {
        // Hits on a dead character are ignored, so OnDead, HealthDepleted and the resurrect timer
        // happen once per death.
        if (m_health <= 0)
        {
            return;
        }

        // The setter clamps at 0, so after a killing hit m_health is exactly 0.
        Health -= amount;
        if (m_health <= 0)
        {
            if (m_aiRig != null)
            {
                // The AI's working memory is flagged before the modules hear OnDead.
                m_aiRig.AI.WorkingMemory.SetItem("isDead", true);
            }
            Die();
            RaiseHealthDepletedEvent();
            if (m_resurrectDelay > 0f)
            {
                // Calls Resurrect by name after the delay; health is not restored there, only
                // companion modules are told.
                Invoke("Resurrect", m_resurrectDelay);
            }
        }
    }

    public override void Heal(int amount)
    {
        Health += amount;
    }

    public override void ConsumeEnergy(int amount)
    {
        Energy -= amount;
    }

    public override void RestoreEnergy(int amount)
    {
        Energy += amount;
    }

    /// <summary>
    /// A buff already present is ignored.
    /// </summary>
    public override void AddBuff(Buff buff)
    {
        // A buff is applied to the stats only when it is added, so adding a duplicate cannot apply
        // its effect twice.
        if (!m_buffs.Contains(buff))
        {
            m_buffs.Add(buff);
            buff.Apply(m_stats);
            RaiseBuffsChangedEvent();
        }
    }

    public override void RemoveBuff(Buff buff)
    {
        if (m_buffs.Remove(buff))
        {
            buff.Remove(m_stats);
            RaiseBuffsChangedEvent();
        }
    }

    public override void RemoveBuff(int index)
    {
        // An index outside the list throws, as List indexing does.
        RemoveBuff(m_buffs[index]);
    }

    public override Buff GetBuff(int index)
    {
        return m_buffs[index];
    }
    #endregion

    #region IStatusEffectHandler
    /// <summary>
    /// A stun or a knock-down takes hold only while alive; the creature modules hear it.
    /// </summary>
    public bool OnStunBegin(Character attacker)
    {
        // Returning false tells the caller the stun did not take hold.
        if (m_health <= 0)
        {
            return false;
        }

        // Each module gets the call of the first case its type matches.
        foreach (CustomAIElement module in Modules)
        {
            switch (module)
            {
                case CreatureAggressiveCombatModule aggressive: aggressive.OnStunBegin(attacker); break;
                case CreaturePassiveCombatModule passive: passive.OnStunBegin(attacker); break;
                case CreaturePassiveAnimationModule animation: animation.OnStunBegin(); break;
            }
        }
        return true;
    }

    /// <summary>
    /// Ending a stun is passed on whether or not the character is alive.
    /// </summary>
    public void OnStunEnd()
    {
        foreach (CustomAIElement module in Modules)
        {
            switch (module)
            {
                case CreatureAggressiveCombatModule aggressive: aggressive.OnStunEnd(); break;
                case CreaturePassiveCombatModule passive: passive.OnStunEnd(); break;
                case CreaturePassiveAnimationModule animation: animation.OnStunEnd(); break;
            }
        }
    }

    /// <summary>
    /// Like OnStunBegin: false while dead, otherwise the creature modules hear the knock-down.
    /// </summary>
    public bool OnKnockDownBegin(Character attacker, Vector3 awayFrom)
    {
        if (m_health <= 0)
        {
            return false;
        }

        foreach (CustomAIElement module in Modules)
        {
            switch (module)
            {
                case CreatureAggressiveCombatModule aggressive: aggressive.OnKnockDownBegin(attacker); break;
                case CreaturePassiveCombatModule passive: passive.OnKnockDownBegin(attacker); break;
                case CreaturePassiveAnimationModule animation: animation.OnKnockDownBegin(); break;
            }
        }
        return true;
    }

    public void OnKnockDownEnd()
    {
        foreach (CustomAIElement module in Modules)
        {
            switch (module)
            {
                case CreatureAggressiveCombatModule aggressive: aggressive.OnKnockDownEnd(); break;
                case CreaturePassiveCombatModule passive: passive.OnKnockDownEnd(); break;
                case CreaturePassiveAnimationModule animation: animation.OnKnockDownEnd(); break;
            }
        }
    }
    #endregion

    #region Messages
    /// <summary>
    /// Sent by a hitbox of this character: combat modules hear the attacker, then animation modules
    /// the hit itself.
    /// </summary>
    private void OnHit(AttackHitInfo hitInfo)
    {
        // Two passes: every combat module hears the attacker before any animation module gets the
        // full hit info.
        foreach (CustomAIElement module in Modules)
        {
            switch (module)
            {
                case AICombatModule combat: combat.OnHit(hitInfo.attacker); break;
                case AIPassiveCombatModule passive: passive.OnHit(hitInfo.attacker); break;
                case CreatureAggressiveCombatModule aggressive: aggressive.OnHit(hitInfo.attacker); break;
                case CreaturePassiveCombatModule creature: creature.OnHit(hitInfo.attacker); break;
                case DragonCombatModule dragon: dragon.OnHit(hitInfo.attacker); break;
            }
        }
        foreach (CustomAIElement module in Modules)
        {
            switch (module)
            {
                case CreaturePassiveAnimationModule creature: creature.OnHit(hitInfo); break;
                case DragonAnimationModule dragon: dragon.OnHit(hitInfo); break;
            }
        }
    }

    /// <summary>
    /// Sent by a squad mate (SquadMember).
    /// </summary>
    private void OnAssistanceRequested(GameObject opponent)
    {
        // Only the melee and aggressive creature combat modules answer a call for help.
        foreach (CustomAIElement module in Modules)
        {
            switch (module)
            {
                case AICombatModule combat: combat.OnAssistanceRequested(opponent); break;
                case CreatureAggressiveCombatModule aggressive: aggressive.OnAssistanceRequested(opponent); break;
            }
        }
    }

    private void OnFlee()
    {
        foreach (CustomAIElement module in Modules)
        {
            CreatureAggressiveCombatModule aggressive = module as CreatureAggressiveCombatModule;
            if (aggressive != null)
            {
                aggressive.OnFlee();
            }
        }
    }
    #endregion

    #region Modules
    /// <summary>
    /// The AI's modules; none without a rig.
    /// </summary>
    private IList<CustomAIElement> Modules
    {
        // Without a rig, a new empty array is returned each call, so callers loop zero times.
        get { return m_aiRig != null ? m_aiRig.AI.CustomElements : new CustomAIElement[0]; }
    }

    private void ValidateOpponents()
    {
        foreach (CustomAIElement module in Modules)
        {
            switch (module)
            {
                // The same five combat module types as in OnHit, asked every frame from Update.
                case AICombatModule combat: combat.OnValidateOpponents(); break;
                case AIPassiveCombatModule passive: passive.OnValidateOpponents(); break;
                case CreatureAggressiveCombatModule aggressive: aggressive.OnValidateOpponents(); break;
                case CreaturePassiveCombatModule creature: creature.OnValidateOpponents(); break;
                case DragonCombatModule dragon: dragon.OnValidateOpponents(); break;
            }
        }
    }

    private void Die()
    {
        foreach (CustomAIElement module in Modules)
        {
            switch (module)
            {
                case AICombatModule combat: combat.OnDead(); break;
                case AIPassiveCombatModule passive: passive.OnDead(); break;
                case CreatureAggressiveCombatModule aggressive: aggressive.OnDead(); break;
                case CreaturePassiveCombatModule creature: creature.OnDead(); break;
                // Dragon animation modules hear of the death too, unlike on hits, where only their
                // combat counterparts get the attacker.
                case DragonAnimationModule dragonAnimation: dragonAnimation.OnDead(); break;
                case DragonCombatModule dragon: dragon.OnDead(); break;
            }
        }
    }

    /// <summary>
    /// Only companion melee combat modules are told; other modules are not told of the return.
    /// </summary>
    private void Resurrect()
    {
        foreach (CustomAIElement module in Modules)
        {
            AICompanionMeleeCombatModule companion = module as AICompanionMeleeCombatModule;
            if (companion != null)
            {
                companion.OnResurected();
            }
        }
    }

    private void HandleAvatarChanged()
    {
        // A rebuilt avatar brings a new Animator, so it is looked up again before being handed to
        // the modules that need it.
        m_animator = GetComponentInChildren<Animator>();
        foreach (CustomAIElement module in Modules)
        {
            IRequireRuntimeAnimator animated = module as IRequireRuntimeAnimator;
            if (animated != null)
            {
                animated.SetAnimator(m_animator);
            }
        }
    }
    #endregion
}
