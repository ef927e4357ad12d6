/*
 * Routes animation callbacks to named unarmed attack triggers. Start gives every listed trigger
 * this object's Character as its attacker. OnMeleeAttackBegin looks up a trigger by ID, remembers
 * it and enables its collision; OnMeleeAttackEnd disables the remembered trigger.
 */
using UnityEngine;
using UnityEngine.Serialization;
using System.Collections.Generic;

public class UnarmedAttackController : MonoBehaviour
{
	/// <summary>
	/// The former serialized name keeps older scenes and prefabs bound to this list.
	/// </summary>
	[SerializeField][FormerlySerializedAs("m_meleeTriggers")] private List<UnarmedAttackStatus> m_unarmedAttackTriggers;

	private UnarmedAttackStatus m_activeTrigger;

	public List<UnarmedAttackStatus> UnarmedAttackTriggers { get { return m_unarmedAttackTriggers; } }

	private void Start()
	{
		Character character = GetComponent<Character>();

		foreach (UnarmedAttackStatus unarmedAttackTrigger in m_unarmedAttackTriggers)
		{
			// Triggers have no attacker until this runs, so attacks begun before Start find none
			// set.
			unarmedAttackTrigger.SetAttacker(character);
		}
	}

	/// <summary>
	/// Should be called by an object's animator. Enables the collider of the matching trigger.
	/// </summary>
	public void OnMeleeAttackBegin(string triggerID)
	{
		// Find returns the first trigger with a matching ID, so with duplicate IDs the first one
		// wins. An unknown ID stores null, and a trigger that was already active is no longer
		// remembered and is not disabled.
		m_activeTrigger = m_unarmedAttackTriggers.Find((UnarmedAttackStatus trigger) => { return trigger.ID == triggerID; });

		if (m_activeTrigger != null)
		{
			m_activeTrigger.OnEnableCollision();
		}
	}

	/// <summary>
	/// Should be called by an object's animator to end an attack. Disables the collider of member triggers.
	/// </summary>
	public void OnMeleeAttackEnd()
	{
		// The remembered trigger is not cleared, so repeated end calls disable the same trigger
		// again.
		if (m_activeTrigger != null)
        {
			m_activeTrigger.OnDisableCollision();
		}
	}

	private void Reset()
	{
		m_unarmedAttackTriggers = new List<UnarmedAttackStatus>();
	}
}
