/*
 * Builds small combat setups by hand and checks weapons, popups, projectiles, effects and sounds.
 * CombatWorldTests runs inside the World scene with the real player, and CombatTests runs in an
 * empty engine scene. CombatDummy counts the OnHit and OnHitByAttack messages it receives.
 * CombatKit builds characters and trigger parts, and sets private fields on components while their
 * object is inactive, so Awake sees them as a scene or prefab would set them. Most tests place
 * characters a set distance apart along z, start an attack through its event method or message,
 * then advance Frames or Seconds and read health and hit counts.
 */
using System.Linq;
using DarkTonic.MasterAudio;
using UnityEngine;
using Xunit;

/// <summary>A character that notes the hit messages its hitbox and the attacks send, and raises HealthDepleted at 0.</summary>
public class CombatDummy : CoreRulesTests.TestCharacter
{
    /// <summary>
    /// hits counts OnHit and hitsByAttack counts OnHitByAttack. The tests show the sword sends
    /// both, the dragon's breath only the first and its fireball the second.
    /// </summary>
    public int hits, hitsByAttack;
    public AttackHitInfo lastHit;

    /// <summary>
    /// Unity calls these by message name, so nothing in the code calls them directly.
    /// </summary>
    void OnHit(AttackHitInfo hitInfo) { hits++; lastHit = hitInfo; }
    void OnHitByAttack(AttackHitInfo hitInfo) { hitsByAttack++; }

    protected override void TakeDamage(int amount)
    {
        base.TakeDamage(amount);
        if (Health == 0) RaiseHealthDepletedEvent();
    }
}

/// <summary>
/// Builders shared by both combat test classes; each returns what a test needs to wire or inspect.
/// </summary>
static class CombatKit
{
    /// <summary>A character on a kinematic body, with a hitbox child 0.8 wide and 2 high.</summary>
    public static CombatDummy Character(Faction faction, Vector3 position, int health = 500)
    {
        // The kinematic Rigidbody lets trigger colliders report contact with the hitbox without
        // physics moving the character, since Unity needs a rigidbody on one side for trigger
        // events.
        var go = new GameObject(faction.ToString());
        go.transform.position = position;
        go.AddComponent<Rigidbody>().isKinematic = true;
        var character = go.AddComponent<CombatDummy>();
        character.faction = faction;
        // MaxHealth stays 500 while Health takes the argument, so passing 0 gives a dead character
        // at full max health.
        character.stats.MaxHealth = 500;
        character.Health = health;
        // The hitbox is centred 1 up and spans y 0 to 2 and 0.4 either side. A 0.5 part at local z
        // 1 reaches z 0.75 to 1.25, which overlaps a target 1.5 away whose hitbox covers z 1.1 to
        // 1.9.
        var hitbox = Child(go.transform, "hitbox", new Vector3(0, 1, 0));
        hitbox.AddComponent<BoxCollider>().size = new Vector3(0.8f, 2, 0.8f);
        hitbox.AddComponent<CharacterHitbox>();
        return character;
    }

    public static GameObject Child(Transform parent, string name, Vector3 localPosition)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.transform.localPosition = localPosition;
        return go;
    }

    /// <summary>A weapon part with a trigger collider of the given size, on the parent.</summary>
    public static T Part<T>(Transform parent, string name, Vector3 localPosition, float size = 0.5f) where T : Component
    {
        // The default size of 0.5 gives a half-unit cube trigger.
        var go = Child(parent, name, localPosition);
        var box = go.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = Vector3.one * size;
        return go.AddComponent<T>();
    }

    /// <summary>Fields set before Awake, as a scene or prefab sets them.</summary>
    public static T Built<T>(GameObject go, params (string field, object value)[] fields) where T : Component
    {
        // Deactivating before AddComponent holds back Awake and OnEnable until the fields are set.
        // The earlier active state is put back, so an object that was inactive stays inactive and
        // its Awake waits for the test.
        bool active = go.activeSelf;
        go.SetActive(false);
        T component = go.AddComponent<T>();
        foreach (var (field, value) in fields) Scenes.Set(component, field, value);
        go.SetActive(active);
        return component;
    }
}

public class CombatWorldTests : WorldTest
{
    [Fact]
    public void ASwordHitDealsDamageOncePerSwingRetargetsThePlayerShowsAPopupAndShakesTheCameraOnACrit()
    {
        // The bandit stands 1.5 ahead, so the sword at (0, 1, 1) on the player overlaps its
        // hitbox.
        CombatDummy bandit = CombatKit.Character(Faction.Bandit, new Vector3(0, 0, 1.5f));
        var sword = CombatKit.Part<SwordStatus>(Player.transform, "sword", new Vector3(0, 1, 1));
        var camera = Camera.main.GetComponent<SimpleRpgCamera>();
        ((CharacterStats)Player.Character.Stats).CriticalChance = 100;
        GameObject collided = null;
        sword.CollidedWithCharacter += go => collided = go;
        Frames(1);
        sword.SetAttacker(Player.Character);

        sword.SendMessage("OnEnableCollision");
        // Four frames of overlap still give one hit, because a swing damages each target once.
        Frames(4);
        int damage = 500 - bandit.Health;
        Assert.True(damage > 0);
        Assert.Equal((1, 1), (bandit.hits, bandit.hitsByAttack));
        Assert.True(bandit.lastHit.canBeBlocked);
        Assert.Same(bandit.gameObject, collided);
        Assert.Same(bandit, Player.CombatController.CurrentTarget);
        Assert.Equal("SwordShake", camera.ShakingPreset);
        DamagePopup popup = Object.FindObjectsOfType<DamagePopup>().Single();
        Assert.Equal(damage.ToString(), popup.GetComponent<TextMesh>().text);
        Assert.True(popup.GetComponent<Animator>().GetBool("ShowCritical"));

        // Disabling and re-enabling starts a new swing, so the same bandit is hit again.
        sword.SendMessage("OnDisableCollision");
        sword.SendMessage("OnEnableCollision");
        Frames(4);
        Assert.Equal(2, bandit.hits);
        Assert.True(bandit.Health < 500 - damage);
    }

    [Fact]
    public void DamagePopupsShowTheNumberInTheStylesColourAndAreReusedWhenDone()
    {
        // Each row is a style and the colour and trigger it gives. Life steal wins over poison and
        // player, poison with critical gives magenta, and poison wins over player.
        var styles = new (int style, Color colour, string trigger)[]
        {
            (DamagePopup.STYLE_LIFE_STEAL | DamagePopup.STYLE_POISON | DamagePopup.STYLE_PLAYER, Color.green, "Show"),
            (DamagePopup.STYLE_POISON | DamagePopup.STYLE_PLAYER | DamagePopup.STYLE_CRITICAL, Color.magenta, "ShowCritical"),
            (DamagePopup.STYLE_POISON, Color.yellow, "Show"),
            (DamagePopup.STYLE_PLAYER, Color.red, "Show"),
            (DamagePopup.STYLE_DAMAGE, Color.white, "Show"),
        };
        DamagePopup first = null;
        foreach (var (style, colour, trigger) in styles)
        {
            // Each popup hides after 1.5 seconds, so the next Show reuses the same instance; hence
            // Single and Same.
            DamagePopupManager.Show(Player.transform, 12, style);
            DamagePopup popup = Object.FindObjectsOfType<DamagePopup>().Single();
            first ??= popup;
            Assert.Same(first, popup);
            Assert.Equal("12", popup.GetComponent<TextMesh>().text);
            Assert.Equal(colour, popup.GetComponent<TextMesh>().color);
            Animator animator = popup.GetComponent<Animator>();
            Assert.True(animator.GetBool(trigger));
            Assert.False(animator.GetBool(trigger == "Show" ? "ShowCritical" : "Show"));
            // The popup appears within half a unit of the target.
            Assert.True(Vector3.Distance(Player.transform.position, popup.transform.position) <= 0.5f);

            Seconds(1.5f);
            Assert.False(popup.gameObject.activeSelf);
        }
    }

    [Fact]
    public void CombatMusicSwitchesToACombatPlaylistOnCombatStartAndBackOnEnd()
    {
        var playlist = Object.FindObjectOfType<PlaylistController>();
        CombatDummy bandit = CombatKit.Character(Faction.Bandit, new Vector3(0, 0, 10));

        // Setting a target alone starts the combat music.
        Player.CombatController.CurrentTarget = bandit;
        Assert.Equal("Combat", playlist.playlistName);

        // After the enemy is removed, combat music holds past 4 seconds and is back to exploration
        // by 5.5.
        Player.CombatController.OnUnregisterEnemy(bandit);
        Seconds(4);
        Assert.Equal("Combat", playlist.playlistName);
        Seconds(1.5f);
        Assert.Equal("Exploration", playlist.playlistName);
    }
}

public class CombatTests : EngineTest
{
    [Fact]
    public void ASwordSkipsAlliesAndTheDeadAndAShieldDealsDamageOnlyThroughItsSolver()
    {
        // The ally shares the attacker's faction and the dead one has 0 health; both stand in the
        // sword's reach and neither takes damage or a hit message.
        CombatDummy attacker = CombatKit.Character(Faction.Bandit, Vector3.zero);
        CombatDummy ally = CombatKit.Character(Faction.Bandit, new Vector3(0, 0, 1.5f));
        CombatDummy dead = CombatKit.Character(Faction.Villager, new Vector3(0, 0, 1.5f), 0);
        var sword = CombatKit.Part<SwordStatus>(attacker.transform, "sword", new Vector3(0, 1, 1));
        var shield = CombatKit.Part<ShieldStatus>(attacker.transform, "shield", new Vector3(0, 1, 1));
        Frames(1);
        sword.SetAttacker(attacker);
        shield.SetAttacker(attacker);

        sword.OnEnableCollision();
        Frames(3);
        Assert.Equal((500, 0, 0, 0), (ally.Health, ally.hits, dead.Health, dead.hits));
        // A target that arrives while the sword is already enabled is still hit a few frames
        // later, so contacts count as they happen, not only at enable.
        CombatDummy villager = CombatKit.Character(Faction.Villager, new Vector3(0, 0, 1.5f));
        Frames(3);
        Assert.True(villager.Health < 500);
        sword.OnDisableCollision();

        int health = villager.Health;
        // Without a solver the shield sends an unblockable hit but changes no health.
        shield.OnEnableCollision();
        Frames(3);
        Assert.Equal((health, 2), (villager.Health, villager.hits));
        Assert.False(villager.lastHit.canBeBlocked);

        // The solver picks the damage and applies it itself: 30 off, with a third hit counted.
        shield.CustomDamageSolver += (Character defender, Character by, out int damage, out bool critical) =>
        {
            damage = 30;
            critical = false;
            defender.TakeDamage(by, damage);
        };
        shield.OnEnableCollision();
        Frames(3);
        Assert.Equal((health - 30, 3), (villager.Health, villager.hits));
    }

    [Fact]
    public void MeleeAttackEventsToggleTheTriggerWithThatIdAndAGroupFansOut()
    {
        CombatDummy bandit = CombatKit.Character(Faction.Bandit, Vector3.zero);
        CombatDummy villager = CombatKit.Character(Faction.Villager, new Vector3(0, 0, 1.5f));
        var left = CombatKit.Part<UnarmedAttackTrigger>(bandit.transform, "left_fist", new Vector3(0, 1, 1));
        // The right fist is 3 to the side, away from the villager at z 1.5, so only the left fist
        // can connect. The kick gets its own id.
        var right = CombatKit.Part<UnarmedAttackTrigger>(bandit.transform, "right_fist", new Vector3(3, 1, 0));
        var kick = CombatKit.Part<UnarmedAttackTrigger>(bandit.transform, "foot", new Vector3(0, 0.5f, 1));
        Scenes.Set(kick, "m_id", "kick");
        // The group with id "punch" passes the begin event on to both fists, and the controller
        // knows the kick and the group.
        var fists = CombatKit.Built<UnarmedAttackGroup>(CombatKit.Child(bandit.transform, "fists", Vector3.zero),
            ("m_id", "punch"), ("m_unarmedAttackTriggers", new System.Collections.Generic.List<UnarmedAttackStatus> { left, right }));
        CombatKit.Built<UnarmedAttackController>(bandit.gameObject,
            ("m_unarmedAttackTriggers", new System.Collections.Generic.List<UnarmedAttackStatus> { kick, fists }));
        Frames(1);

        bandit.SendMessage("OnMeleeAttackBegin", "punch");
        // Both fists switch on for "punch"; the kick, with another id, stays off.
        Assert.True(right.GetComponent<Collider>().enabled);
        Assert.False(kick.GetComponent<Collider>().enabled);
        Frames(3);
        Assert.True(villager.Health < 500);
        Assert.Equal((1, 1), (villager.hits, villager.hitsByAttack));
        // The left fist turned its collider off after landing, while the right one stays on until
        // the end event.
        Assert.False(left.GetComponent<Collider>().enabled);

        bandit.SendMessage("OnMeleeAttackEnd");
        Assert.False(right.GetComponent<Collider>().enabled);
        bandit.SendMessage("OnMeleeAttackBegin", "kick");
        Frames(3);
        Assert.Equal(2, villager.hits);
    }

    /// <summary>
    /// A launcher of projectiles flying 10 units a second along their forward axis, wired as the
    /// prefab wires them: firing arms the controller, freeing expires the controller and the status.
    /// </summary>
    static CombatProjectile Launcher<TController>(float lifespan, bool expireOnHit = false, System.Action<GameObject, PooledProjectile> addToPrefab = null) where TController : Component, IProjectileController
    {
        var prefab = new GameObject("arrow").AsPrefab();
        prefab.AddComponent<SphereCollider>().isTrigger = true;
        prefab.GetComponent<SphereCollider>().radius = 0.2f;
        prefab.AddComponent<Rigidbody>().isKinematic = true;
        var pooled = prefab.AddComponent<PooledProjectile>();
        pooled.Lifespan = lifespan;
        var controller = prefab.AddComponent<TController>();
        Scenes.Set(controller, "m_direction", Vector3.forward);
        Scenes.Set(controller, "m_speed", 10f);
        var status = prefab.AddComponent<ProjectileStatus>();
        // The wiring a prefab's UnityEvents would carry: firing arms the controller, restore and
        // free reach both controller and status, and with expireOnHit a collision expires the
        // pooled object.
        Scenes.Listen(pooled, "m_onFired", (controller, "OnFired"));
        Scenes.Listen(pooled, "m_onPooledInstanceRestored", (controller, "OnRestored"), (status, "OnRestored"));
        Scenes.Listen(pooled, "m_onPooledInstanceFreed", (controller, "OnExpired"), (status, "OnExpired"));
        if (expireOnHit) Scenes.Listen(status, "m_onCollided", (pooled, "Expire"));
        addToPrefab?.Invoke(prefab, pooled);
        return CombatKit.Built<CombatProjectile>(new GameObject("bow"), ("m_projectileTemplate", prefab));
    }

    [Theory]
    [InlineData(false, 1)]
    [InlineData(true, 0)]
    public void AFiredProjectileFliesToItsDestinationHitsAsSetAndReturnsToThePoolWhenItExpires(bool expireOnHit, int farHits)
    {
        CombatDummy archer = CombatKit.Character(Faction.Bandit, Vector3.zero);
        // The near target is at z 3 and the far one at z 6, on the arrow's path from z 0 toward z
        // 10.
        CombatDummy near = CombatKit.Character(Faction.Villager, new Vector3(0, 0, 3));
        CombatDummy far = CombatKit.Character(Faction.Villager, new Vector3(0, 0, 6));
        CombatProjectile bow = Launcher<ProjectileController>(1f, expireOnHit);

        PooledProjectile arrow = bow.SpawnAndFire(archer, new Vector3(0, 1, 0), null, new Vector3(0, 1, 10));
        Assert.True(arrow.GetComponent<Collider>().enabled);
        // At 10 units a second the arrow has flown 8 units after 0.8 s, past both targets at z
        // over 7. When it expires on hit it stops at the near one, so the far one is never
        // touched.
        Seconds(0.8f);
        Assert.Equal((1, farHits), (near.hits, far.hits));
        Assert.True(near.Health < 500);
        Assert.Equal(expireOnHit, !arrow.gameObject.activeSelf);
        if (!expireOnHit) Assert.True(arrow.transform.position.z > 7f);

        // 1.1 s in total passes the 1 s lifespan, so the arrow returns to the pool with its
        // collider off.
        Seconds(0.3f);
        Assert.False(arrow.gameObject.activeSelf);
        Assert.False(bow.AnyActiveInstances);
        Assert.False(arrow.GetComponent<Collider>().enabled);

        // The pool hands the same instance back out.
        Assert.Same(arrow, bow.Spawn());
        Assert.True(arrow.gameObject.activeSelf);
        Assert.True(bow.AnyActiveInstances);
    }

    [Fact]
    public void AReleasedBulletStartsBulletTimeThatAnEnemyHitKeepsAndAMissStops()
    {
        // The camera is built inactive so its preset list is in place before Awake.
        var cameraObject = new GameObject("action camera");
        cameraObject.SetActive(false);
        AS_ActionCamera actionCamera = cameraObject.AddComponent<AS_ActionCamera>();
        Scenes.Set(actionCamera, "m_actionPresets", new[] { ScriptableObject.CreateInstance<AS_ActionPreset>() });
        cameraObject.SetActive(true);
        CombatDummy shooter = CombatKit.Character(Faction.Player, Vector3.zero);
        CombatDummy bandit = CombatKit.Character(Faction.Bandit, new Vector3(0, 0, 4));
        // Both the root and the hitbox carry the Enemy tag and a bullet hitter.
        foreach (Transform part in new[] { bandit.transform, bandit.transform.Find("hitbox") })
        {
            part.tag = "Enemy";
            part.gameObject.AddComponent<AS_BulletHiter>();
        }
        // A bullet with chance 100 listens to the fire event, so every fired bullet starts
        // detection on release.
        CombatProjectile gun = Launcher<ProjectileController>(0.6f, true, (prefab, pooled) =>
            Scenes.Listen(pooled, "m_onFired", (CombatKit.Built<AS_Bullet>(prefab, ("m_chance", 100)), "OnRelease")));

        gun.SpawnAndFire(shooter, new Vector3(0, 1, 0), null, new Vector3(0, 1, 10));
        Assert.True(actionCamera.Detected);
        Seconds(0.5f);
        Assert.True(actionCamera.HitTarget);
        Assert.Equal(1, bandit.hits);

        // The second shot flies along x and misses the bandit at z 4. Within 4 s detection ends
        // and the lowered time scale is back to 1.
        TimeManager.timeScale = 0.2f;
        gun.SpawnAndFire(shooter, new Vector3(0, 1, 0), null, new Vector3(10, 1, 0));
        // Clears the first shot's hit so only the miss decides the outcome.
        actionCamera.HitTarget = false;
        Object.Destroy(gun.gameObject);
        Seconds(4f);
        Assert.False(actionCamera.Detected);
        Assert.Equal(1f, TimeManager.timeScale);
    }

    [Fact]
    public void AMagicProjectileMovesOnlyAfterItIsFired()
    {
        CombatDummy mage = CombatKit.Character(Faction.Bandit, Vector3.zero);
        CombatProjectile staff = Launcher<MagicProjectileController>(1f);
        // Spawned but not fired, the bolt stays put with its collider off for 0.2 s.
        PooledProjectile bolt = staff.Spawn();
        bolt.transform.position = new Vector3(0, 1, 0);
        Seconds(0.2f);
        Assert.Equal(new Vector3(0, 1, 0), bolt.transform.position);
        Assert.False(bolt.GetComponent<Collider>().enabled);

        // Fired toward x 10 at 10 units a second, it covers about 2 units in 0.2 s, past 1.5.
        staff.Fire(bolt, mage, null, null, new Vector3(10, 1, 0));
        Seconds(0.2f);
        Assert.True(bolt.transform.position.x > 1.5f);
        Assert.True(bolt.GetComponent<Collider>().enabled);
    }

    [Fact]
    public void AProjectileWithALifespanOfZeroLivesUntilExpiredByHand()
    {
        CombatDummy archer = CombatKit.Character(Faction.Bandit, Vector3.zero);
        // A lifespan of 0 never times out: the arrow survives 3 s and only Expire returns it.
        CombatProjectile bow = Launcher<ProjectileController>(0f);
        PooledProjectile arrow = bow.SpawnAndFire(archer, Vector3.zero, null, new Vector3(0, 0, 100));
        Seconds(3);
        Assert.True(arrow.gameObject.activeSelf);
        Assert.True(bow.AnyActiveInstances);

        arrow.Expire();
        Assert.False(bow.AnyActiveInstances);
    }

    [Fact]
    public void AHitEffectPlaysAtThePointOrFollowsATransformForItsDuration()
    {
        // A pooled particle template with one child system; the hit effect prefab refers to it.
        var template = new GameObject("sparks").AsPrefab();
        template.AddComponent<PooledParticleEffect>();
        CombatKit.Child(template.transform, "particles", Vector3.zero).AddComponent<ParticleSystem>();
        var effectPrefab = new GameObject("hit_effect").AsPrefab();
        Scenes.Set(effectPrefab.AddComponent<CombatVisualEffect>(), "m_particleEffectTemplate", template);
        CombatVisualEffect effect = CombatUtils.InstantiateVisualEffect(effectPrefab);

        // With a duration of 0.5 s it is still playing at 0.4 s and stopped and hidden by 0.6 s.
        PooledParticleEffect sparks = effect.Play(new Vector3(1, 2, 3), Quaternion.identity, 0.5f);
        ParticleSystem particles = sparks.GetComponentInChildren<ParticleSystem>();
        Assert.Equal(new Vector3(1, 2, 3), sparks.transform.position);
        Assert.True(particles.isPlaying);
        Seconds(0.4f);
        Assert.True(particles.isPlaying);
        Seconds(0.2f);
        Assert.False(particles.isPlaying);
        Assert.False(sparks.gameObject.activeSelf);

        var hand = new GameObject("hand");
        // The finished instance comes back from the pool and now follows the hand each frame.
        Assert.Same(sparks, effect.Play(hand.transform, true, 1f));
        hand.transform.position = new Vector3(4, 0, 0);
        Frames(1);
        Assert.Equal(new Vector3(4, 0, 0), sparks.transform.position);
    }

    [Theory]
    [InlineData(DisolveBodyOnCharacterDeath.DestroyMode.Disable)]
    [InlineData(DisolveBodyOnCharacterDeath.DestroyMode.Destroy)]
    public void ABodyDissolvesAfterTheDelayOnDeathAndIsThenHiddenOrDestroyed(DisolveBodyOnCharacterDeath.DestroyMode mode)
    {
        CombatDummy wolf = CombatKit.Character(Faction.Creature, Vector3.zero);
        var body = CombatKit.Child(wolf.transform, "body", Vector3.zero).AddComponent<SkinnedMeshRenderer>();
        // The body texture is kept on the dissolve material after the swap.
        body.sharedMaterial = new Material(Shader.Find("Standard"));
        body.sharedMaterial.SetTexture("_MainTex", new Texture2D(4, 4));
        var dissolve = new Material(Shader.Find("Custom/Dissolve"));
        CombatKit.Built<DisolveBodyOnCharacterDeath>(wolf.gameObject,
            ("m_disolveMaterial", dissolve), ("m_renderers", new Renderer[] { body }), ("m_destroyMode", mode));

        // 500 damage takes the wolf to 0 and raises HealthDepleted through CombatDummy.
        wolf.TakeDamage(null, 500);
        // The material swap comes between 4.9 and 5.1 s after death. _Amount then reaches 1 within
        // 1.1 s more, after which the body is disabled or destroyed.
        Seconds(4.9f);
        Assert.Equal("Standard", body.sharedMaterial.shader.name);
        Seconds(0.2f);
        Assert.Equal("Custom/Dissolve", body.sharedMaterial.shader.name);
        Assert.NotNull(body.sharedMaterial.GetTexture("_MainTex"));
        Assert.True(wolf.gameObject.activeSelf);
        Seconds(1.1f);
        Assert.Equal(1f, body.sharedMaterial.GetFloat("_Amount"));
        // Unity's overloaded == reports a destroyed component as null.
        Assert.Equal(mode == DisolveBodyOnCharacterDeath.DestroyMode.Destroy, wolf == null);
        if (mode == DisolveBodyOnCharacterDeath.DestroyMode.Disable) Assert.False(wolf.gameObject.activeSelf);
    }

    [Fact]
    public void ADissolveCoversTheEquipmentLoadedSinceAndStopPutsBackEachRenderersOwnMaterials()
    {
        var body = new GameObject("body").AddComponent<SkinnedMeshRenderer>();
        body.sharedMaterial = new Material(Shader.Find("Standard"));
        var effect = CombatKit.Built<DisolveBodyEffect>(body.gameObject,
            ("m_disolveMaterial", new Material(Shader.Find("Custom/Dissolve"))), ("m_renderers", new Renderer[] { body }));
        var helmet = CombatKit.Child(body.transform, "helmet", Vector3.zero).AddComponent<MeshRenderer>();
        helmet.sharedMaterial = new Material(Shader.Find("Helmet"));
        // The message makes the effect pick up renderers added since, such as the helmet.
        body.SendMessage("OnAIEquipmentLoaded");

        effect.Play();
        Frames(1);
        Assert.Equal("Custom/Dissolve", helmet.sharedMaterial.shader.name);
        effect.Stop();
        // Stop gives each renderer back its own material, not the body's to all of them.
        Assert.Equal(("Standard", "Helmet"), (body.sharedMaterial.shader.name, helmet.sharedMaterial.shader.name));
    }

    [Fact]
    public void ACombatSoundFollowsItsSourceAndStopsAtOnceWhenLoopingElseFadesOut()
    {
        var group = new GameObject("Swing");
        group.AddComponent<MasterAudioGroup>();
        // One variation in the Swing group, with a 5 s looping clip.
        var voice = CombatKit.Child(group.transform, "swing1", Vector3.zero).AddComponent<SoundGroupVariation>().VarAudio;
        voice.clip = new AudioClip { length = 5f };
        voice.loop = true;
        var sword = new GameObject("sword");
        var action = CombatKit.Built<PlayCombatSoundAction>(sword, ("m_soundName", "Swing"));

        // The voice follows the sword's position each frame.
        action.Play();
        sword.transform.position = new Vector3(2, 0, 0);
        Frames(1);
        Assert.True(voice.isPlaying);
        Assert.Equal(new Vector3(2, 0, 0), voice.transform.position);
        // A looping voice stops at once on Stop.
        action.Stop();
        Assert.False(voice.isPlaying);

        voice.loop = false;
        action.Play();
        Frames(1);
        // A non-looping voice fades instead: still playing at lower volume at 0.1 s, silent by
        // 0.35 s.
        action.Stop();
        Seconds(0.1f);
        Assert.True(voice.isPlaying);
        Assert.True(voice.volume < 1f);
        Seconds(0.25f);
        Assert.False(voice.isPlaying);

        // Played again while the first sound still plays: its end leaves the second to Stop.
        action.Play();
        var loop = CombatKit.Child(group.transform, "swing2", Vector3.zero).AddComponent<SoundGroupVariation>().VarAudio;
        loop.clip = new AudioClip { length = 5f };
        loop.loop = true;
        // After 5.1 s the first 5 s clip is over while the looping voice still plays.
        action.Play();
        Seconds(5.1f);
        Assert.True(loop.isPlaying);
        action.Stop();
        Assert.False(loop.isPlaying);
    }

    [Fact]
    public void TheDragonsBreathAndFireballDealItsFireDamageUnblockablyAndItsClipLaunchesTheFireballAtItsTarget()
    {
        var dragon = new GameObject("dragon");
        dragon.SetActive(false);
        var character = dragon.AddComponent<AICharacter>();
        // Built inactive so the faction and the weapon are set before Awake.
        Scenes.Set(character, "m_faction", Faction.Dragon);
        Scenes.Set(character, "m_weapon", new EquipableItem { fireDamage = 50 });
        var combat = dragon.AddComponent<AICombatController>();
        CombatDummy knight = CombatKit.Character(Faction.Player, new Vector3(0, 0, 2));
        // Blocking with 50 reduction, which the breath ignores.
        knight.IsBlocking = true;
        knight.stats.BlockReduction = 50;
        // The 1-unit flame trigger at z 1.5 overlaps the knight's hitbox at z 2.
        var flame = CombatKit.Part<DragonFireBreathAttackTrigger>(dragon.transform, "flame", new Vector3(0, 1, 1.5f), 1f);
        var fire = CombatKit.Child(dragon.transform, "fire", Vector3.zero).AddComponent<ParticleSystem>();
        var breath = CombatKit.Built<DragonFireBreath>(CombatKit.Child(dragon.transform, "breath", Vector3.zero),
            ("m_id", "breath"), ("m_fireEffect", fire),
            ("m_unarmedAttackTriggers", new System.Collections.Generic.List<UnarmedAttackStatus> { flame }));
        CombatKit.Built<UnarmedAttackController>(dragon,
            ("m_unarmedAttackTriggers", new System.Collections.Generic.List<UnarmedAttackStatus> { breath }));
        var fireball = new GameObject("fireball").AsPrefab();
        fireball.AddComponent<SphereCollider>().isTrigger = true;
        fireball.AddComponent<Rigidbody>().isKinematic = true;
        var mover = fireball.AddComponent<MagicProjectileController>();
        Scenes.Set(mover, "m_direction", Vector3.forward);
        Scenes.Set(mover, "m_speed", 10f);
        fireball.AddComponent<DragonFireballStatus>();
        Scenes.Listen(fireball.AddComponent<PooledProjectile>(), "m_onFired", (mover, "OnFired"));
        var launcher = CombatKit.Built<CombatProjectile>(CombatKit.Child(dragon.transform, "mouth", new Vector3(0, 1, 0.5f)), ("m_projectileTemplate", fireball));
        CombatKit.Built<DragonAttackController>(dragon, ("m_fireBreath", breath), ("m_fireballProjectile", launcher));
        dragon.SetActive(true);
        Frames(1);

        // 50 fire damage from its item and 20% more from its spell power 2, less the 1% least
        // reduction, not halved by the block.
        dragon.SendMessage("OnMeleeAttackBegin", "breath");
        Assert.True(fire.isPlaying);
        Frames(5);
        // 50 plus 20% is 60; 1% off gives 59.4, kept as 59, so 500 becomes 441. The breath sends
        // OnHit but not OnHitByAttack.
        Assert.Equal((441, 1, 0), (knight.Health, knight.hits, knight.hitsByAttack));
        dragon.SendMessage("OnMeleeAttackEnd");
        Assert.False(fire.isPlaying);
        dragon.SendMessage("OnMeleeAttackBegin", "breath");
        Frames(2);
        // A new breath hits once more for 59: 441 becomes 382.
        Assert.Equal(382, knight.Health);
        dragon.SendMessage("OnMeleeAttackEnd");

        // Registering the knight gives the dragon a target. OnFireProjectile launches the fireball
        // at it, which takes another 59 (382 to 323) and counts as a hit by attack.
        combat.OnRegisterEnemy(knight);
        dragon.SendMessage("OnFireProjectile");
        Seconds(0.5f);
        Assert.Equal((323, 1), (knight.Health, knight.hitsByAttack));
    }
}
