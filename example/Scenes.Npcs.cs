// The World scene's people: an old man a few steps from the player's start who talks when the player interacts.
using Beldavik.UI;
using CrazyMinnow.SALSA;
using CrazyMinnow.SALSA.UMA;
using DarkTonic.MasterAudio;
using PixelCrushers.DialogueSystem;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>The Old Man with his conversation, voice and lip sync, and the HUD's quest log window.</summary>
    static void BuildNpcs(GameObject hud)
    {
        Child(hud, "QuestLog").AddComponent<QuestLogWindow>();

        var voice = Inactive("OldManGreeting");
        voice.AddComponent<MasterAudioGroup>();
        Child(voice, "OldManGreeting1").AddComponent<SoundGroupVariation>().VarAudio.clip = Resources.Load<AudioClip>("Audio/OldManGreeting");
        voice.SetActive(true);

        var npc = Inactive("Old Man");
        npc.transform.position = new Vector3(-6, 0, 6);
        var area = npc.AddComponent<BoxCollider>();
        area.isTrigger = true;
        area.center = new Vector3(0, 1, 0);
        area.size = new Vector3(3, 2, 3);
        TalksOnInteract(npc, "Old Man");
        npc.AddComponent<ConversantsFaceEachOther>();
        var salsa = npc.AddComponent<Salsa3D>();
        salsa.audioSrc = npc.AddComponent<AudioSource>();
        npc.AddComponent<CM_UmaSync>().salsa3D = salsa;
        npc.AddComponent<SalsaLipSyncBridge>();
        npc.SetActive(true);
    }

    /// <summary>The actor's conversation (of the same name) starts when the player interacts within its trigger.</summary>
    static void TalksOnInteract(GameObject npc, string actor)
    {
        var trigger = npc.AddComponent<ConversationTrigger>();
        trigger.conversation = actor;
        var bridge = npc.AddComponent<ConversationBridge>();
        Set(bridge, "m_conversationTrigger", trigger);
        Set(bridge, "m_actorName", actor);
        Set(bridge, "m_interactionMode", ConversationTriggerMode.OnInteract);
    }
}
