/*
 * Companion melee combat. Each tick, Pre copies combat state into working memory, picks the point
 * the companion should stand at in front of its opponent, and drives the animator's exploration
 * and combat transitions. OnValidateOpponents rebuilds the list of detected enemies inside the
 * leash around the wander anchor. It registers each of them mutually and unregisters registered
 * enemies that died or are no longer detected. OnResurected reverses the body changes that OnDead
 * makes.
 */
#region Description
#endregion

#region Using declarations
using System.Collections.Generic;
using RAIN.Core;
using RAIN.Action;
using RAIN.Entities.Aspects;
using RAIN.Navigation.Targets;
using RAIN.Serialization;
using UnityEngine;
#endregion // Using declarations

[RAINSerializableClass, RAINElement("AICompanionMeleeCombatModule")]
public class AICompanionMeleeCombatModule : AIMeleeCombatModule
{
	#region Fields
	private List<Character> m_detectedOpponents = new List<Character>();
	private Queue<Character> m_opponentsToUnregister = new Queue<Character>();
	#endregion // Fields

	#region Public
	#region AIElement
	public override void Pre()
	{
		// Skipped while dead, so memory keeps the values from the last living tick.
		if (IsDead)
		{
			return;
		}

		m_combatController.IsAlerted = GoToLastKnowPosition;
		IsInCombat = m_combatController.IsInCombat;

		if (m_opponent != null)
		{
			var flankingSlotPosition = AI.WorkingMemory.GetItem<Vector3>("flankingSlotPosition");
			var opponentAttackSlot = AI.WorkingMemory.GetItem<int>("opponentAttackSlot");

			// A negative slot means none is held yet. One is requested from the opponent's attack
			// harkness and stored, so later ticks reuse it.
			if (opponentAttackSlot < 0 && m_opponentAttackHarkness != null)
			{
				m_opponentAttackHarkness.OccupyAttackSlot(out opponentAttackSlot);
				AI.WorkingMemory.SetItem<int>("opponentAttackSlot", opponentAttackSlot);
			}

			// With a slot, the front point is that slot's position. Otherwise it falls back to the
			// opponentAttackMarker object in memory, which must then be set.
			if (opponentAttackSlot >= 0 && m_opponentAttackHarkness != null)
			{
				AI.WorkingMemory.SetItem<Vector3>("opponentFront", m_opponentAttackHarkness.GetAttackSlotPosition(opponentAttackSlot));
			}
			else
			{
				var opponentAttackMarker = AI.WorkingMemory.GetItem<GameObject>("opponentAttackMarker");
				AI.WorkingMemory.SetItem<Vector3>("opponentFront", opponentAttackMarker.transform.position);
			}

			AI.WorkingMemory.SetItem<float>("distanceToOpponent", CalculateDistanceToTarget(AI.Body.transform.position, m_opponent.transform.position));
			AI.WorkingMemory.SetItem<float>("distanceToFlankingSlot", CalculateDistanceToTarget(AI.Body.transform.position, flankingSlotPosition));
			AI.WorkingMemory.SetItem<Vector3>("lastKnownOpponentPosition", m_opponent.transform.position);
			AI.WorkingMemory.SetItem<int>("opponentHealth", m_opponentCharacter.Health);
			AI.WorkingMemory.SetItem<bool>("isActiveTarget", true);
		}
		else
		{
			// With no opponent, an infinite distance makes any "within range" comparison on
			// distanceToOpponent false.
			AI.WorkingMemory.SetItem<float>("distanceToOpponent", float.PositiveInfinity);
			AI.WorkingMemory.SetItem<int>("opponentHealth", 0);
			AI.WorkingMemory.SetItem<bool>("isActiveTarget", false);
		}
		// Without an animator these flags read as false.
		AI.WorkingMemory.SetItem<bool>("isDodging", m_animator != null ? m_animator.GetBool("IsDodging") : false);
		AI.WorkingMemory.SetItem<bool>("isHit", m_animator != null ? m_animator.GetBool("IsHit") : false);
		AI.WorkingMemory.SetItem<bool>("isAttacking", m_animator != null ? m_animator.GetBool("IsAttacking") : false);
		AI.WorkingMemory.SetItem<bool>("isBlocking", m_animator != null ? m_animator.GetBool("IsBlocking") : false);

		if (m_animator != null)
		{
			// Each trigger is reset whenever its condition is false, so a trigger set on an
			// earlier tick cannot fire a transition after the situation changed.
			if (!IsInCombat && IsInCombatStance && !GoToLastKnowPosition)
			{
				m_animator.SetTrigger("EnterExploration");
			}
			else
			{
				m_animator.ResetTrigger("EnterExploration");
			}

			if (IsInCombat && !IsInCombatStance)
			{
				m_animator.SetTrigger("EnterCombat");
			}
			else
			{
				m_animator.ResetTrigger("EnterCombat");
			}
		}
	}
	#endregion AIElement

	public override void OnValidateOpponents()
	{
		if (IsDead)
		{
			return;
		}

		var detectedCharacters = AI.WorkingMemory.GetItem<IList<RAINAspect>>("detectedCharacters");
		var maxFollowDistance = AI.WorkingMemory.GetItem<float>("maxFollowDistance");
		var wanderAnchor = GetWanderAnchor();

		m_detectedOpponents.Clear();

		if (detectedCharacters != null)
		{
			foreach (var detectedCharacter in detectedCharacters)
			{
				if (detectedCharacter == null || detectedCharacter.Entity.Form == null) {
						continue;
				}

				var character = detectedCharacter.Entity.Form.GetComponent<Character>();
	
				if (RPGUtils.AreCharactersEnemies(m_character, character) && IsOpponentInFollowRange(character, wanderAnchor, maxFollowDistance))
				{
					m_detectedOpponents.Add(character);
				}
			}
		}

		foreach (var opponent in m_combatController)
		{
			var opponentCharacter = opponent.GetComponent<Character>();
			var shouldBeRemoved = false;

			// An empty detection list drops every registered enemy. Otherwise an enemy stays only
			// if it is alive and in this pass's detected list.
			if ((opponentCharacter != null && opponentCharacter.Health <= 0) || m_detectedOpponents.Count == 0)
			{
				shouldBeRemoved = true;
			}
			else
			{
				shouldBeRemoved = true;

				foreach (var detectedCharacter in m_detectedOpponents)
				{
					if (detectedCharacter == opponent)
					{
						shouldBeRemoved = false;
						break;
					}
				}
			}

			if (shouldBeRemoved)
			{
				// Removals are queued and applied after the registrations, so the controller's
				// enemy collection is not changed while it is being enumerated.
				m_opponentsToUnregister.Enqueue(opponent);
			}
		}

		foreach (var opponent in m_detectedOpponents)
		{
			OnRegisterOpponent(opponent);
		}

		while (m_opponentsToUnregister.Count > 0)
		{
			OnUnregisterOpponent(m_opponentsToUnregister.Dequeue());
		}
	}
	#endregion // Public

	#region Protected
	#endregion // Protected

	#region Private
	/// <summary>
	/// Restores full health and energy, movement, layer and tag, and sets the isDead memory flag to
	/// false.
	/// </summary>
	public void OnResurected()
	{
		m_character.Heal(m_character.Stats.MaxHealth);
		m_character.RestoreEnergy(m_character.Stats.MaxEnergy);
		m_characterController.enabled = true;
		AI.Body.layer = 11;
		AI.Body.tag = "Companion";
		AI.WorkingMemory.SetItem<bool>("isDead", false);
	}
	#endregion // Private
}
