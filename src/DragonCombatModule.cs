#region Description
// Dragon combat module: manages combat state, attacks, and behavior
#endregion

#region Using declarations
using System.Collections.Generic;
using RAIN.Core;
using RAIN.Debug;
using RAIN.Entities;
using RAIN.Entities.Aspects;
using RAIN.Navigation.Targets;
using RAIN.Serialization;
using UnityEngine;
#endregion // Using declarations

[RAINElement("DragonCombatModule")]
[RAINSerializableClass]
public class DragonCombatModule : CustomAIElement
{
	#region Public properties
	/// <summary>
	/// Read from working memory, which this class writes by key directly.
	/// </summary>
	private bool IsInCombat
	{
		get { return AI.WorkingMemory.GetItem<bool>("isInCombat"); }
	}

	private bool IsDead
	{
		get { return m_character.Health <= 0; }
	}
	#endregion // Public properties

	#region Fields
	private Animator m_animator;
	private Character m_character;
	private CombatController m_combatController;
	private GameObject m_opponent;
	private Character m_opponentCharacter;

	/// <summary>
	/// Filled during a validation pass and emptied at its end.
	/// </summary>
	private Queue<Character> m_enemiesToUnregister = new Queue<Character>();
	private List<Character> m_detectedOpponents = new List<Character>();
	#endregion // Fields

	#region Public
	#region AIElement
	/// <summary>
	/// Requires a CombatController on the body. Seeds memory so reads are valid before any opponent
	/// exists. The health thresholds count down from 100: a specialAttackHealthFreq of 25 gives 75.
	/// </summary>
	public override void AIInit() {
		base.AIInit();
		m_animator = AI.Body.GetComponentInChildren<Animator>();
		m_character = AI.Body.GetComponent<Character>();
		m_combatController = AI.Body.GetComponent<CombatController>();

		m_combatController.TargetChanged += HandleTargetChanged;
		m_combatController.CombatEnded += HandleCombatEnded;

		AI.WorkingMemory.SetItem<float>("distanceToOpponent", float.PositiveInfinity);
		AI.WorkingMemory.SetItem<Vector3>("lastKnownOpponentPosition", AI.Body.transform.position);
		AI.WorkingMemory.SetItem<int>("opponentHealth", 0);
		AI.WorkingMemory.SetItem<int>("nextSpecialAttackHealth", 100 - AI.WorkingMemory.GetItem<int>("specialAttackHealthFreq"));
		AI.WorkingMemory.SetItem<int>("nextTargetChangeHealth", 100 - AI.WorkingMemory.GetItem<int>("changeTargetHealthFreq"));
		UpdateNextSpecialAttackTime();
	}

	/// <summary>
	/// Distances are horizontal. While there is no opponent, the distance reads as infinite and the
	/// opponent's health as zero.
	/// </summary>
	public override void Pre() {
		base.Pre();
			
		if (m_opponent != null)
		{
			var flankingSlotPosition = AI.WorkingMemory.GetItem<Vector3>("flankingSlotPosition");

			AI.WorkingMemory.SetItem<float>("distanceToOpponent", CalculateDistanceToTarget(AI.Body.transform.position, m_opponent.transform.position));
			AI.WorkingMemory.SetItem<float>("distanceToFlankingSlot", CalculateDistanceToTarget(AI.Body.transform.position, flankingSlotPosition));
			AI.WorkingMemory.SetItem<Vector3>("lastKnownOpponentPosition", m_opponent.transform.position);
			AI.WorkingMemory.SetItem<int>("opponentHealth", m_opponentCharacter.Health);
		}
		else
		{
			AI.WorkingMemory.SetItem<float>("distanceToOpponent", float.PositiveInfinity);
			AI.WorkingMemory.SetItem<int>("opponentHealth", 0);
		}
	}
	#endregion AIElement

	/// <summary>
	/// The opponent and opponentFront entries are rewritten on every call, even when the target is
	/// unchanged or the dragon is dead. opponentFront is the opponent's child named attack_marker
	/// if it has one, else the opponent itself.
	/// </summary>
	private void HandleTargetChanged()
	{
		var oldOpponent = m_opponent;

		if (m_opponent != m_combatController.CurrentTarget && !IsDead)
		{
			m_opponentCharacter = null;
			m_opponent = m_combatController.CurrentTarget != null ? m_combatController.CurrentTarget.gameObject : null;

			if (m_opponent != null)
			{
				m_opponentCharacter = m_opponent.GetComponent<Character>();
			}
		}

		if (m_opponent != null)
		{
			var attackMarker = m_opponent.transform.Find("attack_marker");
			AI.WorkingMemory.SetItem<GameObject>("opponent", m_opponent);
			AI.WorkingMemory.SetItem<GameObject>("opponentFront", attackMarker != null ? attackMarker.gameObject : m_opponent);
		}
		else
		{
			AI.WorkingMemory.SetItem<GameObject>("opponent", null);
			AI.WorkingMemory.SetItem<GameObject>("opponentFront", null);
		}

		// Going from no opponent to one schedules the next special attack from this moment.
		if (oldOpponent == null && m_opponent != null)
		{
			UpdateNextSpecialAttackTime();
		}
	}

	/// <summary>
	/// If combat ends while the dragon is alive and memory still says it is in combat, the dragon
	/// switches to searching the last known position. isInCombat is left true.
	/// </summary>
	private void HandleCombatEnded()
	{
		if (!IsDead && IsInCombat) {
			AI.WorkingMemory.SetItem<bool>("goToLastKnowPosition", true);
		}
	}

	/// <summary>
	/// Returns true when the opponent is registered after the call, whether it already was or was
	/// just added. The opponent registers the dragon in turn only on a new registration.
	/// </summary>
	private bool OnRegisterOpponent(Character opponent)
	{
		var result = m_combatController.IsRegistered(opponent);

		if (!result && m_combatController.OnRegisterEnemy(opponent))
		{
			var opponentCombatController = opponent.GetComponent<CombatController>();

			if (opponentCombatController != null)
			{
				opponentCombatController.OnRegisterEnemy(m_character);
			}

			result = true;
		}

		return result;
	}

	private void OnUnregisterOpponent(Character opponent)
	{
		if (m_combatController.OnUnregisterEnemy(opponent))
		{
			var opponentCombatController = opponent.GetComponent<CombatController>();

			if (opponentCombatController != null)
			{
				opponentCombatController.OnUnregisterEnemy(m_character);
			}
		}
	}

	public void OnValidateOpponents()
	{
		if (IsDead)
		{
			return;
		}

		var detectedCharacters = AI.WorkingMemory.GetItem<IList<RAINAspect>>("detectedCharacters");
		var goToLastKnowPosition = AI.WorkingMemory.GetItem<bool>("goToLastKnowPosition");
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

		// While searching the last known position no enemy is unregistered, so losing sight of
		// everyone does not end the fight during the search.
		if (!goToLastKnowPosition)
		{
			foreach (var opponent in m_combatController)
			{
				var opponentCharacter = opponent.GetComponent<Character>();
				var shouldBeRemoved = false;

				// A dead enemy is dropped, and an empty detection list drops them all. Otherwise
				// an enemy stays only if it was detected in this pass.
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
					m_enemiesToUnregister.Enqueue(opponent);
				}
			}
		}

		foreach (var opponent in m_detectedOpponents)
		{
			var isOpponentRegistered = OnRegisterOpponent(opponent);

			// Only the first registered opponent while out of combat wakes the dragon and starts
			// combat, because isInCombat is set here and read from memory on the next iteration.
			// This also cancels any search.
			if (isOpponentRegistered && !IsInCombat)
			{
				var isSleeping = m_animator.GetBool("IsSleeping");

				if (isSleeping) {
					m_animator.SetTrigger("WakeUp");
				}

				UpdateNextSpecialAttackTime();
				AI.WorkingMemory.SetItem<bool>("isInCombat", true);
				AI.WorkingMemory.SetItem<bool>("goToLastKnowPosition", false);
			}
		}

		// Unregistration runs after registration and outside the enumeration of the controller's
		// enemies.
		while (m_enemiesToUnregister.Count > 0)
		{
			OnUnregisterOpponent(m_enemiesToUnregister.Dequeue());
		}
	}

	/// <summary>
	/// Enemies and neutral characters that hit the dragon become opponents. A first hit outside
	/// combat also starts a search, from the current opponent's position, or from the dragon's own
	/// position if no opponent is set yet.
	/// </summary>
	public void OnHit(Character attacker)
	{
		if (RPGUtils.AreCharactersEnemies(m_character, attacker) || RPGUtils.AreCharactersNeutral(m_character, attacker))
		{
			if (!IsDead)
			{
				if (!IsInCombat)
				{
					OnRegisterOpponent(attacker);
					UpdateNextSpecialAttackTime();
					AI.WorkingMemory.SetItem<bool>("isInCombat", true);
					AI.WorkingMemory.SetItem<bool>("goToLastKnowPosition", true);
					AI.WorkingMemory.SetItem<Vector3>("lastKnownOpponentPosition", m_opponent != null ? m_opponent.transform.position : AI.Body.transform.position);
				}
				else
				{
					OnRegisterOpponent(attacker);
				}
			}
		}
	}

	/// <summary>
	/// Takes the dragon out of each opponent's enemy list and switches off its RAIN entity,
	/// movement and each child hitbox. It then resets layer and tag and clears the combat flags and
	/// opponent entries in memory.
	/// </summary>
	public void OnDead()
	{
		foreach (var opponent in m_combatController)
		{
			var combatController = opponent.GetComponent<CombatController>();

			if (combatController != null)
			{
				combatController.OnUnregisterEnemy(m_character);
			}
		}

		var rig = AI.Body.GetComponentInChildren<EntityRig>();

		if (rig != null)
		{
			rig.Entity.IsActive = false;
		}

		var controller = AI.Body.GetComponent<CharacterController>();

		if (controller != null)
		{
			controller.enabled = false;
		}

		var hitboxes = AI.Body.GetComponentsInChildren<CharacterHitbox>();

		foreach (var hitbox in hitboxes)
		{
			hitbox.gameObject.SetActive(false);
		}

		AI.Body.layer = 0;
		AI.Body.tag = "Untagged";

		AI.WorkingMemory.SetItem<bool>("isInCombat", false);
		AI.WorkingMemory.SetItem<bool>("goToLastKnowPosition", false);
		AI.WorkingMemory.SetItem<GameObject>("opponent", null);
		AI.WorkingMemory.SetItem<GameObject>("opponentFront", null);
	}

	/// <summary>
	/// A switch is requested only when there are two or more enemies.
	/// </summary>
	public void AssignRandomTarget()
	{
		if (m_combatController.EnemyCount > 1)
		{
			m_combatController.AssignRandomTarget();
		}
	}
	#endregion // Public

	#region Protected
	#endregion // Protected

	#region Private
	/// <summary>
	/// Schedules the next special attack 20 to 80 seconds ahead: at time 100 with Random.value 0.5
	/// it falls at 150.
	/// </summary>
	private void UpdateNextSpecialAttackTime()
	{
		AI.WorkingMemory.SetItem<float>("nextSpecialAttackTime", TimeManager.time + 20f + Random.value * 60f);
	}

	private float CalculateDistanceToTarget(Vector3 self, Vector3 target)
	{
		target.y = self.y;

		return Vector3.Distance(self, target);
	}

	/// <summary>
	/// A null character is out of range, and no anchor or a non-positive limit means unlimited
	/// range. Otherwise squared lengths are compared, so with the anchor at the origin and a limit
	/// of 10, a character at (6,0,8) is exactly in range.
	/// </summary>
	private bool IsOpponentInFollowRange(Character character, Vector3? wanderAnchor, float maxFollowDistance)
	{
		if (character == null)
		{
			return false;
		}

		if (!wanderAnchor.HasValue || maxFollowDistance <= 0f)
		{
			return true;
		}

		return (character.transform.position - wanderAnchor.Value).sqrMagnitude <= maxFollowDistance * maxFollowDistance;
	}

	/// <summary>
	/// Takes the anchor's position from a Vector3, Transform, GameObject or NavigationTarget.
	/// Anything else, or no value, gives null, which means no leash.
	/// </summary>
	private Vector3? GetWanderAnchor()
	{
		var wanderAnchor = AI.WorkingMemory.GetItem("wanderAnchor");

		if (wanderAnchor == null)
		{
			return null;
		}

		if (wanderAnchor is Vector3)
		{
			return (Vector3)wanderAnchor;
		}

		if (wanderAnchor is Transform)
		{
			return ((Transform)wanderAnchor).position;
		}

		if (wanderAnchor is GameObject)
		{
			return ((GameObject)wanderAnchor).transform.position;
		}

		if (wanderAnchor is NavigationTarget)
		{
			return ((NavigationTarget)wanderAnchor).Position;
		}

		return null;
	}
	#endregion // Private
}
