/*
 * Base spell-casting combat behavior that turns combat state into working-memory values and
 * animator triggers for the state machines. AIInit seeds defaults. Pre runs each tick: it copies
 * the investigate flag into the controller's alert state and writes the opponent's distance,
 * health, active-target status and facing. It also scales aim IK by distance and fires or clears
 * the EnterExploration and EnterCombat triggers. Hits and assistance requests either register the
 * other character as an opponent or send the AI to investigate a position. OnDead clears triggers
 * and flags.
 */
using RAIN.Core;
using RAIN.Serialization;
using UnityEngine;

[RAINSerializableClass]
[RAINElement("AIMagicCombatModule(Abstract)")]
public class AIMagicCombatModule : AICombatModule
{
    /// <summary>
    /// Optional curve from distance to an aim-strength multiplier. AIInit sets it to null, which
    /// leaves the multiplier at 1.
    /// </summary>
    public AnimationCurve AimStrengthByDistance { get; set; }

    /// <summary>
    /// Stored under the working-memory key goToLastKnowPosition. Pre copies it into IsAlerted each
    /// tick, so the AI stays alerted while this flag is set.
    /// </summary>
    protected bool GoToLastKnowPosition
    {
        get { return AI.WorkingMemory.GetItem<bool>("goToLastKnowPosition"); }
        set { AI.WorkingMemory.SetItem("goToLastKnowPosition", value); }
    }

    protected RootMotion.FinalIK.AimIK m_aimIK;

    /// <summary>
    /// Seeds working memory with out-of-combat values (infinite distance, zero health, not the
    /// active target, last known position at its own body), so readers see defined values before
    /// the first Pre.
    /// </summary>
    public override void AIInit()
    {
        base.AIInit();
        IsInCombat = false;
        AimStrengthByDistance = null;
        AI.WorkingMemory.SetItem("isDodging", false);
        AI.WorkingMemory.SetItem("isHit", false);
        AI.WorkingMemory.SetItem("distanceToOpponent", float.PositiveInfinity);
        AI.WorkingMemory.SetItem("lastKnownOpponentPosition", AI.Body.transform.position);
        AI.WorkingMemory.SetItem("opponentHealth", 0);
        AI.WorkingMemory.SetItem("isActiveTarget", false);
    }

    protected override void HandleCombatStarted()
    {
        if (IsDead)
        {
            return;
        }

        if (m_aimIK == null)
        {
            m_aimIK = AI.Body.GetComponentInChildren<RootMotion.FinalIK.AimIK>();
        }

        // Requests help against the current opponent when the body carries a SquadMember.
        SquadMember squadMember = AI.Body.GetComponent<SquadMember>();
        if (squadMember != null)
        {
            squadMember.RequestAssistance(m_opponent);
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

        // Keeps the controller alerted for as long as an investigation is pending, as set by
        // OnInvestigateArea.
        m_combatController.IsAlerted = GoToLastKnowPosition;
        IsInCombat = m_combatController.IsInCombat;

        //Set parameters for state machines
        if (m_opponent != null)
        {
            var flankingSlotPosition = AI.WorkingMemory.GetItem<Vector3>("flankingSlotPosition");
            AI.WorkingMemory.SetItem<float>("distanceToOpponent", CalculateDistanceToTarget(AI.Body.transform.position, m_opponent.transform.position));
            AI.WorkingMemory.SetItem<float>("distanceToFlankingSlot", CalculateDistanceToTarget(AI.Body.transform.position, flankingSlotPosition));
            AI.WorkingMemory.SetItem<Vector3>("lastKnownOpponentPosition", m_opponent.transform.position);
            AI.WorkingMemory.SetItem<int>("opponentHealth", m_opponentCharacter.Health);

            if (m_opponentCombatController != null)
            {
                // This character is the active target when the opponent aims at it or fights
                // exactly one enemy. An opponent without a combat controller counts as targeting
                // it.
                AI.WorkingMemory.SetItem("isActiveTarget", m_opponentCombatController.CurrentTarget == m_character || m_opponentCombatController.EnemyCount == 1);
            }
            else
            {
                AI.WorkingMemory.SetItem("isActiveTarget", true);
            }          

            AI.WorkingMemory.SetItem<bool>("isFacingOpponent", CheckIfFacingOpponent());
        }
        else
        {
            AI.WorkingMemory.SetItem<float>("distanceToOpponent", float.PositiveInfinity);
            AI.WorkingMemory.SetItem<int>("opponentHealth", 0);
            AI.WorkingMemory.SetItem("isActiveTarget", false);
            AI.WorkingMemory.SetItem<bool>("isFacingOpponent", false);
        }

        AI.WorkingMemory.SetItem<bool>("isDodging", m_animator != null ? m_animator.GetBool("IsDodging") : false);
        AI.WorkingMemory.SetItem<bool>("isHit", m_animator != null ? m_animator.GetBool("IsHit") : false);

        //Rotate to target
        if (m_aimIK != null && m_animator != null)
        {
            // Example: AimIKWeight 0.8 and a curve value of 0.5 at the current distance give an IK
            // weight of 0.4. With no curve or no opponent, the animator value is used unchanged.
            var strength = 1.0f;
            if (AimStrengthByDistance != null && m_opponent != null)
            {
                var distance = CalculateDistanceToTarget(AI.Body.transform.position, m_opponent.transform.position);
                strength *= AimStrengthByDistance.Evaluate(distance);
            }
            
            m_aimIK.solver.IKPositionWeight = m_animator.GetFloat("AimIKWeight") * strength;
        }

        //Combat parameters for state machines
        if (m_animator != null )
        {
            // Each trigger is reset when its condition fails, so a trigger set on an earlier tick
            // cannot fire late.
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

    /// <summary>
    /// True when the opponent lies in the half-space ahead of the body. Because the test is dot
    /// &gt;= 0, an opponent exactly to the side counts as faced and one directly behind does not.
    /// It requires m_opponent to be non-null.
    /// </summary>
    private bool CheckIfFacingOpponent()
    {
        var directionToTarget = m_opponent.transform.position - AI.Body.transform.position;
        return Vector3.Dot(directionToTarget, AI.Body.transform.forward) >= 0;
    }

    public override void OnHit(Character attacker)
    {
        if (IsDead)
        {
            return;
        }

        if (RPGUtils.AreCharactersEnemies(attacker, m_character) || RPGUtils.AreCharactersNeutral(attacker, m_character))
        {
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

    /// <summary>
    /// Hostile or neutral characters asking for help are registered if already in combat; otherwise
    /// their position becomes the place to investigate.
    /// </summary>
    public override void OnAssistanceRequested(GameObject opponent)
    {
        Character character = opponent.GetComponent<Character>();

        if (IsDead)
        {
            return;
        }

        if (RPGUtils.AreCharactersEnemies(character, m_character) || RPGUtils.AreCharactersNeutral(character, m_character))
        {
            if (IsInCombat)
            {
                OnRegisterOpponent(character);
            }
            else
            {
                OnInvestigateArea(opponent.transform.position);
            }
        }

    }

    /// <summary>
    /// Sets both the alert state and the flag Pre uses to keep it set, and stores the area as the
    /// last known opponent position.
    /// </summary>
    protected void OnInvestigateArea(Vector3 area)
    {
        m_combatController.IsAlerted = true;
        GoToLastKnowPosition = true;
        AI.WorkingMemory.SetItem("lastKnownOpponentPosition", area);
    }

    public override void OnDead()
    {
        base.OnDead();

        // Clears pending animator triggers so none of them fires after death.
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
