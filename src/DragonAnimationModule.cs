/*
 * Drives a dragon's Animator from the RAIN AI. AIInit can start it asleep, and Pre exposes the
 * sleeping state to working memory. Post turns the animator's movement and rotation parameters
 * into a smoothed MoveInput and a ShouldMove flag. OnHit wakes the dragon and picks a directional
 * hit reaction from where the opponent stands, and OnDead clears a pending hit trigger.
 */
using UnityEngine;
using RAIN.Core;
using RAIN.Serialization;

[RAINSerializableClass, RAINElement("DragonAnimationModule")]
public class DragonAnimationModule : CustomAIElement { 
	#region Fields
	private Animator m_animator;
	#endregion // Fields

	#region Constructors
	public DragonAnimationModule()
	{
	}
	#endregion // Constructors

	#region Public
	#region AIElement
	public override void AIInit() {
		base.AIInit();
		m_animator = AI.Body.GetComponentInChildren<Animator>();
		var sleepOnStart = AI.WorkingMemory.GetItem<bool>("sleepOnStart");
		var canSleep = AI.WorkingMemory.GetItem<bool>("canSleep");

		if (sleepOnStart && canSleep)
		{
			m_animator.SetTrigger("Sleep");
		}
	}

	public override void Pre() {
		base.Pre();
		AI.WorkingMemory.SetItem<bool>("isSleeping", m_animator.GetBool("IsSleeping"));
	}

	public override void Post() {
		base.Post();

		var moveDir = new Vector2(
			m_animator.GetFloat("MoveVertical"),
			m_animator.GetFloat("MoveHorizontal"));
		var rotationSpeed = m_animator.GetFloat("RotationSpeed");
		var moveSpeed = moveDir.magnitude;
		// Movement of 0.1 or less counts as standing still. When the dragon is rotating faster
		// than 10, it still moves, at turnWalkSpeed.
		var shouldMove = Mathf.Abs(moveSpeed) > 0.1f;
		if (!shouldMove && Mathf.Abs(rotationSpeed) > 10)
		{
			moveSpeed = AI.WorkingMemory.GetItem<float>("turnWalkSpeed");
			shouldMove = true;
		}

		// MoveInput moves toward the target by at most 8 per second. At a delta of 0.02 the step
		// is 0.16, so going from 0 to 1 takes seven calls.
		var currentMoveInput = Mathf.MoveTowards(m_animator.GetFloat("MoveInput"), moveSpeed, 8f * TimeManager.deltaTime);
		m_animator.SetFloat("MoveInput", currentMoveInput);
		m_animator.SetBool("ShouldMove", shouldMove);
	}
	#endregion // AIElement

	public void OnHit(AttackHitInfo hitInfo)
	{
		var opponent = AI.WorkingMemory.GetItem<GameObject>("opponent");
		var isSleeping = m_animator.GetBool("IsSleeping");

		if (isSleeping) {
			m_animator.SetTrigger("WakeUp");
		}

		if (hitInfo.canStagger && !m_animator.GetBool("IsAttacking"))
		{
			if (opponent != null)
			{
				var dirToOpponent = opponent.transform.position - AI.Body.transform.position;
				// The dot product is near 1 when the opponent is in front and near -1 when it is
				// behind. Front gives HitID 0 and behind gives 1. The sides give 2 for the local
				// right (x >= 0) and 3 for the left, so an opponent straight to the right gives a
				// dot of 0 and HitID 2.
				var angleToOponent = Vector3.Dot(dirToOpponent.normalized, AI.Body.transform.forward);

				if (Utility.WithinRange(angleToOponent, 0.5f, 1f))
				{
					m_animator.SetInteger("HitID", 0);
				}
				else if (Utility.WithinRange(angleToOponent, -.5f, .5f))
				{
					var local = AI.Body.transform.InverseTransformPoint(opponent.transform.position);
					m_animator.SetInteger("HitID", local.x >= 0 ? 2 : 3);
				}
				else if (Utility.WithinRange(angleToOponent, -1f, -0.5f))
				{
					m_animator.SetInteger("HitID", 1);
				}

				m_animator.SetTrigger("Hit");
			}
			else
			{
				// With no opponent, one of the reactions 0 to 3 is picked, since the integer Range
				// excludes its upper bound.
				m_animator.SetInteger("HitID", Random.Range(0,4));
				m_animator.SetTrigger("Hit");
			}
		}
	}

	public void OnDead(){
		m_animator.ResetTrigger("Hit");
	}
	#endregion // Public
}
