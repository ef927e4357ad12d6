/*
 * Copies a creature's Character stats and Animator state into RAIN working memory every tick:
 * health and its percentage, stamina taken from Energy, both maxima, and the stun flag. It also
 * blocks energy regeneration while the Animator's IsHit parameter is set.
 */
using UnityEngine;
using RAIN.Core;
using RAIN.Serialization;

[RAINSerializableClass, RAINElement("CreatureSharedStatusModule")]
public class CreatureSharedStatusModule : CustomAIElement
{

    Animator m_animator;
    Character m_character;

    #region CustomAIElement

    public override void AIInit()
    {
        base.AIInit();

        m_animator = AI.Body.GetComponentInChildren<Animator>();
        m_character = AI.Body.GetComponent<Character>();

        AI.WorkingMemory.SetItem<int>("health", m_character.Health);
        AI.WorkingMemory.SetItem<int>("stamina", m_character.Energy);
        AI.WorkingMemory.SetItem<int>("maxHealth", m_character.Stats.MaxHealth );
        AI.WorkingMemory.SetItem<int>("maxStamina", m_character.Stats.MaxEnergy);
        // This class only ever sets "isDead" to false.
        AI.WorkingMemory.SetItem<bool>("isDead", false);
        AI.WorkingMemory.SetItem<bool>("isStunned", false);
    }

    public override void Pre()
    {
        base.Pre();

        // With no Animator, both flags count as false.
        bool isHit = m_animator != null ? m_animator.GetBool("IsHit") : false;
        bool isStun = m_animator != null ? m_animator.GetBool("IsStunned") : false;

        m_character.AllowEnergyRegen = !isHit;

        AI.WorkingMemory.SetItem<int>("health", m_character.Health);
        // Example: health 37 of 120 gives 30.83, which is truncated to 30.
        AI.WorkingMemory.SetItem<int>("healthPercentage", (int)( (float)m_character.Health / m_character.Stats.MaxHealth * 100.0f ));
        AI.WorkingMemory.SetItem<int>("stamina", m_character.Energy);
        AI.WorkingMemory.SetItem<int>("maxHealth", m_character.Stats.MaxHealth);
        AI.WorkingMemory.SetItem<int>("maxStamina", m_character.Stats.MaxEnergy);
        AI.WorkingMemory.SetItem<bool>("isStunned", isStun);
    }

    #endregion

}
