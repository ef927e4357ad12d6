// The World scene's enemies: a bandit whose AI modules (status, movement, melee combat) engage the
// player once it comes within sight.
using RAIN.Core;
using RAIN.Entities;
using RAIN.Entities.Aspects;
using RAIN.Perception.Sensors;
using UnityEngine;

public static partial class Scenes
{
    static void BuildEnemies()
    {
        BuildBandit(new Vector3(0, 0, 20));
    }

    /// <summary>A bandit facing south that senses characters within 10 m.</summary>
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
        bandit.AddComponent<AICombatController>();
        bandit.AddComponent<EntityRig>().Entity.AddAspect(new RAINAspect("character"));

        var hitbox = Child(bandit, "hitbox");
        var box = hitbox.AddComponent<BoxCollider>();
        box.center = new Vector3(0, 1.05f, 0);
        box.size = new Vector3(0.8f, 1.5f, 0.8f);
        hitbox.AddComponent<CharacterHitbox>();
        var model = Child(bandit, "model");
        model.AddComponent<Animator>();
        model.AddComponent<HumanoidMotor>();
        model.AddComponent<RootMotionAdapter>();

        var ai = bandit.AddComponent<AIRig>().AI;
        ai.Senses.Add(new RangeSensor { AspectName = "character", Range = 10f });
        ai.AddCustomElement<AISharedStatusModule>();
        ai.AddCustomElement<AISharedMovementModule>();
        ai.AddCustomElement<AIEnemyMeleeCombatModule>();
        bandit.SetActive(true);
    }
}
