using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using RAIN.Core;
using UnityEngine;

/// <summary>
/// A character the game plays: an enemy, a creature, a companion. Its stats come from its level,
/// attributes and start values, its side from its faction. It is also the bridge between the engine
/// and its AI: hits, stuns, knock-downs, calls for help and death reach the AI's modules through
/// it, a rebuilt avatar gives them the new Animator, and every frame they check their opponents.
/// </summary>
public class AICharacter : Character, IStatusEffectHandler, ICompanionNPC
{
    [SerializeField] private Faction m_faction;
    [SerializeField] private int m_level = 1;
    [SerializeField] private int m_startHealth;
    [SerializeField] private int m_startEnergy;
    [SerializeField] private int m_startCriticalChance;
    [SerializeField] private int m_startCriticalDamage;
    [SerializeField, Range(0, 100)] private int m_maxDamageReduction = 80;
    [SerializeField] private CharacterAttributes m_attributes;
    [SerializeField] private Vector3 m_followOffset;
    /// <summary>
    /// Seconds from death until the modules hear OnResurected (a companion comes back); 0 never.
    /// </summary>
    [SerializeField] private float m_resurrectDelay;

    private CharacterStats m_stats;
    private List<Buff> m_buffs;
    private int m_health;
    private int m_energy;
    private AIRig m_aiRig;
    private Animator m_animator;

    public override ICharacterStats Stats { get { return m_stats; } }
    public override Faction Faction { get { return m_faction; } }
    public override int MaxDamageReduction { get { return m_maxDamageReduction; } }
    public override int BuffCount { get { return m_buffs.Count; } }
    public Vector3 FollowOffset { get { return m_followOffset; } }

    public override int Health
    {
        get { return m_health; }
        set
        {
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
        RPGUtils.CalculateStats(m_stats, m_attributes, m_level, m_startHealth, m_startEnergy, m_startCriticalChance, m_startCriticalDamage, m_buffs);
        Health = m_stats.MaxHealth;
        Energy = m_stats.MaxEnergy;

        RuntimeAvatarGenerator generator = GetComponent<RuntimeAvatarGenerator>();
        if (generator != null)
        {
            generator.CharacterCreated += HandleAvatarChanged;
            generator.CharacterUpdated += HandleAvatarChanged;
        }
    }

    private void Update()
    {
        int buffCount = m_buffs.Count;
        for (int i = 0; i < m_buffs.Count; i++)
        {
            if (m_buffs[i].Update())
            {
                m_buffs[i].Remove(m_stats);
                m_buffs.RemoveAt(i--);
            }
        }
        if (m_buffs.Count != buffCount)
        {
            RaiseBuffsChangedEvent();
        }

        SendToModules("OnValidateOpponents", null);
    }

    #region Character
    /// <summary>
    /// On the hit that empties its health the modules hear OnDead, then HealthDepleted is raised.
    /// </summary>
    protected override void TakeDamage(int amount)
    {
        if (m_health <= 0)
        {
            return;
        }

        Health -= amount;
        if (m_health <= 0)
        {
            if (m_aiRig != null)
            {
                m_aiRig.AI.WorkingMemory.SetItem("isDead", true);
            }
            SendToModules("OnDead", null);
            RaiseHealthDepletedEvent();
            if (m_resurrectDelay > 0f)
            {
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
        RemoveBuff(m_buffs[index]);
    }

    public override Buff GetBuff(int index)
    {
        return m_buffs[index];
    }
    #endregion

    #region IStatusEffectHandler
    public bool OnStunBegin(Character attacker)
    {
        return SendWhileAlive("OnStunBegin", attacker);
    }

    public void OnStunEnd()
    {
        SendToModules("OnStunEnd", null);
    }

    /// <summary>
    /// The animation plays slower by the percentage: 30 gives speed 0.7.
    /// </summary>
    public bool OnSlowDownBegin(Character attacker, int percentage)
    {
        if (m_health <= 0 || m_animator == null)
        {
            return false;
        }
        m_animator.speed = Mathf.Clamp(100f - percentage, 0f, 100f) / 100f;
        return true;
    }

    public void OnSlowDownEnd()
    {
        if (m_animator != null)
        {
            m_animator.speed = 1f;
        }
    }

    public bool OnKnockDownBegin(Character attacker, Vector3 awayFrom)
    {
        return SendWhileAlive("OnKnockDownBegin", attacker);
    }

    public void OnKnockDownEnd()
    {
        SendToModules("OnKnockDownEnd", null);
    }
    #endregion

    #region Messages
    /// <summary>
    /// Sent by a hitbox of this character: combat modules hear the attacker, animation modules the
    /// hit itself.
    /// </summary>
    private void OnHit(AttackHitInfo hitInfo)
    {
        SendToModules("OnHit", hitInfo.attacker);
        SendToModules("OnHit", hitInfo);
    }

    /// <summary>
    /// Sent by a squad mate (SquadMember).
    /// </summary>
    private void OnAssistanceRequested(GameObject opponent)
    {
        SendToModules("OnAssistanceRequested", opponent);
    }

    private void OnFlee()
    {
        SendToModules("OnFlee", null);
    }
    #endregion

    private void Resurrect()
    {
        SendToModules("OnResurected", null);
    }

    private void HandleAvatarChanged()
    {
        m_animator = GetComponentInChildren<Animator>();
        SendToModules("SetAnimator", m_animator);
    }

    private bool SendWhileAlive(string methodName, Character attacker)
    {
        if (m_health <= 0)
        {
            return false;
        }
        SendToModules(methodName, attacker);
        return true;
    }

    /// <summary>
    /// Calls the named method on each module of the AI that has it, as the engine sends a message:
    /// a method with one parameter gets the argument if it is of that type, a method with none is
    /// called too.
    /// </summary>
    private void SendToModules(string methodName, object argument)
    {
        if (m_aiRig == null)
        {
            return;
        }

        foreach (CustomAIElement module in m_aiRig.AI.CustomElements)
        {
            MethodInfo method = module.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).FirstOrDefault(m =>
                m.Name == methodName && (m.GetParameters().Length == 0 || (m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsInstanceOfType(argument))));
            if (method != null)
            {
                method.Invoke(module, method.GetParameters().Length == 0 ? null : new[] { argument });
            }
        }
    }
}
