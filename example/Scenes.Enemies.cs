// The World scene's enemies: a bandit whose AI modules (status, movement, melee combat) engage the
// player once it comes within sight, and whose behaviour tree walks it up to the player and punches.
using System.Collections.Generic;
using RAIN.BehaviorTrees;
using RAIN.Core;
using RAIN.Entities;
using RAIN.Entities.Aspects;
using RAIN.Perception.Sensors;
using UnityEngine;
using UnityEngine.Events;

public static partial class Scenes
{
    static void BuildEnemies()
    {
        BuildBandit(new Vector3(0, 0, 20));
    }

    /// <summary>A bandit facing south that senses characters within 10 m and fights with its fists.</summary>
    static void BuildBandit(Vector3 position)
    {
        var bandit = Inactive("Bandit");
        bandit.tag = "Enemy";
        bandit.transform.position = position;
        bandit.transform.rotation = Quaternion.Euler(0, 180, 0);
        bandit.AddComponent<CharacterController>().center = new Vector3(0, 1, 0);
        var character = bandit.AddComponent<AICharacter>();
        Set(character, "m_faction", Faction.Bandit);
        Set(character, "m_level", 2);
        Set(character, "m_startHealth", 80);
        Set(character, "m_startEnergy", 50);
        Set(character, "m_weapon", ItemDatabase.FistsItem);
        // A plain guess: strong enough that the fists' weakest punch deals 2 through the player's least armor.
        Set(character, "m_attributes", new CharacterAttributes { Strength = 18 });
        bandit.AddComponent<AICombatController>();
        bandit.AddComponent<EntityRig>().Entity.AddAspect(new RAINAspect("character"));

        var hitbox = Child(bandit, "hitbox");
        var box = hitbox.AddComponent<BoxCollider>();
        box.center = new Vector3(0, 1.05f, 0);
        box.size = new Vector3(0.8f, 1.5f, 0.8f);
        hitbox.AddComponent<CharacterHitbox>();
        var animator = bandit.AddComponent<Animator>();
        bandit.AddComponent<HumanoidMotor>();
        bandit.AddComponent<RootMotionAdapter>();

        // The right fist: a hit window opened and closed by the punch clip's events.
        var fist = Child(bandit, "fist");
        fist.transform.localPosition = new Vector3(0, 1.2f, 0.9f);
        var fistCollider = fist.AddComponent<BoxCollider>();
        fistCollider.isTrigger = true;
        fistCollider.size = new Vector3(0.4f, 0.4f, 0.6f);
        fist.AddComponent<Rigidbody>().isKinematic = true;
        var punchTrigger = fist.AddComponent<UnarmedAttackTrigger>();
        Set(punchTrigger, "m_id", "punch");
        Set(punchTrigger, "m_onAttackStart", new UnityEvent());
        Set(punchTrigger, "m_onAttackEnd", new UnityEvent());
        Set(bandit.AddComponent<UnarmedAttackController>(), "m_unarmedAttackTriggers", new List<UnarmedAttackStatus> { punchTrigger });

        // The punch plays while IsAttacking is set and clears it when it ends.
        var punch = new AnimationClip { name = "Punch", length = 1.2f };
        punch.AddEvent(new AnimationEvent { time = 0.4f, functionName = "OnMeleeAttackBegin", stringParameter = "punch" });
        punch.AddEvent(new AnimationEvent { time = 0.7f, functionName = "OnMeleeAttackEnd" });
        animator.AddClip("IsAttacking", punch);

        var ai = bandit.AddComponent<AIRig>().AI;
        ai.Senses.Add(new RangeSensor { AspectName = "character", Range = 10f });
        ai.AddCustomElement<AISharedStatusModule>();
        ai.AddCustomElement<AISharedMovementModule>();
        ai.AddCustomElement<AIEnemyMeleeCombatModule>();
        // In combat: walk to the place in front of the opponent until within reach (1.6 m), then face
        // it and punch whenever no punch plays.
        const string outOfReach = "isInCombat && !isAttacking && distanceToOpponent > 1.6";
        const string inReach = "isInCombat && distanceToOpponent <= 1.6";
        ai.Mind.Rules.Add(new BTRule { Action = BTAction.SetFloat, Parameter = "MoveVertical", Value = 0f });
        ai.Mind.Rules.Add(new BTRule { Condition = outOfReach, Action = BTAction.SetFloat, Parameter = "MoveVertical", Value = 1f });
        ai.Mind.Rules.Add(new BTRule { Condition = outOfReach, Action = BTAction.MoveTo, Parameter = "opponentFront", Value = 3f });
        ai.Mind.Rules.Add(new BTRule { Condition = inReach, Action = BTAction.MoveTo, Parameter = "opponent", Value = 0f });
        ai.Mind.Rules.Add(new BTRule { Condition = inReach + " && !isAttacking", Action = BTAction.SetBool, Parameter = "IsAttacking", Value = 1f });
        bandit.SetActive(true);
    }
}
