/*
 * Handles combat bookkeeping for a creature that does not fight back and instead tracks a
 * "predator" to keep away from. OnHit and OnKnockDownBegin make the hitting character the
 * predator. OnValidateOpponents reconciles the controller's enemies with perception and, when no
 * predator is set, falls back to the controller's current target. Pre refreshes the flat distance
 * to the predator and the panic flag every tick. OnDead unregisters the creature from every enemy
 * and takes its body out of play.
 */
using System.Collections.Generic;
using UnityEngine;
using RAIN.Core;
using RAIN.Serialization;
using RAIN.Entities;
using RAIN.Entities.Aspects;

[RAINSerializableClass, RAINElement("CreaturePassiveCombatModule")]
public class CreaturePassiveCombatModule : CustomAIElement
{
    private CombatController m_combatController;
    private Character m_character;

    /// <summary>
    /// Opponents to drop are queued so the controller's enemy list is not changed while it is being
    /// enumerated.
    /// </summary>
    private Queue<Character> m_opponentsToUnregister = new Queue<Character>();
    private List<Character> m_detectedOpponents = new List<Character>();

    private bool IsDead
    {
        get { return m_character.Health <= 0; }
    }

    private bool IsFleeing
    {
        get { return AI.WorkingMemory.GetItem<bool>("isFleeing"); }
    }

    private bool IsPanicked
    {
        get { return AI.WorkingMemory.GetItem<bool>("isPanicked"); }
        set { AI.WorkingMemory.SetItem<bool>("isPanicked", value); }
    }

    private float PanicDuration
    {
        get { return AI.WorkingMemory.GetItem<float>("panicDuration"); }
        set { AI.WorkingMemory.SetItem<float>("panicDuration", value); }
    }

    /// <summary>
    /// Absolute time at which panic ends; 0 means no panic.
    /// </summary>
    private float PanicEndTime
    {
        get { return AI.WorkingMemory.GetItem<float>("panicEndTime"); }
        set { AI.WorkingMemory.SetItem<float>("panicEndTime", value); }
    }


    #region CustomAIElement

    public override void AIInit()
    {
        base.AIInit();

        m_combatController = this.AI.Body.GetComponent<CombatController>();
        m_character = this.AI.Body.GetComponent<Character>();

        // With no predator at start, the distance begins at infinity, which is also what Pre
        // writes in that case.
        this.AI.WorkingMemory.SetItem<GameObject>("predator", null);
        this.AI.WorkingMemory.SetItem<float>("distanceToPredator", float.PositiveInfinity);

        PanicEndTime = 0.0f;
    }

    public override void Pre()
    {
        base.Pre();

        var predator = this.AI.WorkingMemory.GetItem<GameObject>("predator");
        // A destroyed predator compares equal to null under Unity's overloaded operator, so the
        // distance returns to infinity.
        if (predator != null)
        {
            this.AI.WorkingMemory.SetItem<float>("distanceToPredator", CalculateDistanceToTarget(AI.Body.transform.position, predator.transform.position));
        }
        else
        {
            this.AI.WorkingMemory.SetItem<float>("distanceToPredator", float.PositiveInfinity);
        }


        // Panic stays true until the current time reaches PanicEndTime.
        IsPanicked = (TimeManager.time < PanicEndTime);
    }

    private float CalculateDistanceToTarget(Vector3 self, Vector3 target)
    {
        target.y = self.y; //Prevent the Y axis influence  
        return Vector3.Distance(self, target);
    }

    #endregion

    /// <summary>
    /// Unlike the aggressive module this has no dead check, and every allowed hit replaces the
    /// predator with the latest hitter.
    /// </summary>
    public void OnHit(Character attacker)
    {
        if (!RPGUtils.IsAllowedToDoDamage(attacker, m_character))
        {
            return;
        }

        OnRegisterOpponent(attacker); //Always register to track the amount of enemies.

        AI.WorkingMemory.SetItem<GameObject>("predator", attacker.gameObject);
    }

    /// <summary>
    /// Uses the same detection and drop rules as the aggressive module, but removal is never held
    /// back for a last known position, no combat flag is set, and registration results are ignored.
    /// </summary>
    public void OnValidateOpponents()
    {
        if (IsDead) return;

        IList<RAINAspect> detectedCharacters = AI.WorkingMemory.GetItem<IList<RAINAspect>>("detectedCharacters");

        m_detectedOpponents.Clear();

        if (detectedCharacters != null)
        {
            foreach (RAINAspect detectedCharacter in detectedCharacters)
            {
                if (detectedCharacter == null || detectedCharacter.Entity.Form == null)
                    continue;

                Character detectedCharacterComponent = detectedCharacter.Entity.Form.GetComponent<Character>();
                if (RPGUtils.AreCharactersEnemies(m_character, detectedCharacterComponent) || (RPGUtils.AreCharactersNeutral(m_character, detectedCharacterComponent) && (IsFleeing || IsPanicked)))
                {
                    m_detectedOpponents.Add(detectedCharacterComponent);
                }
            }
        }

        foreach (Character combater in m_combatController)
        {
            Character combaterCharacter = combater.GetComponent<Character>();
            bool toRemove = false;

            // When nothing is detected, every registered enemy is dropped; otherwise only dead or
            // undetected ones are dropped.
            if ((combaterCharacter != null && combaterCharacter.Health <= 0) || m_detectedOpponents.Count == 0 )
            {
                toRemove = true;
            }
            else
            {
                toRemove = true;
                foreach (Character detectedOpponent in m_detectedOpponents)
                {
                    if (detectedOpponent == combater)
                    {
                        toRemove = false;
                        break;
                    }
                }
            }

            if (toRemove)
            {
                m_opponentsToUnregister.Enqueue(combater);
            }
        }

        foreach (Character currentDetectedOpponent in m_detectedOpponents)
        {
            OnRegisterOpponent(currentDetectedOpponent);
        }

        while (m_opponentsToUnregister.Count > 0)
        {
            OnUnregisterOpponent(m_opponentsToUnregister.Dequeue());
        }

        GameObject predator = AI.WorkingMemory.GetItem<GameObject>("predator");
        // A predator is chosen here only when none is set. This relies on CurrentTarget being
        // non-null whenever EnemyCount is positive, because it is dereferenced without a check.
        if (predator == null && m_combatController.EnemyCount > 0)
        {
            predator = m_combatController.CurrentTarget.gameObject;
            AI.WorkingMemory.SetItem<GameObject>("predator", predator);
        }
    }

    /// <summary>
    /// Registers without first checking for an earlier registration; the opponent side is mirrored
    /// only when this controller reports a new registration.
    /// </summary>
    private void OnRegisterOpponent(Character opponent)
    {
        if (m_combatController.OnRegisterEnemy(opponent))
        {
            CombatController opponentCombatController = opponent.GetComponent<CombatController>();
            if (opponentCombatController != null)
            {
                opponentCombatController.OnRegisterEnemy(m_character);
            }
        }
    }

    private void OnUnregisterOpponent(Character opponent)
    {
        if (m_combatController.OnUnregisterEnemy(opponent))
        {
            CombatController opponentCombatController = opponent.GetComponent<CombatController>();
            if (opponentCombatController != null)
            {
                opponentCombatController.OnUnregisterEnemy(m_character);
            }
        }
    }

    public void OnStartPanicking()
    {
        IsPanicked = true;
        PanicEndTime = TimeManager.time + PanicDuration;
    }

    public void OnStopPanicking()
    {
        IsPanicked = false;
        PanicEndTime = 0.0f;
    }

    public void OnStunBegin(Character attacker)
    {

    }

    public void OnStunEnd()
    {

    }

    /// <summary>
    /// Same as OnHit, plus the isKnockedDown flag, which this class never clears.
    /// </summary>
    public void OnKnockDownBegin(Character attacker)
    {
        if (!RPGUtils.IsAllowedToDoDamage(attacker, m_character))
        {
            return;
        }

        OnRegisterOpponent(attacker); //Always register to track the amount of enemies.

        AI.WorkingMemory.SetItem<GameObject>("predator", attacker.gameObject);
        AI.WorkingMemory.SetItem<bool>("isKnockedDown", true);
    }

    public void OnKnockDownEnd()
    {

    }

    // Character component call this when his health reaches 0
    public void OnDead()
    {
        // Performs the same teardown as the aggressive module, without releasing a slot or
        // clearing memory, so "predator" stays set.
        foreach (Character currentEnemy in m_combatController)
        {
            CombatController enemyCombatController = currentEnemy.GetComponent<CombatController>();
            if (enemyCombatController != null)
            {
                enemyCombatController.OnUnregisterEnemy(m_character);
            }
        }

        EntityRig entityRig = AI.Body.GetComponentInChildren<EntityRig>();
        if (entityRig != null)
        {
            entityRig.Entity.IsActive = false;
        }

        CharacterController characterController = AI.Body.GetComponent<CharacterController>();
        if (characterController != null)
        {
            characterController.enabled = false;
        }

        var hitboxes = AI.Body.GetComponentsInChildren<CharacterHitbox>();
        foreach (var hitbox in hitboxes)
        {
            hitbox.gameObject.SetActive(false);
        }

        AI.Body.layer = 0;
        AI.Body.tag = "Untagged";
    }
}
