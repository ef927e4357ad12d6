/*
 * Drives a ranged fighter on top of its base combat module. Each tick Pre copies combat state,
 * distances and the opponent's health into RAIN working memory, blends the aim IK weight and fires
 * stance triggers on the animator. When a fight starts it finds the aim IK rig and asks its squad
 * for help. Being hit or asked for help either adds the attacker as an opponent, when already
 * fighting, or sends the character to investigate where the attacker stood. The
 * goToLastKnowPosition flag keeps the combat controller alerted and holds off the return to
 * exploration stance while it is set.
 */
using RAIN.Core;
using RAIN.Serialization;
using UnityEngine;

[RAINSerializableClass]
[RAINElement("AIRangedCombatModule(Abstract)")]
public class AIRangedCombatModule : AICombatModule
{
    /// <summary>
    /// Looked up on the first combat start, so aim blending in Pre is skipped until then.
    /// </summary>
    protected RootMotion.FinalIK.AimIK m_aimIK = null;

    /// <summary>
    /// Maps distance to the opponent onto a multiplier for the aim weight; AIInit clears it, so it
    /// only takes effect if set after initialisation.
    /// </summary>
    public AnimationCurve AimStrengthByDistance { set; get; }


    /// <summary>
    /// Read every tick by Pre to set the controller's alert state; set by OnInvestigateArea and
    /// cleared by OnDead.
    /// </summary>
    protected bool GoToLastKnowPosition
    {
        get { return AI.WorkingMemory.GetItem<bool>("goToLastKnowPosition"); }
        set { AI.WorkingMemory.SetItem<bool>("goToLastKnowPosition", value); }
    }


    public override void AIInit()
    {
        base.AIInit();

        IsInCombat = false;
        AimStrengthByDistance = null;

        AI.WorkingMemory.SetItem<bool>("isDodging", false);
        AI.WorkingMemory.SetItem<bool>("isHit", false);
        AI.WorkingMemory.SetItem<float>("distanceToOpponent", float.PositiveInfinity);
        // Starts at the character's own position, so an investigation before any sighting leads
        // back to where it stands.
        AI.WorkingMemory.SetItem<Vector3>("lastKnownOpponentPosition", AI.Body.transform.position);
        AI.WorkingMemory.SetItem<int>("opponentHealth", 0);
        AI.WorkingMemory.SetItem<bool>("isActiveTarget", false);
    }
	

    //----------------------------------------
    // Combat events
    //----------------------------------------
    protected override void HandleCombatStarted()
    {
        if (!IsDead)
        {
            // Cached after the first successful lookup; a null result is tried again on the next
            // combat start.
            if (m_aimIK == null)
            {
                m_aimIK = AI.Body.GetComponentInChildren<RootMotion.FinalIK.AimIK>();
            }

            SquadMember squadMember = AI.Body.GetComponent<SquadMember>();

            if (squadMember != null)
            {
                squadMember.RequestAssistance(m_opponent);
            }
        }
    }

    protected override void HandleTargetChanged()
    {
        base.HandleTargetChanged();

        AI.WorkingMemory.SetItem<GameObject>("opponent", m_opponent);
    }
    
    public override void Pre()
	{
		base.Pre();

        // set combat controller properties
        m_combatController.IsAlerted = GoToLastKnowPosition;
        // The combat flag copied here each tick drives the stance triggers further down.
        IsInCombat = m_combatController.IsInCombat;

        if (m_opponent != null)
        {
            // The flanking slot is only read from memory here, and its distance is flattened the
            // same way as the opponent's.
            Vector3 cachedFlankingSlotPosition = AI.WorkingMemory.GetItem<Vector3>("flankingSlotPosition");

            AI.WorkingMemory.SetItem<float>("distanceToOpponent", CalculateDistanceToTarget(AI.Body.transform.position, m_opponent.transform.position));
            AI.WorkingMemory.SetItem<float>("distanceToFlankingSlot", CalculateDistanceToTarget(AI.Body.transform.position, cachedFlankingSlotPosition));
            AI.WorkingMemory.SetItem<Vector3>("lastKnownOpponentPosition", m_opponent.transform.position);
            AI.WorkingMemory.SetItem<int>("opponentHealth", m_opponentCharacter.Health);

            if(m_opponentCombatController != null)
            {
                // The character counts as the active target when the opponent is targeting it or
                // has no other enemy; an opponent without a combat controller is treated as
                // active.
                AI.WorkingMemory.SetItem<bool>("isActiveTarget", m_opponentCombatController.CurrentTarget == m_character ||  m_opponentCombatController.EnemyCount == 1);
            }
            else
            {
                AI.WorkingMemory.SetItem<bool>("isActiveTarget", true);
            }

            AI.WorkingMemory.SetItem<bool>("isFacingOpponent", CheckIfFacingOpponent());
        }
        else
        {
            AI.WorkingMemory.SetItem<float>("distanceToOpponent", float.PositiveInfinity);
            AI.WorkingMemory.SetItem<int>("opponentHealth", 0);
            AI.WorkingMemory.SetItem<bool>("isActiveTarget", false);
            AI.WorkingMemory.SetItem<bool>("isFacingOpponent", false);
        }


        // set character dodge state & hit properties
        AI.WorkingMemory.SetItem<bool>("isDodging", m_animator != null ? m_animator.GetBool("IsDodging") : false);
        AI.WorkingMemory.SetItem<bool>("isHit", m_animator != null ? m_animator.GetBool("IsHit") : false);

        // set IK Aim strength
        if (m_aimIK != null && m_animator != null)
        {
            float aimStrength = 1.0f;

            if (AimStrengthByDistance != null && m_opponent != null)
            {
                float distToOpponent = Vector3.Distance(AI.Body.transform.position, m_opponent.transform.position);
                aimStrength *= AimStrengthByDistance.Evaluate(distToOpponent);
            }

            // The weight moves toward the animator's AimIKWeight times the distance strength by at
            // most 8 per second; e.g. from 0.2 toward 1 with a deltaTime of 0.02 it becomes 0.36,
            // so a full swing takes an eighth of a second instead of snapping.
            m_aimIK.solver.IKPositionWeight = Mathf.MoveTowards(m_aimIK.solver.IKPositionWeight, m_animator.GetFloat("AimIKWeight") * aimStrength, 8.0f * TimeManager.deltaTime);
        }

        // manage animator states
        if (m_animator != null)
        {
            // Exploration is entered only when out of combat, still in combat stance and not
            // investigating; each trigger is reset otherwise so a stale one cannot fire later.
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
	
	
    private bool CheckIfFacingOpponent()
    {
        Vector3 dirFromSelfToOpponent = (m_opponent.transform.position - AI.Body.transform.position);
        // Uses only the sign of the dot product, so anything up to 90 degrees either side of
        // forward, height included, counts as facing.
        return Vector3.Dot(dirFromSelfToOpponent, AI.Body.transform.forward) >= 0.0f;
    }
	
	
	//-------------------------------------
	// Events
	//-------------------------------------
    public override void OnHit(Character attacker)
    {
        if(!IsDead)
        {
            if (RPGUtils.AreCharactersEnemies(attacker, m_character) || RPGUtils.AreCharactersNeutral(attacker, m_character))
            {
                // In combat the attacker joins the opponents directly; otherwise the character
                // only goes to investigate the attacker's position, without registering it.
                if (IsInCombat)
                {
                    OnRegisterOpponent(attacker);
                }
                else
                {
                    OnInvestigateArea(attacker.transform.position);
                }
            }
        }
    }

    /// <summary>
    /// Treats a squad member's call for help like being hit, with the reported opponent in place of
    /// the attacker.
    /// </summary>
    public override void OnAssistanceRequested(GameObject opponent)
    {
        Character other = opponent.GetComponent<Character>();

        if (!IsDead)
        {
            if (RPGUtils.AreCharactersEnemies(other, m_character) || RPGUtils.AreCharactersNeutral(other, m_character))
            {
                if (IsInCombat)
                {
                    OnRegisterOpponent(other);
                }
                else
                {
                    OnInvestigateArea(opponent.transform.position);
                }
            }
        }
    }

    protected void OnInvestigateArea(Vector3 area)
    {
        // Sets the alert at once instead of waiting for Pre, which then keeps it true through the
        // flag.
        m_combatController.IsAlerted = true;
        GoToLastKnowPosition = true;
        AI.WorkingMemory.SetItem<Vector3>("lastKnownOpponentPosition", area);
    }

    /// <summary>
    /// Clears stance and reaction triggers so queued animations do not play after death, and drops
    /// the investigate flag and opponent so Pre stops tracking.
    /// </summary>
    public override void OnDead()
    {
        base.OnDead();

        if (m_animator != null)
        {
            m_animator.ResetTrigger("Dodge");
            m_animator.ResetTrigger("Hit");
            m_animator.ResetTrigger("EnterExploration");
            m_animator.ResetTrigger("EnterCombat");
        }
        
        GoToLastKnowPosition = false;

        IsInCombat = false;
        AI.WorkingMemory.SetItem<GameObject>("opponent", null);
    }
}
