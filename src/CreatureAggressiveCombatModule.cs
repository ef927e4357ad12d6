/*
 * Keeps an aggressive creature's RAIN working memory in step with its combat state: which opponent
 * it targets, whether it holds an attack slot around that opponent, how far away the opponent is,
 * and whether it should flee or is panicked. Pre runs every AI tick and reads and writes that
 * memory. HandleTargetChanged and HandleCombatEnded react to CombatController events that AIInit
 * subscribes, so AIInit must run first. OnValidateOpponents reconciles the controller's registered
 * enemies with what perception detected, registering both sides of each pair, and OnHit,
 * OnAssistanceRequested and OnKnockDownBegin pull the creature into combat. OnDead releases the
 * slot, unregisters the creature from every enemy and takes the body out of play.
 */
using System.Collections.Generic;
using UnityEngine;
using RAIN.Core;
using RAIN.Serialization;
using RAIN.Entities;
using RAIN.Entities.Aspects;

[RAINSerializableClass, RAINElement("CreatureAggressiveCombatModule")]
public class CreatureAggressiveCombatModule : CustomAIElement
{
    private Character m_character;
    private CombatController m_combatController;

    /// <summary>
    /// HandleTargetChanged fills these three from the combat controller's current target and resets
    /// them together; all three are null while there is no target.
    /// </summary>
    private GameObject m_opponent;
    private Character m_opponentCharacter;
    private CombatController m_opponentCombatController;

    /// <summary>
    /// Harness of the current opponent that hands out the slot stored under "opponentAttackSlot". A
    /// slot must be vacated on the same harness it came from, so HandleTargetChanged releases the
    /// old slot before it replaces this reference.
    /// </summary>
    private AttackHarness m_opponentAttackHarkness;

    private SquadMember m_squadMember;

    /// <summary>
    /// Enemies to drop are gathered here and unregistered only after the controller's enemy list
    /// has been walked, so that list is not changed while it is being enumerated.
    /// </summary>
    private Queue<Character> m_enemiesToUnregister = new Queue<Character>();
    /// <summary>
    /// Rebuilt from scratch on every OnValidateOpponents call. It holds enemies, and also neutrals
    /// while the creature is fleeing or panicked.
    /// </summary>
    private List<Character> m_detectedOpponents = new List<Character>();

    #region Members

    private bool IsInCombat
    {
        get { return AI.WorkingMemory.GetItem<bool>("isInCombat"); }
    }

    private bool IsActiveTarget
    {
        get { return AI.WorkingMemory.GetItem<bool>("isActiveTarget"); }
    }

    /// <summary>
    /// Uses the live Character health, so any health of zero or below counts as dead.
    /// </summary>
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

    /// <summary>
    /// Number of seconds OnStartPanicking adds to the current time; this class only reads it.
    /// </summary>
    private float PanicDuration
    {
        get { return AI.WorkingMemory.GetItem<float>("panicDuration"); }
        set { AI.WorkingMemory.SetItem<float>("panicDuration", value); }
    }

    /// <summary>
    /// Absolute TimeManager time at which panic ends. A value of 0 means no panic, because Pre
    /// compares it with the current time.
    /// </summary>
    private float PanicEndTime
    {
        get { return AI.WorkingMemory.GetItem<float>("panicEndTime"); }
        set { AI.WorkingMemory.SetItem<float>("panicEndTime", value); }
    }

    #endregion

    #region CustomAIElement

    /// <summary>
    /// Character and CombatController must be on the body, because they are used here and later
    /// without null checks.
    /// </summary>
    public override void AIInit()
    {
        base.AIInit();

        m_opponent = null;
        m_opponentAttackHarkness = null;
        m_opponentCharacter = null;
        m_opponentCombatController = null;

        m_character = AI.Body.GetComponent<Character>();
        m_squadMember = AI.Body.GetComponent<SquadMember>();
        m_combatController = AI.Body.GetComponent<CombatController>();
        m_combatController.TargetChanged += HandleTargetChanged;
        m_combatController.CombatEnded += HandleCombatEnded;

        // Seeds the keys Pre reads or overwrites with "no opponent" values: infinite distance,
        // zero health, not targeted. A nextFleeTime of 0 lets the first flee roll happen at once.
        AI.WorkingMemory.SetItem<float>("distanceToOpponent", float.PositiveInfinity);
        AI.WorkingMemory.SetItem<Vector3>("lastKnownOpponentPosition", AI.Body.transform.position);
        AI.WorkingMemory.SetItem<int>("opponentHealth", 0);
        AI.WorkingMemory.SetItem<bool>("isActiveTarget", false);
        AI.WorkingMemory.SetItem<float>("panicEndTime", 0.0f);
        AI.WorkingMemory.SetItem<float>("nextFleeTime", 0.0f);
    }

    /// <summary>
    /// Panic is refreshed first, even for a dead creature. The slot, distance and flee logic runs
    /// only while an opponent is set; otherwise the opponent keys are reset.
    /// </summary>
    public override void Pre()
    {
        base.Pre();

        // Example: with PanicEndTime 12.5 and time 10 this is true. Once time reaches 12.5 panic
        // clears without any call to OnStopPanicking.
        IsPanicked = (TimeManager.time < PanicEndTime);

        if (IsDead)
        {
            return;
        }

        if (m_opponent != null)
        {
            // FLANKING
            Vector3 flankingSlot = AI.WorkingMemory.GetItem<Vector3>("flankingSlotPosition");

            // SURROUNDING
            int opponentAttackSlot = AI.WorkingMemory.GetItem<int>("opponentAttackSlot");
            // If the opponent has no CombatController, the creature always treats itself as that
            // opponent's target.
            bool isTarget = true;
            if (m_opponentCombatController != null)
            {
                //Attack the opponent the enemy is already targeting or attack it if it's already fighting 1v1
                isTarget = (m_opponentCombatController.CurrentTarget == m_character || m_opponentCombatController.EnemyCount == 1);
            }
            if (isTarget)
            {
                // A negative slot means none is held. The second check below also covers the case
                // where occupying did not produce a non-negative index, and falls back to the
                // marker.
                if (opponentAttackSlot < 0 && m_opponentAttackHarkness != null)
                {
                    m_opponentAttackHarkness.OccupyAttackSlot(out opponentAttackSlot);
                    AI.WorkingMemory.SetItem<int>("opponentAttackSlot", opponentAttackSlot);
                }
                if (opponentAttackSlot >= 0 && m_opponentAttackHarkness != null)
                {
                    AI.WorkingMemory.SetItem<Vector3>("opponentFront", m_opponentAttackHarkness.GetAttackSlotPosition(opponentAttackSlot));
                }
                else
                {
                    // Without a slot, the attack marker chosen in HandleTargetChanged is used as
                    // the approach point: the opponent's "attack_marker" child, or the opponent
                    // itself.
                    var opponentAttackMarker = AI.WorkingMemory.GetItem<GameObject>("opponentAttackMarker");
                    AI.WorkingMemory.SetItem<Vector3>("opponentFront", opponentAttackMarker.transform.position);
                }
            }
            else if(opponentAttackSlot >= 0 && m_opponentAttackHarkness != null)
            {
                //Release the attack slot it no longer sure that it could attack the opponent
                m_opponentAttackHarkness.VacateAttackSlot(opponentAttackSlot);
                // -1 marks that no slot is held, so a later tick in which this creature is a
                // target again occupies a fresh slot.
                AI.WorkingMemory.SetItem<int>("opponentAttackSlot", -1);
            }

            // Both distances ignore height difference (see CalculateDistanceToTarget).
            AI.WorkingMemory.SetItem<float>("distanceToOpponent", CalculateDistanceToTarget(AI.Body.transform.position, m_opponent.transform.position) );
            AI.WorkingMemory.SetItem<float>("distanceToFlankingSlot", CalculateDistanceToTarget(AI.Body.transform.position, flankingSlot) );
            AI.WorkingMemory.SetItem<Vector3>("lastKnownOpponentPosition", m_opponent.transform.position);
            AI.WorkingMemory.SetItem<int>("opponentHealth", m_opponentCharacter.Health);
            AI.WorkingMemory.SetItem<bool>("isActiveTarget", isTarget);

            // FLEEING
            bool iSquadLeader = AI.WorkingMemory.GetItem<bool>("iSquadLeader");
            bool hasSquadLeader = (AI.WorkingMemory.GetItem<GameObject>("squadLeader") != null);
            // Only a squad leader, or a creature with no squad leader, may roll to flee; squad
            // followers never roll here.
            bool canFlee = (AI.WorkingMemory.GetItem<bool>("canFlee") && !AI.WorkingMemory.GetItem<bool>("suspendFleeing") && (!hasSquadLeader || iSquadLeader) );

            if (canFlee)
            {
                bool shouldFlee = AI.WorkingMemory.GetItem<bool>("shouldFlee");
                float nextFleeTime = AI.WorkingMemory.GetItem<float>("nextFleeTime");
                float fleeCooldown = AI.WorkingMemory.GetItem<float>("fleeCooldown");

                // Rolls at most once per fleeCooldown seconds and stops rolling once shouldFlee
                // has been set.
                if (!shouldFlee && TimeManager.time >= nextFleeTime)
                {
                    int fleeRoll = Random.Range(0, 100);
                    // Example: with fleeChance 30 and health 40 of 100, a roll of 0–29 sets
                    // shouldFlee and 30–99 pushes nextFleeTime forward by fleeCooldown. Half of
                    // MaxHealth uses integer division, so MaxHealth 101 gives 50. Panic forces
                    // fleeing regardless of health or roll.
                    int fleeChance = Mathf.Clamp(AI.WorkingMemory.GetItem<int>("fleeChance"), 0, 100);

                    if ((m_character.Health < m_character.Stats.MaxHealth / 2 && fleeRoll < fleeChance) || IsPanicked)
                    {
                        AI.WorkingMemory.SetItem<bool>("shouldFlee", true);
                        // A leader that decides to flee also calls Flee on its SquadMember.
                        if (iSquadLeader && m_squadMember != null)
                        {
                            m_squadMember.Flee();
                        }
                    }
                    else
                    {
                        AI.WorkingMemory.SetItem<float>("nextFleeTime", TimeManager.time + fleeCooldown);
                    }
                }
            }
        }
        else
        {
            // The same no-opponent values AIInit seeds.
            AI.WorkingMemory.SetItem<float>("distanceToOpponent", float.PositiveInfinity);
            AI.WorkingMemory.SetItem<int>("opponentHealth", 0);
            AI.WorkingMemory.SetItem<bool>("isActiveTarget", false);
        }
    }

    #endregion

    #region Event_handling

    /// <summary>
    /// Called when the combat controller's target changes. The cached opponent components are
    /// refreshed only while alive and only when the target really differs. A held slot is always
    /// released and the slot key reset, so no slot survives a target change event.
    /// </summary>
    private void HandleTargetChanged()
    {
        if (m_opponent != m_combatController.CurrentTarget && !IsDead)
        {
            m_opponentCombatController = null;
            m_opponentCharacter = null;
            m_opponent = m_combatController.CurrentTarget != null ? m_combatController.CurrentTarget.gameObject : null;

            if(m_opponent != null)
            {
                m_opponentCharacter = m_opponent.GetComponent<Character>();
                m_opponentCombatController = m_opponent.GetComponent<CombatController>();
            }
        }

        if (m_opponentAttackHarkness != null)
        {
            int opponentAttackSlot = AI.WorkingMemory.GetItem<int>("opponentAttackSlot");
            m_opponentAttackHarkness.VacateAttackSlot(opponentAttackSlot);
            AI.WorkingMemory.SetItem<int>("opponentAttackSlot", -1);
        }

        if(m_opponent != null)
        {
            // Transform.Find with a plain name searches only direct children; without such a child
            // the opponent object itself is used as the marker.
            Transform opponentAttackMarkerTransform = m_opponent.transform.Find("attack_marker");

            m_opponentAttackHarkness = m_opponent.GetComponent<AttackHarness>();
            AI.WorkingMemory.SetItem<GameObject>("opponent", m_opponent);
            AI.WorkingMemory.SetItem<GameObject>("opponentAttackMarker", opponentAttackMarkerTransform != null ? opponentAttackMarkerTransform.gameObject : m_opponent);
            AI.WorkingMemory.SetItem<int>("opponentAttackSlot", -1);
        }
        else
        {
            AI.WorkingMemory.SetItem<GameObject>("opponent", null);
            AI.WorkingMemory.SetItem<GameObject>("opponentAttackMarker", null);
            AI.WorkingMemory.SetItem<int>("opponentAttackSlot", -1);
        }
    }

    /// <summary>
    /// While alive and still in combat without panic, the creature is sent to the last known
    /// opponent position instead of leaving combat. Otherwise isInCombat is cleared.
    /// </summary>
    private void HandleCombatEnded()
    {
        if (!IsDead)
        {
            if (IsInCombat && !IsPanicked)
            {
                AI.WorkingMemory.SetItem<bool>("goToLastKnowPosition", true);
            } else
            {
                AI.WorkingMemory.SetItem<bool>("isInCombat", false);
            }
        }
    }

    /// <summary>
    /// Returns true when the opponent is registered with this controller, whether just now or
    /// earlier. On a new registration the opponent's controller, if it has one, registers this
    /// creature too, so both sides count each other.
    /// </summary>
    private bool OnRegisterOpponent(Character opponent)
    {
        bool isRegistered = m_combatController.IsRegistered(opponent);

        if (!isRegistered && m_combatController.OnRegisterEnemy(opponent))
        {
            CombatController opponentCombatController = opponent.GetComponent<CombatController>();
            if (opponentCombatController != null)
            {
                opponentCombatController.OnRegisterEnemy(m_character);
            }
            isRegistered = true;
        }

        return isRegistered;
    }

    private void OnUnregisterOpponent(Character opponent)
    {
        // The other side is unregistered only when this controller actually removed the opponent.
        if (m_combatController.OnUnregisterEnemy(opponent))
        {
            CombatController opponentCombatController = opponent.GetComponent<CombatController>();
            if (opponentCombatController != null)
            {
                opponentCombatController.OnUnregisterEnemy(m_character);
            }
        }
    }

    /// <summary>
    /// Collects detected enemies, plus neutrals while fleeing or panicked. Unless the creature is
    /// heading to a last known position, it queues for removal each registered enemy that is dead
    /// or no longer detected. It then registers every detected opponent, enters combat and asks the
    /// squad for help on the first qualifying one, and finally drains the removal queue.
    /// </summary>
    public void OnValidateOpponents()
    {
        if (IsDead)
        {
            return;
        }

        IList<RAINAspect> detectedCharacters = AI.WorkingMemory.GetItem<IList<RAINAspect>>("detectedCharacters");
        bool goToLastKnowPosition = AI.WorkingMemory.GetItem<bool>("goToLastKnowPosition");

        m_detectedOpponents.Clear();

        if (detectedCharacters != null)
        {
            foreach (RAINAspect detectedCharacter in detectedCharacters)
            {
                // Skips empty entries and aspects whose entity has no form object.
                if (detectedCharacter == null || detectedCharacter.Entity.Form == null)
                    continue;

                Character detectedCharacterComponent = detectedCharacter.Entity.Form.GetComponent<Character>();
                if (RPGUtils.AreCharactersEnemies(m_character, detectedCharacterComponent) || ( RPGUtils.AreCharactersNeutral(m_character, detectedCharacterComponent) && (IsFleeing || IsPanicked) ))
                {
                    m_detectedOpponents.Add(detectedCharacterComponent);
                }
            }
        }

        // While heading to the last known position, registered enemies are kept even if none of
        // them is in sight.
        if (!goToLastKnowPosition)
        {
            foreach (Character combater in m_combatController)
            {
                Character combaterCharacter = combater.GetComponent<Character>();
                bool toRemove = false;

                // When nothing is detected, every registered enemy is dropped. A combatant with no
                // Character component is kept only if it is among the detected.
                if ((combaterCharacter != null && combaterCharacter.Health <= 0) || m_detectedOpponents.Count == 0)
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
                    m_enemiesToUnregister.Enqueue(combater);
                }
            }
        }

        foreach (Character currentDetectedOpponent in m_detectedOpponents)
        {
            bool added = OnRegisterOpponent(currentDetectedOpponent);
            // added is also true for opponents that were already registered, so any qualifying
            // detected opponent starts combat whenever the creature is out of combat.
            if (added && !IsInCombat && AttackOnSight(currentDetectedOpponent))
            {
                AI.WorkingMemory.SetItem<bool>("isInCombat", true);
                AI.WorkingMemory.SetItem<bool>("goToLastKnowPosition", false);

                if (m_squadMember != null)
                {
                    m_squadMember.RequestAssistance(currentDetectedOpponent.gameObject);
                }
            }
        }

        // Removal runs last, so a dead opponent that is still detected is confirmed above and then
        // dropped here.
        while (m_enemiesToUnregister.Count > 0)
        {
            OnUnregisterOpponent(m_enemiesToUnregister.Dequeue());
        }

    }

    /// <summary>
    /// Neutrals count only while panicked. This is narrower than the detection filter, which also
    /// accepts neutrals while fleeing.
    /// </summary>
    private bool AttackOnSight(Character opponent)
    {
        return RPGUtils.AreCharactersEnemies(m_character, opponent) || (RPGUtils.AreCharactersNeutral(m_character, opponent) && IsPanicked);
    }

    /// <summary>
    /// Ignored when dead or when the damage rules do not allow the hit. Out of combat, the hitter
    /// is registered and the creature enters combat heading for a last known position: the current
    /// opponent's position, or its own when there is no opponent. In combat, it switches target to
    /// the hitter unless it is engaged with its current opponent (isActiveTarget).
    /// </summary>
    public void OnHit(Character attacker)
    {
        if (IsDead)
        {
            return;
        }

        if (!RPGUtils.IsAllowedToDoDamage(attacker, m_character))
        {
            return;
        }

        if (!IsInCombat)
        {
            OnRegisterOpponent(attacker);
            AI.WorkingMemory.SetItem<bool>("isInCombat", true);
            AI.WorkingMemory.SetItem<bool>("goToLastKnowPosition", true);
            AI.WorkingMemory.SetItem<Vector3>("lastKnownOpponentPosition", m_opponent != null ? m_opponent.transform.position : AI.Body.transform.position);
        }
        else
        {
            OnRegisterOpponent(attacker); //Always register to track the amount of enemies.

            if (!IsActiveTarget && m_combatController.CurrentTarget != attacker)
            {
                m_combatController.CurrentTarget = attacker;
            }
        }
    }

    /// <summary>
    /// Same flow as OnHit for an opponent reported by a squad mate, but neutrals are accepted and
    /// no damage rule is checked.
    /// </summary>
    public void OnAssistanceRequested(GameObject opponent)
    {
        Character opponentCharacter = opponent.GetComponent<Character>();
        if ( !IsDead && (RPGUtils.AreCharactersEnemies(m_character, opponentCharacter) || RPGUtils.AreCharactersNeutral(m_character, opponentCharacter)) )
        {
            if (!IsInCombat)
            {
                OnRegisterOpponent(opponentCharacter);
                AI.WorkingMemory.SetItem<bool>("isInCombat", true);
                AI.WorkingMemory.SetItem<bool>("goToLastKnowPosition", true);
                AI.WorkingMemory.SetItem<Vector3>("lastKnownOpponentPosition", m_opponent != null ? m_opponent.transform.position : AI.Body.transform.position);
            }
            else
            {
                OnRegisterOpponent(opponentCharacter); //Always register to track the amount of enemies.

                if (!IsActiveTarget && m_combatController.CurrentTarget != opponentCharacter)
                {
                    m_combatController.CurrentTarget = opponentCharacter;
                }
            }
        }
    }

    /// <summary>
    /// Sets the same flag as Pre's roll, bypassing the health check, the roll and the cooldown.
    /// </summary>
    public void OnFlee()
    {
        AI.WorkingMemory.SetItem<bool>("shouldFlee", true);
    }

    /// <summary>
    /// Example: PanicDuration 5 at time 20 gives PanicEndTime 25, and Pre keeps isPanicked true
    /// until then.
    /// </summary>
    public void OnStartPanicking()
    {
        IsPanicked = true;
        PanicEndTime = TimeManager.time + PanicDuration;
    }

    /// <summary>
    /// A zero end time keeps Pre from turning panic back on.
    /// </summary>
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
    /// Enters combat the same way as OnHit and also flags isKnockedDown. This class never clears
    /// that flag.
    /// </summary>
    public void OnKnockDownBegin(Character attacker)
    {
        if (IsDead)
        {
            return;
        }

        if (!RPGUtils.IsAllowedToDoDamage(attacker, m_character))
        {
            return;
        }

        if (!IsInCombat)
        {
            OnRegisterOpponent(attacker);
            AI.WorkingMemory.SetItem<bool>("isInCombat", true);
            AI.WorkingMemory.SetItem<bool>("goToLastKnowPosition", true);
            AI.WorkingMemory.SetItem<Vector3>("lastKnownOpponentPosition", m_opponent != null ? m_opponent.transform.position : AI.Body.transform.position);
        }
        else
        {
            OnRegisterOpponent(attacker); //Always register to track the amount of enemies.

            if (!IsActiveTarget && m_combatController.CurrentTarget != attacker)
            {
                m_combatController.CurrentTarget = attacker;
            }
        }

        AI.WorkingMemory.SetItem<bool>("isKnockedDown", true);
    }

    public void OnKnockDownEnd()
    {

    }

    // Character component call this when his health reaches 0
    public void OnDead()
    {
        // Frees the held slot so another creature can use it around the opponent.
        int opponentAttackSlot = AI.WorkingMemory.GetItem<int>("opponentAttackSlot");
        if (opponentAttackSlot >= 0 && m_opponentAttackHarkness != null)
        {
            m_opponentAttackHarkness.VacateAttackSlot(opponentAttackSlot);
        }

        // Only the other side of each pair is unregistered; this controller's own enemy list is
        // left as it is.
        foreach (Character currentEnemy in m_combatController)
        {
            CombatController enemyCombatController = currentEnemy.GetComponent<CombatController>();
            if (enemyCombatController != null)
            {
                enemyCombatController.OnUnregisterEnemy(m_character);
            }
        }

        // Deactivates the RAIN entity so its aspects are no longer sensed. The
        // CharacterController, hitboxes, layer and tag are then switched off so the body stops
        // taking part in collisions and hits.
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

        // Layer 0 is Unity's Default layer.
        AI.Body.layer = 0;
        AI.Body.tag = "Untagged";

        // Clears the combat keys so nothing in memory still points at an opponent or a slot.
        AI.WorkingMemory.SetItem<bool>("isInCombat", false);
        AI.WorkingMemory.SetItem<bool>("goToLastKnowPosition", false);
        AI.WorkingMemory.SetItem<GameObject>("opponent", null);
        AI.WorkingMemory.SetItem<GameObject>("opponentAttackMarker", null);
        AI.WorkingMemory.SetItem<int>("opponentAttackSlot", -1);
    }

    /// <summary>
    /// Example: self (0,5,0) and target (3,0,4) become (0,5,0) and (3,5,4), giving a distance of 5.
    /// </summary>
    private float CalculateDistanceToTarget(Vector3 self, Vector3 target)
    {
        target.y = self.y; //Prevent the Y axis influence  
        return Vector3.Distance(self, target);
    }

    #endregion
}
