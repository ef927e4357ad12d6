/*
 * Keeps a passive character's combat picture current in RAIN working memory: who it is fighting,
 * who is chasing it, how far away that pursuer is, and whether it is panicking. Pre runs each AI
 * tick to refresh the pursuer distance and to end panic once the stored end time passes.
 * OnValidateOpponents rebuilds the opponent list from the detected characters in memory,
 * registering new opponents and unregistering lost or dead ones on both sides, then picks a
 * pursuer if none is set. AIInit must run first, because every other method relies on the
 * components it looks up.
 */
using RAIN.Core;
using RAIN.Serialization;
using UnityEngine;
using RAIN.Entities.Aspects;
using RAIN.Entities;
using System.Collections.Generic;


[RAINSerializableClass]
[RAINElement("AIPassiveCombatModule")]
public class AIPassiveCombatModule : CustomAIElement
{
    private CombatController m_combatController = null;
	private Character m_character = null;
    /// <summary>
    /// Opponents to drop are queued during the scan and unregistered only after it, so the combat
    /// controller is not changed while the loop enumerates it.
    /// </summary>
    private Queue<Character> m_opponentsToUnregister = new Queue<Character>();
    /// <summary>
    /// Rebuilt from scratch on every validation; it holds detected enemies, plus detected neutral
    /// characters only while this one is fleeing or panicked.
    /// </summary>
    private List<Character> m_detectedOpponents = new List<Character>();
    /// <summary>
    /// Absolute TimeManager time at which panic ends; zero means no panic, because Pre compares the
    /// current time against it.
    /// </summary>
    private float m_panickEndTime = 0.0f;
	
	
	private bool IsDead { get { return m_character.Health <= 0; } }
	private bool IsFleeing { get { return AI.WorkingMemory.GetItem<bool>("isFleeing"); } }
	
	private bool IsPanicked
    {
        set { AI.WorkingMemory.SetItem<bool>("isPanicked", value); }
        get { return AI.WorkingMemory.GetItem<bool>("isPanicked"); }
    }
	
	private float PanickDuration
    {
        set { AI.WorkingMemory.SetItem<float>("panickedDuration", value); }
        get { return AI.WorkingMemory.GetItem<float>("panickedDuration"); }
    }


	public override void AIInit()
	{
		base.AIInit();
		
        m_combatController = AI.Body.GetComponent<CombatController>();
		m_character = AI.Body.GetComponent<Character>();

        AI.WorkingMemory.SetItem<GameObject>("pursuer", null);
        AI.WorkingMemory.SetItem<float>("distanceToPursuer", float.PositiveInfinity);

        m_panickEndTime = 0.0f;
	}
	
	
	public override void Pre()
	{
		base.Pre();

        GameObject pursuer = AI.WorkingMemory.GetItem<GameObject>("pursuer");

        if(pursuer != null)
        {
            AI.WorkingMemory.SetItem<float>("distanceToPursuer", CalculateDistanceToTarget(AI.Body.transform.position, pursuer.transform.position));
        }
        else
        {
            AI.WorkingMemory.SetItem<float>("distanceToPursuer", float.PositiveInfinity);
        }

        // Panic is derived from the end time on every tick, so it clears itself; e.g. begun at
        // time 10 with a duration of 3, it reads true until time 13.
        IsPanicked = TimeManager.time < m_panickEndTime;
	}


    //------------------------------
    // Events
    //------------------------------
    public void OnHit(Character attacker)
    {
        // Neutral attackers count as well as enemies, so striking a neutral character makes the
        // attacker both its opponent and its pursuer.
        if(RPGUtils.AreCharactersEnemies(m_character, attacker) || RPGUtils.AreCharactersNeutral(m_character, attacker))
        {
            OnRegisterOpponent(attacker);

            // Overwrites any existing pursuer, so the latest qualifying attacker is the one this
            // character reacts to.
            AI.WorkingMemory.SetItem<GameObject>("pursuer", attacker.gameObject);
        }
    }
    
    public void OnValidateOpponents()
    {
        if(IsDead)
        {
            return;
        }

        IList<RAINAspect> detectedCharacters = AI.WorkingMemory.GetItem<IList<RAINAspect>>("detectedCharacters");
        m_detectedOpponents.Clear();

        if(detectedCharacters != null)
        {
            foreach (RAINAspect entity in detectedCharacters)
            {
                if(entity == null || entity.Entity.Form == null)
                {
                    continue;
                }

                Character other = entity.Entity.Form.GetComponent<Character>();

                if (RPGUtils.AreCharactersEnemies(m_character, other) || (RPGUtils.AreCharactersNeutral(m_character, other) && (IsFleeing || IsPanicked)))
                {
                    m_detectedOpponents.Add(other);
                }
            }
        }

        foreach(Character opponent in m_combatController)
        {
            Character character = opponent.GetComponent<Character>();
            bool opponentDeadOrNotSpotted = false;

            // A dead opponent is dropped even if still detected, and when nothing is detected at
            // all every registered opponent is dropped without comparing.
            if ((character != null && character.Health <= 0) || m_detectedOpponents.Count == 0)
            {
                opponentDeadOrNotSpotted = true;
            }
            else
            {
                // Assumes not spotted and clears the flag only if the same character reference is
                // found in the detected list.
                opponentDeadOrNotSpotted = true;

                foreach (Character other in m_detectedOpponents)
                {
                    if (other == opponent)
                    {
                        opponentDeadOrNotSpotted = false;
                        break;
                    }
                }
            }

            if (opponentDeadOrNotSpotted)
            {
                m_opponentsToUnregister.Enqueue(opponent);
            }
        }

        foreach (Character detectedOpponent in m_detectedOpponents)
        {
            OnRegisterOpponent(detectedOpponent);
        }

        while(m_opponentsToUnregister.Count > 0)
        {
            OnUnregisterOpponent(m_opponentsToUnregister.Dequeue());
        }


        // SET PURSUER (EITHER FROM MEMORY OR COMBAT CONTROLLER CURRENT TARGET)
        GameObject pursuer = AI.WorkingMemory.GetItem<GameObject>("pursuer");

        // Fills an empty pursuer only, so a pursuer set by OnHit is kept even if it was just
        // unregistered.
        if(pursuer == null && m_combatController.EnemyCount > 0)
        {
            pursuer = m_combatController.CurrentTarget.gameObject;
            AI.WorkingMemory.SetItem<GameObject>("pursuer", pursuer);
        }
    }

    private void OnRegisterOpponent(Character opponent)
    {
        // Registration is mutual: the opponent's own controller is told about this character only
        // when this controller reports a successful registration, so repeated calls do not
        // register again on the other side.
        if(m_combatController.OnRegisterEnemy(opponent))
        {
            CombatController opponentCombatController = opponent.GetComponent<CombatController>();

            if (opponentCombatController != null)
            {
                opponentCombatController.OnRegisterEnemy(m_character);
            }
        }
    }

    /// <summary>
    /// Mirrors OnRegisterOpponent, so both sides forget each other together.
    /// </summary>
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

    public void OnBeginPanicking()
    {
        IsPanicked = true;
        // Uses the duration held in memory at the moment panic begins; changing panickedDuration
        // afterwards affects only the next panic.
        m_panickEndTime = TimeManager.time + PanickDuration;
    }

    public void ClearPursuer()
    {
        AI.WorkingMemory.SetItem<GameObject>("pursuer", null);
    }

    /// <summary>
    /// Tells each opponent's controller to forget this character, leaving its own list as it is,
    /// then deactivates the RAIN entity, body collider and hitboxes so the body no longer takes
    /// part in fights.
    /// </summary>
    public void OnDead()
    {
        // unregister from opponents
        foreach (Character opponent in m_combatController)
        {
            CombatController opponentCombatController = opponent.GetComponent<CombatController>();

            if (opponentCombatController != null)
            {
                opponentCombatController.OnUnregisterEnemy(m_character);
            }
        }

        // deactivate rain entity
        EntityRig rainEntity = AI.Body.GetComponentInChildren<EntityRig>();

        if(rainEntity != null)
        {
            rainEntity.Entity.IsActive = false;
        }

        // deactivate body collider
        CharacterController collider = AI.Body.GetComponent<CharacterController>();
        
        if(collider != null)
        {
            collider.enabled = false;
        }

        // deactivate hitboxes
        CharacterHitbox[] hitboxes = AI.Body.GetComponentsInChildren<CharacterHitbox>();
        
        foreach(CharacterHitbox hitbox in hitboxes)
        {
            hitbox.gameObject.SetActive(false);
        }

        //set ragdoll layer
        AI.Body.layer = 0;
        AI.Body.tag = "Untagged";
    }


    //-----------------------------------
    // Other methods
    //-----------------------------------
    private float CalculateDistanceToTarget(Vector3 self, Vector3 target)
    {
        // Flattens the target to this character's height so only horizontal distance counts; e.g.
        // self (0,0,0) and target (3,5,4) give 5, not about 7.07.
        target.y = self.y;

        return Vector3.Distance(self, target);
    }
}
