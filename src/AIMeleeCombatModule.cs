/*
 * Base melee combat behavior that coordinates approach positions around an opponent through attack
 * slots and feeds combat state to the state machines through working memory and animator triggers.
 * On target change it releases any slot held on the old opponent's AttackHarness and claims one on
 * the new opponent. Each tick, Pre keeps a slot only while the opponent targets this character and
 * writes the point to move to as opponentFront. Pre also writes distance, health and animator
 * flags. Block and attack hooks relay to working memory, energy or the opponent. OnDead releases
 * the slot and clears memory.
 */
using System.Collections;

using RAIN.Core;
using RAIN.Serialization;

using UnityEngine;

[RAINSerializableClass]
[RAINElement("AIMeleeCombatModule(Abstract)")]
public class AIMeleeCombatModule : AICombatModule
{
    protected bool GoToLastKnowPosition
    {
        get { return AI.WorkingMemory.GetItem<bool>("goToLastKnowPosition"); }
        set { AI.WorkingMemory.SetItem("goToLastKnowPosition", value); }
    }

    /// <summary>
    /// AttackHarness of the current opponent. It is kept so the slot index stored under
    /// opponentAttackSlot can be given back when the target changes or this character dies.
    /// </summary>
    protected AttackHarness m_opponentAttackHarkness;

    /// <summary>
    /// Writes out-of-combat defaults to working memory and forgets any opponent harness before the
    /// first Pre.
    /// </summary>
    public override void AIInit()
    {
        base.AIInit();
        IsInCombat = false;
        m_opponentAttackHarkness = null;
        AI.WorkingMemory.SetItem("isDodging", false);
        AI.WorkingMemory.SetItem("isHit", false);
        AI.WorkingMemory.SetItem("distanceToOpponent", float.PositiveInfinity);
        AI.WorkingMemory.SetItem("lastKnownOpponentPosition", AI.Body.transform.position);
        AI.WorkingMemory.SetItem("opponentHealth", 0);
        AI.WorkingMemory.SetItem("isActiveTarget", false);
    }

    /// <summary>
    /// Calls the squad, when present, to assist against the opponent that started combat.
    /// </summary>
    protected override void HandleCombatStarted()
    {
        if (IsDead)
        {
            return;
        }

        SquadMember squadMember = AI.Body.GetComponent<SquadMember>();
        if (squadMember != null)
        {
            squadMember.RequestAssistance(m_opponent);
        }
    }

    protected override void HandleTargetChanged()
    {
        base.HandleTargetChanged();

        // Gives back whatever slot index memory holds on the previous opponent's harness before
        // switching, then marks no slot with -1.
        if (m_opponentAttackHarkness != null)
        {
            var attackSlotIndex = AI.WorkingMemory.GetItem<int>("opponentAttackSlot");
            m_opponentAttackHarkness.VacateAttackSlot(attackSlotIndex);
            AI.WorkingMemory.SetItem("opponentAttackSlot", -1);
        }

        if (m_opponent != null)
        {
            var attackMarker = m_opponent.transform.Find("attack_marker");
            var attackSlotIndex = -1;
            m_opponentAttackHarkness = m_opponent.GetComponent<AttackHarness>();
            if (m_opponentAttackHarkness != null)
            {

                // The claimed index comes back through the out parameter. It stays -1 when the new
                // opponent has no harness.
                m_opponentAttackHarkness.OccupyAttackSlot(out attackSlotIndex);
            }

            AI.WorkingMemory.SetItem<GameObject>("opponent", m_opponent);
            // Aim point is the opponent's attack_marker child when present, otherwise the opponent
            // itself; Pre falls back to it when no slot is held.
            AI.WorkingMemory.SetItem<GameObject>("opponentAttackMarker", attackMarker != null ? attackMarker.gameObject : m_opponent);
            AI.WorkingMemory.SetItem("opponentAttackSlot", attackSlotIndex);
        }
        else
        {
            AI.WorkingMemory.SetItem<GameObject>("opponent", null);
            AI.WorkingMemory.SetItem<GameObject>("opponentAttackMarker", null);
            AI.WorkingMemory.SetItem("opponentAttackSlot", -1);
        }

    }

    public override void Pre()
    {
        base.Pre();

        // A dead character stops here, after the base update, so working memory and animator
        // triggers are no longer refreshed.
        if (IsDead)
        {
            return;
        }

        // Keeps the controller alerted for as long as the investigate flag set by
        // OnInvestigateArea stays true.
        m_combatController.IsAlerted = GoToLastKnowPosition;
        IsInCombat = m_combatController.IsInCombat;

        if (m_opponent != null)
        {
            Vector3 flankingSlotPosition = AI.WorkingMemory.GetItem<Vector3>("flankingSlotPosition");
            var attackSlot = AI.WorkingMemory.GetItem<int>("opponentAttackSlot");
            bool isTargetingMe = true;
            //Check if our oponent attacks only us before asking for attack slots
            if (m_opponentCombatController != null)
            {
                // This character counts as targeted when the opponent's current target is it or
                // the opponent has exactly one enemy. Without an opponent combat controller it
                // stays true.
                isTargetingMe = m_opponentCombatController.CurrentTarget == m_character || m_opponentCombatController.EnemyCount == 1;
            }

            if (isTargetingMe)
            {
                // Retries claiming a slot on every tick while none is held, for example after a
                // slot was released when the opponent looked elsewhere.
                if (attackSlot < 0 && m_opponentAttackHarkness != null)
                {
                    m_opponentAttackHarkness.OccupyAttackSlot(out attackSlot);
                    AI.WorkingMemory.SetItem("opponentAttackSlot", attackSlot);
                }

                if (attackSlot >= 0 && m_opponentAttackHarkness != null)
                {
                    // Move target is the slot position when a slot is held; otherwise it is the
                    // attack marker stored on target change.
                    AI.WorkingMemory.SetItem("opponentFront", m_opponentAttackHarkness.GetAttackSlotPosition(attackSlot));
                }
                else
                {
                    var attackMarker = AI.WorkingMemory.GetItem<GameObject>("opponentAttackMarker");
                    AI.WorkingMemory.SetItem("opponentFront", attackMarker.transform.position);
                }                
            }
            else
            {
                //Release slot
                if (attackSlot >= 0 && m_opponentAttackHarkness != null)
                {
                    // Releases the slot while the opponent is busy with someone else so another
                    // attacker can take it. Writing -1 lets the retry above claim again later.
                    m_opponentAttackHarkness.VacateAttackSlot(attackSlot);
                    AI.WorkingMemory.SetItem("opponentAttackSlot", -1);
                }
            }

            

            //Set parameters for state machines            
            AI.WorkingMemory.SetItem<float>("distanceToOpponent", CalculateDistanceToTarget(AI.Body.transform.position, m_opponent.transform.position));
            AI.WorkingMemory.SetItem<float>("distanceToFlankingSlot", CalculateDistanceToTarget(AI.Body.transform.position, flankingSlotPosition));
            AI.WorkingMemory.SetItem<Vector3>("lastKnownOpponentPosition", m_opponent.transform.position);
            AI.WorkingMemory.SetItem<int>("opponentHealth", m_opponentCharacter.Health);
            // Same rule as isTargetingMe above; false whenever there is no opponent.
            AI.WorkingMemory.SetItem("isActiveTarget", isTargetingMe);
        }
        else
        {
            AI.WorkingMemory.SetItem<float>("distanceToOpponent", float.PositiveInfinity);
            AI.WorkingMemory.SetItem<int>("opponentHealth", 0);
            AI.WorkingMemory.SetItem("isActiveTarget", false);
        }       

        //Set parameters for state machines
        AI.WorkingMemory.SetItem<bool>("isDodging", m_animator != null ? m_animator.GetBool("IsDodging") : false);
        // Mirrors animator state flags into working memory; all read as false when there is no
        // animator.
        AI.WorkingMemory.SetItem<bool>("isHit", m_animator != null ? m_animator.GetBool("IsHit") : false);
        AI.WorkingMemory.SetItem<bool>("isAttacking", m_animator != null ? m_animator.GetBool("IsAttacking") : false);
        AI.WorkingMemory.SetItem<bool>("isBlocking", m_animator != null ? m_animator.GetBool("IsBlocking") : false);

        //Combat parameters for state machines
        if (m_animator != null)
        {
            // A trigger is cleared whenever its condition fails, so one set on an earlier tick
            // does not fire later.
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
    /// Tells the opponent which attack clip started. DontRequireReceiver avoids an error when the
    /// opponent has no handler.
    /// </summary>
    public void OnAttackStart(string clipID)
    {
        if (m_opponent != null)
        {
            m_opponent.SendMessage("OnSynchroniseWithOpponentAttack", clipID, SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Coroutine that raises doBlock for two frames, since each yield null waits one frame, then
    /// lowers it, giving readers of working memory a short window to react.
    /// </summary>
    public IEnumerator OnAttemptBlock(int blockID)
    {
        AI.WorkingMemory.SetItem("blockID", blockID);
        AI.WorkingMemory.SetItem("doBlock", true);
        yield return null;
        yield return null;
        AI.WorkingMemory.SetItem("doBlock", false);
    }

    /// <summary>
    /// Consumes energy equal to the blockStaminaCost working-memory value.
    /// </summary>
    public void OnBlocking()
    {
        var blockCost = this.AI.WorkingMemory.GetItem<int>("blockStaminaCost");
        m_character.ConsumeEnergy(blockCost);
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
    /// Hostile or neutral characters named in a squad request are registered during combat;
    /// otherwise the AI investigates their position.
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
    /// Alerts the controller, sets the flag that Pre uses to keep it alerted, and records the area
    /// as the last known opponent position.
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

        var attackSlotIndex = AI.WorkingMemory.GetItem<int>("opponentAttackSlot");
        // Releases the held slot so other attackers can use it after this character dies.
        if (attackSlotIndex >= 0 && m_opponentAttackHarkness != null)
        {
            m_opponentAttackHarkness.VacateAttackSlot(attackSlotIndex);
        }

        if (m_animator != null)
        {
            // Clears every pending combat trigger so none fires on the dead body.
            m_animator.ResetTrigger("Attack");
            m_animator.ResetTrigger("Dodge");
            m_animator.ResetTrigger("Hit");
            m_animator.ResetTrigger("Block");
            m_animator.ResetTrigger("EnterExploration");
            m_animator.ResetTrigger("EnterCombat");
        }

        GoToLastKnowPosition = false;
        IsInCombat = false;

        // Resets opponent, marker and slot to their empty values, -1 meaning no slot.
        AI.WorkingMemory.SetItem<GameObject>("opponent", null);
        AI.WorkingMemory.SetItem<GameObject>("opponentAttackMarker", null);
        AI.WorkingMemory.SetItem("opponentAttackSlot", -1);

    }
}
