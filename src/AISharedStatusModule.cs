/*
 * Copies the character's health, stamina and their maxima into RAIN working memory at
 * initialisation and on every tick, along with stun and knock-down flags read from the animator.
 * Pre also turns stamina regeneration off while the animator reports blocking or being hit. With
 * no animator every animator flag reads false, and SetAnimator can supply one after AIInit.
 */
using RAIN.Core;
using RAIN.Serialization;
using UnityEngine;

[RAINSerializableClass]
[RAINElement("AISharedStatusModule")]
public class AISharedStatusModule : CustomAIElement, IRequireRuntimeAnimator
{
	private Animator m_animator = null;
	private Character m_character = null;


	public override void AIInit()
	{
		base.AIInit();
		
		m_animator = AI.Body.GetComponentInChildren<Animator>();
		m_character = AI.Body.GetComponent<Character>();

		AI.WorkingMemory.SetItem<int>("health", m_character.Health);
		AI.WorkingMemory.SetItem<int>("stamina", m_character.Energy);
		AI.WorkingMemory.SetItem<int>("maxHealth", m_character.Stats.MaxHealth);
		AI.WorkingMemory.SetItem<int>("maxStamina", m_character.Stats.MaxEnergy);
		// isDead is set to false here and not updated anywhere in this class.
		AI.WorkingMemory.SetItem<bool>("isDead", false);
		AI.WorkingMemory.SetItem<bool>("isStunned", false);
		AI.WorkingMemory.SetItem<bool>("isKnockedDown", false);
	}
	
	
	public override void Pre()
	{
		base.Pre();

		bool isBlocking = m_animator != null ? m_animator.GetBool("IsBlocking") : false;
		bool isHit = m_animator != null ? m_animator.GetBool("IsHit") : false;
		bool isStunned = m_animator != null ? m_animator.GetBool("IsStunned") : false;
		bool isKnockedDown = m_animator != null ? m_animator.GetBool("IsKnockedDown") : false;

		// Regeneration is allowed only when the character is neither blocking nor hit; blocking
		// alone is enough to stop it.
		m_character.AllowEnergyRegen = !isBlocking && !isHit;

		// Refreshed every tick, so stat changes made after initialisation, including new maxima,
		// reach memory as well.
		AI.WorkingMemory.SetItem<int>("health", m_character.Health);
		AI.WorkingMemory.SetItem<int>("stamina", m_character.Energy);
		AI.WorkingMemory.SetItem<int>("maxHealth", m_character.Stats.MaxHealth);
		AI.WorkingMemory.SetItem<int>("maxStamina", m_character.Stats.MaxEnergy);
		AI.WorkingMemory.SetItem<bool>("isStunned", isStunned);
		AI.WorkingMemory.SetItem<bool>("isKnockedDown", isKnockedDown);
	}

    public void SetAnimator(Animator animator) { m_animator = animator; }
}
