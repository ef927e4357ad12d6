// The World scene's combat objects: damage popups, and the music that follows the player's combat;
// the player's class models with their attack clips, and the weapon models the items name.
using DarkTonic.MasterAudio;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>The damage popup manager with its popup prefab, and Master Audio's music with the combat music switch.</summary>
    static void BuildCombat()
    {
        var popup = new GameObject("damage_popup").AsPrefab();
        var damagePopup = popup.AddComponent<DamagePopup>();
        Set(damagePopup, "m_textMesh", popup.AddComponent<TextMesh>());
        var animator = popup.AddComponent<Animator>();
        AddClip(animator, "Show", 1f, "OnDamagePopupDone");
        AddClip(animator, "ShowCritical", 1.5f, "OnDamagePopupDone");
        Set(damagePopup, "m_animator", animator);
        var popups = Inactive("Damage Popups");
        var manager = popups.AddComponent<DamagePopupManager>();
        Set(manager, "m_damagePopupPrefab", popup);
        Set(manager, "m_positionVariation", 0.5f);
        popups.SetActive(true);

        var audio = Inactive("MasterAudio");
        audio.AddComponent<MasterAudio>().groupBuses.AddRange(new[] { new GroupBus { busName = "SFX" }, new GroupBus { busName = "UI_SFX" } });
        // The playlist names are a plain choice: the scene files that named them are not here.
        Child(audio, "playlist_controller").AddComponent<PlaylistController>().playlistName = "Exploration";
        var music = audio.AddComponent<CombatMusic>();
        Set(music, "m_combatPlaylistNames", new[] { "Combat" });
        Set(music, "m_explorationPlaylistName", "Exploration");
        audio.SetActive(true);
    }

    /// <summary>A class model: the animator playing the attack clip, hand and back sockets, the motion controller hearing the clip's events.</summary>
    static GameObject ClassModel(AnimationClip attack)
    {
        var model = new GameObject("model", typeof(Animator)).AsPrefab();
        model.GetComponent<Animator>().AddClip("IsAttacking", attack);
        model.AddComponent<PlayerMotionController>();
        model.AddComponent<AvatarPrefabSettings>().weaponSockets = new[]
        {
            Socket(model, "hand_r", new Vector3(0.3f, 1.2f, 0.3f)),
            Socket(model, "hand_l", new Vector3(-0.3f, 1.2f, 0.3f)),
            Socket(model, "back", new Vector3(0, 1.4f, -0.2f))
        };
        return model;
    }

    static Transform Socket(GameObject model, string name, Vector3 position)
    {
        GameObject socket = Child(model, name);
        socket.transform.localPosition = position;
        return socket.transform;
    }

    /// <summary>A swing whose events open and close the right-hand weapon's hit window.</summary>
    static AnimationClip SwordSwing()
    {
        var swing = new AnimationClip { name = "Swing", length = 0.8f };
        swing.AddEvent(new AnimationEvent { time = 0.2f, functionName = "OnWeaponAttackBegin", intParameter = SwordStatus.SWORD_RIGHT });
        swing.AddEvent(new AnimationEvent { time = 0.5f, functionName = "OnWeaponAttackEnd", intParameter = SwordStatus.SWORD_RIGHT });
        return swing;
    }

    /// <summary>A draw and release of the bow; the release fires an arrow.</summary>
    static AnimationClip BowShot()
    {
        var shot = new AnimationClip { name = "Shoot", length = 1f };
        shot.AddEvent(new AnimationEvent { time = 0.6f, functionName = "OnFireProjectile" });
        return shot;
    }

    /// <summary>The models at the items' weaponModelPath and the quiver's arrows at its projectilePrefabPath.</summary>
    static void RegisterWeapons()
    {
        var sword = new GameObject("Iron Sword").AsPrefab();
        var blade = sword.AddComponent<BoxCollider>();
        blade.isTrigger = true;
        blade.center = new Vector3(0, 0, 0.5f);
        blade.size = new Vector3(0.1f, 0.1f, 1f);
        sword.AddComponent<Rigidbody>().isKinematic = true;
        sword.AddComponent<SwordStatus>();
        Resources.Register("Weapons/IronSword", sword);
        Resources.Register("Weapons/HuntingBow", new GameObject("Hunting Bow").AsPrefab());
        Resources.Register("Weapons/Quiver", new GameObject("Quiver").AsPrefab());

        // An arrow flies 30 m/s for 2 s, hitting each character in its way once.
        var arrow = new GameObject("Arrow").AsPrefab();
        var tip = arrow.AddComponent<SphereCollider>();
        tip.isTrigger = true;
        tip.radius = 0.1f;
        arrow.AddComponent<Rigidbody>().isKinematic = true;
        var pooled = arrow.AddComponent<PooledProjectile>();
        Set(pooled, "m_lifespan", 2f);
        var flight = arrow.AddComponent<ProjectileController>();
        Set(flight, "m_direction", Vector3.forward);
        Set(flight, "m_speed", 30f);
        var status = arrow.AddComponent<ProjectileStatus>();
        Listen(pooled, "m_onFired", (flight, "OnFired"));
        Listen(pooled, "m_onPooledInstanceFreed", (flight, "OnExpired"), (status, "OnExpired"));
        var arrows = new GameObject("Arrows").AsPrefab();
        Set(arrows.AddComponent<CombatProjectile>(), "m_projectileTemplate", arrow);
        Resources.Register("Weapons/Arrows", arrows);
    }

    /// <summary>Adds persistent listeners to a serialized UnityEvent by name, as the scene file holds them.</summary>
    public static void Listen(Object owner, string unityEvent, params (Object target, string method)[] listeners)
    {
        var evt = (UnityEngine.Events.UnityEvent)owner.GetType().GetField(unityEvent, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(owner);
        foreach (var (target, method) in listeners) evt.AddPersistentListener(target, method);
    }
}
