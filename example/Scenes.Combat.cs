// The World scene's combat objects: damage popups, and the music that follows the player's combat.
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
}
