/*
 * Enemy ranged AI that syncs its combat controller's opponents with sensor detections and responds
 * to hits. Each OnValidateOpponents pass reads the detected characters and the follow distance
 * from working memory and keeps hostile characters in range. It registers them, then unregisters
 * registered opponents that are dead or undetected. It falls back to investigating the previous
 * target's position when no target remains. On combat start it caches an AimIK component from the
 * body's children, and OnHit registers, retargets or investigates the attacker depending on combat
 * state.
 */
using System.Collections.Generic;
using RAIN.Core;
using RAIN.Entities.Aspects;
using RAIN.Serialization;
using UnityEngine;

[RAINSerializableClass]
[RAINElement("AIEnemyRangedCombatModule")]
public class AIEnemyRangedCombatModule : AIRangedCombatModule
{
    /// <summary>
    /// Queue of opponents to unregister, filled while iterating the combat controller and emptied
    /// after, so the controller is not modified mid-enumeration.
    /// </summary>
    private Queue<Character> m_enemiesToUnregister = new Queue<Character>();
    /// <summary>
    /// Hostile characters in follow range from the latest pass; cleared at the start of each pass.
    /// </summary>
    private List<Character> m_detectedOpponents = new List<Character>();

    public AIEnemyRangedCombatModule() { }

    protected override void HandleCombatStarted()
    {
        base.HandleCombatStarted();
        if (!IsDead)
        {
            // The aim component is fetched once and cached; a dead character skips the lookup.
            if (m_aimIK == null)
            {
                m_aimIK = AI.Body.GetComponentInChildren<RootMotion.FinalIK.AimIK>();
            }
        }
    }

    public override void OnValidateOpponents()
    {
        if (IsDead)
        {
            return;
        }

        var detectedCharacters = AI.WorkingMemory.GetItem<IList<RAINAspect>>("detectedCharacters");
        var maxFollowDistance = AI.WorkingMemory.GetItem<float>("maxFollowDistance");
        var wanderAnchor = GetWanderAnchor();
        // Read before registration changes so the old target's position survives if the pass
        // clears the target.
        var previousTarget = m_combatController.CurrentTarget;

        m_detectedOpponents.Clear();

        if (detectedCharacters != null)
        {
            foreach (var otherCharacter in detectedCharacters)
            {
                if (otherCharacter == null || otherCharacter.Entity.Form == null)
                {
                    continue;
                }

                var character = otherCharacter.Entity.Form.GetComponent<Character>();
                if (RPGUtils.AreCharactersEnemies(m_character, character) && IsOpponentInFollowRange(character, wanderAnchor, maxFollowDistance))
                {
                    m_detectedOpponents.Add(character);
                }
            }
        }

        foreach (var opponent in m_combatController)
        {
            //Check 1, see if the character is still alive
            var character = opponent.GetComponent<Character>();
            // When the detected list is empty, every registered opponent is queued for removal
            // whatever its health.
            if ((character != null && character.Health <= 0) || m_detectedOpponents.Count == 0)
            {
                m_enemiesToUnregister.Enqueue(opponent);
            }
            else
            {
                //Check 2, see if the character is still in the detected list
                var shouldUnregister = true;

                foreach (var detectedOpponent in m_detectedOpponents)
                {
                    if (detectedOpponent == opponent)
                    {
                        shouldUnregister = false;
                        break;
                    }
                }

                if (shouldUnregister)
                {
                    m_enemiesToUnregister.Enqueue(opponent);
                }
            }
        }

        foreach (var detectedOpponent in m_detectedOpponents)
        {
            OnRegisterOpponent(detectedOpponent);
        }

        // Registration happens first, then removals, so detected opponents are kept and undetected
        // registered ones are dropped.
        while (m_enemiesToUnregister.Count > 0)
        {
            OnUnregisterOpponent(m_enemiesToUnregister.Dequeue());
        }

        if (previousTarget != null && m_combatController.CurrentTarget == null)
        {
            OnInvestigateArea(previousTarget.transform.position);
        }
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

                // The attacker becomes the current target only when IsActiveTarget is false and it
                // is not already targeted.
                if (!IsActiveTarget && m_combatController.CurrentTarget != attacker)
                {
                    m_combatController.CurrentTarget = attacker;
                }
            }
            else
            {
                OnInvestigateArea(attacker.transform.position);
            }
        }
    }
}
