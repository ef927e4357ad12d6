/*
 * Base class for RAIN AI combat elements. AIInit caches the body's Animator, Character,
 * CharacterController and AICombatController, then subscribes to the controller's target-change
 * and combat start and end events; subclasses react through the empty virtual hooks. Combat state
 * lives in the AI's working memory and is read through the properties, under keys that subclasses
 * write each tick. The registration helpers keep both sides' enemy lists in step, and OnDead takes
 * the body out of combat.
 */
#region Description
#endregion

#region Using declarations
using RAIN.Core;
using RAIN.Action;
using RAIN.Entities;
using RAIN.Entities.Aspects;
using RAIN.Navigation.Targets;
using RAIN.Serialization;
using UnityEngine;
#endregion // Using declarations

[RAINSerializableClass, RAINElement("AICombatModule(Abstract)")]
public class AICombatModule : CustomAIElement, IRequireRuntimeAnimator
{
	#region Public properties
	public bool IsInCombatStance
	{
		// Shares the "isInCombatStance" working-memory entry, so behaviour-tree nodes and this
		// code see one value.
		get { return AI.WorkingMemory.GetItem<bool>("isInCombatStance"); }
		set { AI.WorkingMemory.SetItem<bool>("isInCombatStance", value); }
	}

	public bool IsInCombat
	{
		get { return AI.WorkingMemory.GetItem<bool>("isInCombat"); }
		protected set { AI.WorkingMemory.SetItem<bool>("isInCombat", value); }
	}

	public bool IsActiveTarget
	{
		get { return AI.WorkingMemory.GetItem<bool>("isActiveTarget"); }
	}

	/// <summary>
	/// Taken from the character's health, not from memory: zero or negative health counts as dead.
	/// </summary>
	public bool IsDead
	{
		get { return m_character.Health <= 0; }
	}

	public float DistanceToOpponent
	{
		get { return AI.WorkingMemory.GetItem<float>("distanceToOpponent"); }
	}

	public GameObject Opponent
	{
		get { return m_opponent; }
	}
	#endregion // Public properties

	#region Fields
	protected Animator m_animator;
	protected Character m_character;
	protected CharacterController m_characterController;
	protected AICombatController m_combatController;
	protected GameObject m_opponent;
	protected Character m_opponentCharacter;
	protected CombatController m_opponentCombatController;
	#endregion // Fields

	#region Public
	#region AIElement
	/// <summary>
	/// Requires an AICombatController on the body, because the event subscriptions below
	/// dereference it.
	/// </summary>
	public override void AIInit() {
		base.AIInit();
		m_animator = AI.Body.GetComponentInChildren<Animator>();
		m_character = AI.Body.GetComponent<Character>();
		m_characterController = AI.Body.GetComponent<CharacterController>();
		m_combatController = AI.Body.GetComponent<AICombatController>();

		m_combatController.TargetChanged += HandleTargetChanged;
		m_combatController.CombatStarted += HandleCombatStarted;
		m_combatController.CombatEnded += HandleCombatEnded;
	}
	#endregion AIElement

	protected virtual void HandleCombatStarted()
	{
	}

	protected virtual void HandleCombatEnded()
	{
	}

	public virtual void OnValidateOpponents()
	{
	}

	public virtual void OnHit(Character attacker)
	{
	}

	public virtual void OnAssistanceRequested(GameObject opponent)
	{
	}

	/// <summary>
	/// Does nothing once dead or when the target is unchanged. Otherwise the cached opponent
	/// components are cleared first, so a null target leaves all three opponent fields null.
	/// </summary>
	protected virtual void HandleTargetChanged()
	{
		if (m_opponent != m_combatController.CurrentTarget && !IsDead)
		{
			m_opponentCombatController = null;
			m_opponentCharacter = null;
			m_opponent = m_combatController.CurrentTarget != null ? m_combatController.CurrentTarget.gameObject : null;

			if (m_opponent != null)
			{
				m_opponentCharacter = m_opponent.GetComponent<Character>();
				m_opponentCombatController = m_opponent.GetComponent<CombatController>();
			}
		}
	}

	/// <summary>
	/// The opponent registers this character in turn only when this side's registration succeeds.
	/// An opponent without a CombatController is registered one-sidedly.
	/// </summary>
	protected void OnRegisterOpponent(Character opponent)
	{
		if (m_combatController.OnRegisterEnemy(opponent))
		{
			var opponentCombatController = opponent.GetComponent<CombatController>();

			if (opponentCombatController != null)
			{
				opponentCombatController.OnRegisterEnemy(m_character);
			}
		}
	}

	/// <summary>
	/// Mirrors OnRegisterOpponent: the opponent side is unregistered only if this side actually
	/// removed it.
	/// </summary>
	protected void OnUnregisterOpponent(Character opponent)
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
	#endregion // Public

	#region Protected
	/// <summary>
	/// Moves the target to the caller's height so the distance is horizontal: self (0,0,0) and
	/// target (3,5,4) give 5.
	/// </summary>
	protected float CalculateDistanceToTarget(Vector3 self, Vector3 target)
	{
		target.y = self.y;

		return Vector3.Distance(self, target);
	}

	/// <summary>
	/// A null character is never in range. A missing anchor or a non-positive limit means no leash.
	/// Otherwise squared lengths are compared: with the anchor at the origin, a limit of 10 and a
	/// character at (6,0,8), 100 &lt;= 100 gives in range.
	/// </summary>
	protected bool IsOpponentInFollowRange(Character character, Vector3? wanderAnchor, float maxFollowDistance)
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
	/// Handles an anchor stored as a Vector3, Transform, GameObject or NavigationTarget. Any other
	/// type, or no value, gives null, which IsOpponentInFollowRange treats as unlimited range.
	/// </summary>
	protected Vector3? GetWanderAnchor()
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
	#endregion // Protected

	#region Private
	/// <summary>
	/// Removes this character from each registered opponent's enemy list, deactivates the rig's
	/// RAIN entity if there is one, disables movement and resets layer and tag. This controller's
	/// own enemy list is left as it is.
	/// </summary>
	public virtual void OnDead()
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

		m_characterController.enabled = false;
		AI.Body.layer = 0;
		AI.Body.tag = "Untagged";
	}

	public void SetAnimator(Animator animator)
	{
		m_animator = animator;
	}
	#endregion // Private
}
