/*
 * Tests the AI characters of the World scene. The Npc helper builds a character on an inactive
 * GameObject, sets its serialized fields by name, adds a RAIN rig with a 10 m range sensor and any
 * modules, and only then activates it. Each test then advances time with Frames or Seconds, or
 * calls a hitbox, Kill or TakeDamage directly. It checks the outcome through the combat
 * controllers' registrations and targets, and through the working-memory items that the AI modules
 * write.
 */
using System;
using System.Linq;
using Beldavik.Tests;
using RAIN.Core;
using RAIN.Entities;
using RAIN.Entities.Aspects;
using RAIN.Perception.Sensors;
using UnityEngine;
using Xunit;

/// <summary>
/// Enemies, creatures, companions and the dragon in the World scene: their AI modules run on the
/// RAIN rig and hear hits, help calls and death through their AICharacter.
/// </summary>
public class AITests : WorldTest
{
    /// <summary>
    /// The scene's Bandit, looked up again for each test; xUnit builds a new instance of the class
    /// for every test method.
    /// </summary>
    readonly AICharacter m_bandit;
    readonly AICombatController m_banditCombat;

    /// <summary>
    /// The WorldTest constructor runs before this body, so the Bandit must already exist here;
    /// otherwise Find returns null and GetComponent throws.
    /// </summary>
    public AITests()
    {
        m_bandit = GameObject.Find("Bandit").GetComponent<AICharacter>();
        m_banditCombat = m_bandit.GetComponent<AICombatController>();
    }

    /// <summary>A character as a scene holds one, sensing characters within 10 m; modules adds its AI modules and memory.</summary>
    static AIRig Npc(string name, Faction faction, Vector3 position, Action<AI> modules = null, params (string field, object value)[] fields)
    {
        var body = new GameObject(name);
        // The body stays inactive while its components are added and configured, so their Awake
        // and OnEnable wait for the SetActive(true) at the end, when faction, health, extra fields
        // and modules are all in place.
        body.SetActive(false);
        body.transform.position = position;
        body.AddComponent<CharacterController>();
        body.AddComponent<Animator>();
        var character = body.AddComponent<AICharacter>();
        Scenes.Set(character, "m_faction", faction);
        Scenes.Set(character, "m_startHealth", 80);
        // The extra fields are applied after faction and start health, so a pair naming m_faction
        // or m_startHealth overrides those defaults.
        foreach (var (field, value) in fields) Scenes.Set(character, field, value);
        body.AddComponent<AICombatController>();
        // The aspect name "character" is the name the RangeSensor below looks for, so each Npc can
        // be sensed by the others' sensors.
        body.AddComponent<EntityRig>().Entity.AddAspect(new RAINAspect("character"));
        // HitBy reaches this child through GetComponentInChildren; passing false keeps its local
        // transform, so it sits at the body's origin.
        new GameObject("hitbox").AddComponent<CharacterHitbox>().transform.SetParent(body.transform, false);
        var rig = body.AddComponent<AIRig>();
        rig.AI.Body = body;
        rig.AI.Senses.Add(new RangeSensor { AspectName = "character", Range = 10f });
        // Modules run while the body is still inactive, so working-memory items they set, such as
        // panicDuration or sleepOnStart, exist before the AI first runs.
        modules?.Invoke(rig.AI);
        body.SetActive(true);
        return rig;
    }

    /// <summary>
    /// Reads a working-memory item of the body's rig; T must match the type the AI stored under
    /// that key.
    /// </summary>
    static T Memory<T>(Component body, string key) => body.GetComponent<AIRig>().AI.WorkingMemory.GetItem<T>(key);

    /// <summary>
    /// Calls the hitbox directly, with no physics and no direction, so the hit lands at once with
    /// the given attacker and canStagger set.
    /// </summary>
    void HitBy(Component body, Character attacker) =>
        body.GetComponentInChildren<CharacterHitbox>().OnHit(new AttackHitInfo { attacker = attacker, canStagger = true });

    [Fact]
    public void AnEnemyEngagesThePlayerInSightAndSearchesWhereItLostThePlayer()
    {
        Frames(2);
        Assert.False(m_banditCombat.IsInCombat);
        Assert.False(Memory<bool>(m_bandit, "isActiveTarget"));

        Player.transform.position = new Vector3(0, 0, 14);
        Frames(2);
        Assert.True(m_banditCombat.IsInCombat);
        Assert.Same(Player.Character, m_banditCombat.CurrentTarget);
        Assert.Same(m_bandit, Player.CombatController.CurrentTarget);
        Assert.True(Player.CombatController.IsInCombat);
        // 6 m is the bandit's distance from the player's new spot at (0,0,14), compared to three
        // decimal places.
        Assert.Equal(6f, Memory<float>(m_bandit, "distanceToOpponent"), 3);
        Assert.Same(Player.gameObject, Memory<GameObject>(m_bandit, "opponent"));
        Assert.Equal(Player.Character.Health, Memory<int>(m_bandit, "opponentHealth"));
        Assert.Equal(m_bandit.Health, Memory<int>(m_bandit, "health"));

        // Hidden from AI, the player drops out of both registrations, and the bandit switches to
        // searching where it last saw the player.
        Player.SetAIVisibility(false);
        Frames(2);
        Assert.False(m_banditCombat.IsRegistered(Player.Character));
        Assert.False(Player.CombatController.IsRegistered(m_bandit));
        Assert.True(Memory<bool>(m_bandit, "goToLastKnowPosition"));
        Assert.True(m_banditCombat.IsAlerted);
        Assert.Equal(new Vector3(0, 0, 14), Memory<Vector3>(m_bandit, "lastKnownOpponentPosition"));
    }

    [Fact]
    public void AHitOutOfCombatIsInvestigatedAndAHitInCombatTurnsTheEnemyToTheAttacker()
    {
        var archer = Npc("archer", Faction.Bandit, new Vector3(-30, 0, 0), ai => ai.AddCustomElement<AIEnemyRangedCombatModule>());
        Frames(2);
        foreach (Component enemy in new Component[] { m_bandit, archer })
        {
            // The attacker is not registered by the hit; the enemy only goes to search, and the
            // test expects the search point to be Vector3.zero.
            HitBy(enemy, Player.Character);
            Assert.False(enemy.GetComponent<AICombatController>().IsRegistered(Player.Character));
            Assert.True(Memory<bool>(enemy, "goToLastKnowPosition"));
            Assert.Equal(Vector3.zero, Memory<Vector3>(enemy, "lastKnownOpponentPosition"));
        }

        // The bandit fights a guard whose own target is another bandit, so it is not the guard's active target.
        var guard = Npc("guard", Faction.Companion, new Vector3(3, 0, 20)).GetComponent<AICombatController>();
        var other = Npc("other", Faction.Bandit, new Vector3(60, 0, 0)).GetComponent<AICharacter>();
        guard.OnRegisterEnemy(other);
        Frames(2);
        Assert.Same(guard.GetComponent<AICharacter>(), m_banditCombat.CurrentTarget);
        Assert.False(Memory<bool>(m_bandit, "isActiveTarget"));

        // No frame passes here: a hit taken in combat switches the target and registers the bandit
        // with the player at once.
        HitBy(m_bandit, Player.Character);
        Assert.Same(Player.Character, m_banditCombat.CurrentTarget);
        Assert.True(Player.CombatController.IsRegistered(m_bandit));
    }

    [Fact]
    public void ACreatureThatSpotsThePlayerCallsItsSquad()
    {
        // Both wolves join the same squad through SquadMember's m_squad field; the scout is 15 m
        // from the mate, beyond the 10 m sensor range.
        AIRig Wolf(string name, float z)
        {
            return Npc(name, Faction.Creature, new Vector3(0, 0, z), ai =>
            {
                ai.AddCustomElement<CreatureAggressiveCombatModule>();
                Scenes.Set(ai.Body.AddComponent<SquadMember>(), "m_squad", "pack");
            });
        }
        var scout = Wolf("scout", -30);
        var mate = Wolf("mate", -45);
        Frames(2);
        Assert.Equal(0, mate.GetComponent<AICombatController>().EnemyCount);

        // At z = -25 the player is 5 m from the scout and 20 m from the mate, so the mate can
        // register the player only through the scout's squad call.
        Player.transform.position = new Vector3(0, 0, -25);
        Frames(2);
        Assert.True(scout.GetComponent<AICombatController>().IsRegistered(Player.Character));
        Assert.True(mate.GetComponent<AICombatController>().IsRegistered(Player.Character));
        Assert.True(Memory<bool>(mate, "isInCombat"));
        Assert.True(Memory<bool>(mate, "goToLastKnowPosition"));
    }

    [Fact]
    public void AMeleeEnemyHoldsAnAttackSlotOnlyWhileItsTargetIsThePlayer()
    {
        var harness = Player.GetComponent<AttackHarness>();
        // Occupying and then vacating a slot returns the index the harness would hand out next
        // without keeping it; the asserts read it as the first free slot.
        Func<int> freeSlot = () => { harness.OccupyAttackSlot(out int slot); harness.VacateAttackSlot(slot); return slot; };
        Player.transform.position = new Vector3(0, 0, 14);
        Frames(2);
        var guard = Npc("guard", Faction.Companion, new Vector3(0, 0, 16)).GetComponent<AICharacter>();
        Frames(2);
        Assert.True(m_banditCombat.IsRegistered(guard));
        Assert.Same(Player.Character, m_banditCombat.CurrentTarget);
        Assert.Equal(0, Memory<int>(m_bandit, "opponentAttackSlot"));
        Assert.Equal(harness.GetAttackSlotPosition(0), Memory<Vector3>(m_bandit, "opponentFront"));
        // The bandit holds slot 0, so the next free slot is 1.
        Assert.Equal(1, freeSlot());

        // Setting the target releases the slot in the same call; no frame is needed before the -1
        // and the free slot 0.
        m_banditCombat.CurrentTarget = guard;
        Assert.Equal(-1, Memory<int>(m_bandit, "opponentAttackSlot"));
        Assert.Equal(0, freeSlot());

        // Taking the slot back needs one frame, while Kill releases it at once.
        m_banditCombat.CurrentTarget = Player.Character;
        Frames(1);
        Assert.Equal(1, freeSlot());
        m_bandit.Kill();
        Assert.Equal(0, freeSlot());
    }

    [Fact]
    public void ADeadEnemyLeavesItsOpponentsAndADeadCompanionComesBackWithFullHealth()
    {
        Player.transform.position = new Vector3(0, 0, 14);
        Frames(2);
        Assert.True(Player.CombatController.IsRegistered(m_bandit));

        // 1000 damage kills outright; death unregisters the bandit, deactivates its entity, and
        // resets its layer to 0 and its tag to Untagged.
        m_bandit.TakeDamage(Player.Character, 1000);
        Assert.False(Player.CombatController.IsRegistered(m_bandit));
        Assert.False(m_bandit.GetComponent<EntityRig>().Entity.IsActive);
        Assert.Equal(0, m_bandit.gameObject.layer);
        Assert.Equal("Untagged", m_bandit.tag);
        Assert.True(Memory<bool>(m_bandit, "isDead"));

        var companion = Npc("companion", Faction.Companion, new Vector3(40, 0, 0), ai => ai.AddCustomElement<AICompanionMeleeCombatModule>(), ("m_resurrectDelay", 3f)).GetComponent<AICharacter>();
        Frames(1);
        // With no opponent it is nobody's active target.
        Assert.False(Memory<bool>(companion, "isActiveTarget"));
        companion.Kill();
        // m_resurrectDelay is 3 s: at 2.5 s the companion is still dead with 0 health, and after
        // 3.5 s in total it is back at full health.
        Seconds(2.5f);
        Assert.Equal(0, companion.Health);
        Seconds(1f);
        Assert.Equal(companion.Stats.MaxHealth, companion.Health);
        Assert.Equal("Companion", companion.tag);
        Assert.Equal(11, companion.gameObject.layer);
        Assert.False(Memory<bool>(companion, "isDead"));
    }

    [Fact]
    public void PreyFleesItsPredatorAndPanicsForAWhileAndAWoundedCreatureMayFlee()
    {
        // The module is captured from the callback so the test can start the panic itself.
        CreaturePassiveCombatModule panic = null;
        var deer = Npc("deer", Faction.Prey, new Vector3(30, 0, 0), ai =>
        {
            panic = ai.AddCustomElement<CreaturePassiveCombatModule>();
            ai.WorkingMemory.SetItem("panicDuration", 2f);
        });
        Frames(1);
        HitBy(deer, Player.Character);
        Frames(1);
        Assert.Same(Player.gameObject, Memory<GameObject>(deer, "predator"));
        // The deer at (30,0,0) records the attacker as its predator; the assert expects it to be
        // 30 m away.
        Assert.Equal(30f, Memory<float>(deer, "distanceToPredator"), 3);

        // panicDuration is 2 s, so the deer is still panicked at 1.5 s and has calmed down by 2.5
        // s.
        panic.OnStartPanicking();
        Seconds(1.5f);
        Assert.True(Memory<bool>(deer, "isPanicked"));
        Seconds(1f);
        Assert.False(Memory<bool>(deer, "isPanicked"));

        var wolf = Npc("wolf", Faction.Creature, new Vector3(0, 0, -5), ai =>
        {
            ai.AddCustomElement<CreatureAggressiveCombatModule>();
            ai.WorkingMemory.SetItem("canFlee", true);
            ai.WorkingMemory.SetItem("fleeChance", 100);
        }).GetComponent<AICharacter>();
        Frames(3);
        Assert.Same(Player.gameObject, Memory<GameObject>(wolf, "opponent"));
        Assert.False(Memory<bool>(wolf, "shouldFlee"));
        // Integer division: with a MaxHealth of 80 this deals 41 damage, leaving 39, which is
        // under half.
        wolf.TakeDamage(Player.Character, wolf.Stats.MaxHealth / 2 + 1);
        Frames(1);
        Assert.True(Memory<bool>(wolf, "shouldFlee"));
    }

    [Fact]
    public void ACompanionFollowsThePlayerAtItsOffset()
    {
        // The offset is taken in the player's frame. After the 90° turn, right points to world -z
        // and forward to +x, so (2,0,-1) becomes (-1,0,-2), and added to (5,0,5) gives (4,0,3).
        var companion = Npc("companion", Faction.Companion, new Vector3(0, 0, -3), ai => ai.AddCustomElement<AICompanionFollowModule>(), ("m_followOffset", new Vector3(2, 0, -1)));
        Player.transform.position = new Vector3(5, 0, 5);
        Player.transform.rotation = Quaternion.Euler(0, 90, 0);
        Frames(1);
        Vector3 target = Memory<Vector3>(companion, "playerFollowTarget");
        Assert.True(Vector3.Distance(new Vector3(4, 0, 3), target) < 1e-3f, target.ToString());
        // sqrt(5² + 8²) ≈ 9.434 m from the companion's start point, so the distance is read before
        // the companion has moved.
        Assert.Equal(Vector3.Distance(new Vector3(0, 0, -3), new Vector3(5, 0, 5)), Memory<float>(companion, "distanceToPlayer"), 3);
    }

    [Fact]
    public void AnAICharacterBlockingOnItsAnimatorTakesLessFromAFrontalHit()
    {
        // A fixed 40 damage makes both calculations use the same roll. The attacker stands 2 m
        // along +z of the guard, which the test name counts as a frontal hit.
        var guard = Npc("guard", Faction.Bandit, new Vector3(50, 0, 0), null, ("m_weapon", new EquipableItem { type = EquipableType.Sword, blockReduction = 50 })).GetComponent<AICharacter>();
        CombatDummy attacker = CombatKit.Character(Faction.Player, new Vector3(50, 0, 2));
        attacker.stats.PhysicalDamage = new IntRange { min = 40, max = 40 };
        var hit = new AttackHitInfo { attacker = attacker, canBeBlocked = true, direction = Utility.FindAttackDirection(attacker.transform, guard.transform) };
        int health = guard.Health;

        RPGUtils.CalculateStandardDamage(guard, attacker, hit, out int open, out _);
        guard.GetComponent<Animator>().SetBool("IsBlocking", true);
        RPGUtils.CalculateStandardDamage(guard, attacker, hit, out int blocked, out _);
        // Both calls apply their damage, so health falls by open + blocked; the 50 block reduction
        // halves the hit with integer division (40 would give 20).
        Assert.Equal((open / 2, health - open - blocked), (blocked, guard.Health));
    }

    [Fact]
    public void TheDragonSleepsWakesOnAHitAndReactsToWhereItWasHitFrom()
    {
        DragonCombatModule dragonCombat = null;
        var dragon = Npc("dragon", Faction.Dragon, new Vector3(50, 0, 0), ai =>
        {
            ai.AddCustomElement<DragonAnimationModule>();
            dragonCombat = ai.AddCustomElement<DragonCombatModule>();
            ai.WorkingMemory.SetItem("sleepOnStart", true);
            ai.WorkingMemory.SetItem("canSleep", true);
            ai.WorkingMemory.SetItem("specialAttackHealthFreq", 25);
            ai.WorkingMemory.SetItem("changeTargetHealthFreq", 40);
        });
        var animator = dragon.GetComponent<Animator>();
        Frames(1);
        Assert.True(animator.IsTriggerSet("Sleep"));
        // At the start each threshold is 100 minus its frequency: 100 - 25 = 75 and 100 - 40 = 60.
        Assert.Equal(75, Memory<int>(dragon, "nextSpecialAttackHealth"));
        Assert.Equal(60, Memory<int>(dragon, "nextTargetChangeHealth"));
        Assert.InRange(Memory<float>(dragon, "nextSpecialAttackTime"), Time.time + 20f, Time.time + 80f);

        animator.SetBool("IsSleeping", true);
        HitBy(dragon, Player.Character);
        Assert.True(animator.IsTriggerSet("WakeUp"));
        Assert.True(animator.IsTriggerSet("Hit"));
        Assert.True(Memory<bool>(dragon, "isInCombat"));
        Assert.Same(Player.gameObject, Memory<GameObject>(dragon, "opponent"));

        // Forward is +z; at 120 degrees from it (a dot of exactly -0.5) the hit is still a side hit.
        foreach (var (offset, hitID) in new[] { (new Vector3(0, 0, 4), 0), (new Vector3(0, 0, -4), 1), (new Vector3(4, 0, 0), 2), (new Vector3(-6.928203f, 0, -4), 3), (new Vector3(-4, 0, 0), 3) })
        {
            Player.transform.position = dragon.transform.position + offset;
            // HitID is reset first so each assert sees only the value this hit wrote.
            animator.SetInteger("HitID", -1);
            HitBy(dragon, Player.Character);
            Assert.Equal(hitID, animator.GetInteger("HitID"));
        }

        var guard = Npc("guard", Faction.Companion, new Vector3(50, 0, 5)).GetComponent<AICharacter>();
        var combat = dragon.GetComponent<AICombatController>();
        // Before the guard is registered, the player is the only enemy, so the random choice must
        // return the player.
        dragonCombat.AssignRandomTarget();
        Assert.Same(Player.Character, combat.CurrentTarget);
        Frames(2);
        Assert.True(combat.IsRegistered(guard));
        // Up to 50 tries let the random choice land on the guard without looping forever.
        for (int i = 0; i < 50 && combat.CurrentTarget != guard; i++) dragonCombat.AssignRandomTarget();
        Assert.Same(guard, combat.CurrentTarget);
    }

    [Fact]
    public void TheTrainingDummyIsAnEnemyInSightAndComesBackAfterDying()
    {
        // Built by hand rather than with Npc: the dummy has no rig and senses the player through
        // its 5 m trigger sphere.
        var body = new GameObject("dummy");
        body.SetActive(false);
        body.transform.position = new Vector3(0, 0, -20);
        var animator = body.AddComponent<Animator>();
        var character = body.AddComponent<AICharacter>();
        Scenes.Set(character, "m_faction", Faction.Bandit);
        Scenes.Set(character, "m_startHealth", 30);
        var dummy = body.AddComponent<TrainingDummy>();
        Scenes.Set(dummy, "m_animator", animator);
        Scenes.Set(dummy, "m_character", character);
        Scenes.Set(dummy, "m_renderer", body.AddComponent<MeshRenderer>());
        Scenes.Set(dummy, "m_resurectDelay", 2f);
        var sight = new GameObject("sight");
        sight.transform.SetParent(body.transform, false);
        var sphere = sight.AddComponent<SphereCollider>();
        sphere.isTrigger = true;
        sphere.radius = 5f;
        var events = sight.AddComponent<TrainingDummySight>();
        events.m_onSightEnter.AddPersistentListener(dummy, "OnPlayerInSight");
        events.m_onSightExit.AddPersistentListener(dummy, "OnPlayerOutOfSight");
        body.SetActive(true);

        Frames(2);
        Assert.False(Player.CombatController.IsRegistered(character));
        // At z = -17 the player is 3 m from the dummy at -20, inside the 5 m sight radius.
        Player.transform.position = new Vector3(0, 0, -17);
        Frames(2);
        Assert.True(Player.CombatController.IsRegistered(character));

        // Moving the dummy before its death lets the check below show that it returns to its start
        // point at -20.
        body.transform.position = new Vector3(0, 0, -18);
        character.Kill();
        Assert.True(animator.IsTriggerSet("Die"));
        Assert.False(Player.CombatController.IsRegistered(character));
        // 2.1 s passes the 2 s m_resurectDelay.
        Seconds(2.1f);
        Assert.True(animator.IsTriggerSet("Resurect"));
        Assert.Equal(character.Stats.MaxHealth, character.Health);
        Assert.Equal(new Vector3(0, 0, -20), body.transform.position);
        Assert.True(Player.CombatController.IsRegistered(character));
    }

    [Fact]
    public void TheRespawnSwitchSpawnsItsGroupAndComesBackWhenAllOfItAreDead()
    {
        var template = new GameObject("raider");
        template.SetActive(false);
        Scenes.Set(template.AddComponent<AICharacter>(), "m_startHealth", 10);
        var switchObject = new GameObject("respawn");
        switchObject.SetActive(false);
        switchObject.transform.position = new Vector3(0, 0, -10);
        var trigger = switchObject.AddComponent<BoxCollider>();
        trigger.isTrigger = true;
        var respawn = switchObject.AddComponent<AIRespawnTest>();
        // The same inactive template is listed twice, so the switch spawns two raiders.
        Scenes.Set(respawn, "m_templates", new[] { template, template });
        switchObject.SetActive(true);
        Frames(1);

        Player.transform.position = new Vector3(0, 0, -10);
        Frames(2);
        // Interact is held for exactly one frame while the player stands inside the switch's
        // trigger.
        Input.SetPressed("Interact", true);
        Frames(1);
        Input.SetPressed("Interact", false);
        Assert.False(switchObject.activeSelf);
        // Spawned copies are found by the "raider" name prefix.
        var raiders = UnityEngine.Object.FindObjectsOfType<AICharacter>().Where(c => c.name.StartsWith("raider")).ToArray();
        Assert.Equal(2, raiders.Length);

        raiders[0].Kill();
        // One dead raider is not enough; the switch comes back only after the second raider dies.
        Assert.False(switchObject.activeSelf);
        raiders[1].Kill();
        Assert.True(switchObject.activeSelf);
    }

    [Fact]
    public void RootMotionMovesAndTurnsTheBodyAndGravityPullsItByTheAnimatorsWeight()
    {
        var body = new GameObject("body");
        body.transform.position = new Vector3(0, 10, 0);
        body.AddComponent<CharacterController>();
        var model = new GameObject("model");
        model.transform.SetParent(body.transform, false);
        var animator = model.AddComponent<Animator>();
        model.AddComponent<HumanoidMotor>();
        // The animator's deltas are applied to the parent body, not the model: 0.5 m forward and a
        // 90° turn in one frame.
        model.AddComponent<RootMotionAdapter>();
        animator.deltaPosition = new Vector3(0, 0, 0.5f);
        animator.deltaRotation = Quaternion.Euler(0, 90, 0);
        Frames(1);
        Assert.Equal(new Vector3(0, 10, 0.5f), body.transform.position);
        Assert.Equal(90f, body.transform.eulerAngles.y, 3);

        animator.deltaPosition = Vector3.zero;
        animator.deltaRotation = Quaternion.identity;
        animator.SetFloat("GravityWeight", 1f);
        // The deltas are zeroed so that only gravity acts; after 30 frames the body has fallen
        // below y = 9 and z stays at 0.5.
        Frames(30);
        Assert.True(body.transform.position.y < 9f);
        Assert.Equal(0.5f, body.transform.position.z, 3);
    }
}
