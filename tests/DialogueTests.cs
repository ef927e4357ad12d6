/*
 * Builds a separate Dialogue Manager for each test, with a one-conversation database, starts the
 * conversation through a trigger on a throwaway NPC, and checks sequencer commands, bark-style
 * subtitles, UI hiding and Chat Mapper saving and loading. PersistenceProbe writes the
 * persistent-data messages each object receives into one shared list, in the order they arrive.
 * That lets the two LoadLevel tests compare the sequence with and without a LevelManager. The list
 * is static, so each test that reads it clears it first.
 */
using System.Collections.Generic;
using System.IO;
using PixelCrushers.DialogueSystem;
using PixelCrushers.DialogueSystem.ChatMapper;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>Notes the persistent-data messages it receives, as a saving component would act on them.</summary>
public class PersistenceProbe : MonoBehaviour
{
    /// <summary>
    /// Static so that the probe in the old scene and the probe in the new scene write to the same
    /// list. The list outlives a test, so it has to be cleared.
    /// </summary>
    public static readonly List<string> Heard = new List<string>();

    /// <summary>
    /// Each entry starts with the GameObject's name, so "field" and "town" tell the two scenes
    /// apart.
    /// </summary>
    void OnRecordPersistentData() => Heard.Add(name + " recorded");
    void OnLevelWillBeUnloaded() => Heard.Add(name + " unloading");
    void OnApplyPersistentData() => Heard.Add(name + " applied");
}

public class DialogueTests : EngineTest
{
    /// <summary>A Dialogue Manager whose database holds one conversation, "Test", of the given lines.</summary>
    static DialogueManager Manager(UnityUIDialogueUI ui, params DialogueEntry[] lines)
    {
        var database = ScriptableObject.CreateInstance<DialogueDatabase>();
        database.conversations.Add(new Conversation { title = "Test", actor = "Player", entries = new List<DialogueEntry>(lines) });
        var go = new GameObject("Dialogue Manager");
        // The object stays inactive while the database and UI are set, so the manager starts with
        // both already in place.
        go.SetActive(false);
        var manager = go.AddComponent<DialogueManager>();
        manager.initialDatabase = database;
        // Most tests pass a null UI and check only state, logs or objects, not displayed text.
        manager.displaySettings.dialogueUI = ui;
        go.SetActive(true);
        return manager;
    }

    static DialogueEntry Line(string text, string sequence = "") => new DialogueEntry { actor = "NPC", text = text, sequence = sequence };

    static ConversationTrigger Npc(string name)
    {
        var trigger = new GameObject(name).AddComponent<ConversationTrigger>();
        trigger.conversation = "Test";
        return trigger;
    }

    /// <summary>
    /// Each call makes a new object named Player, which serves only as the other participant for
    /// OnUse.
    /// </summary>
    static Transform Player() => new GameObject("Player").transform;

    [Fact]
    public void ChatMapperToolsSavesAProjectAndLoadsItBack()
    {
        string path = Path.Combine(Path.GetTempPath(), "dialogue-tests-project.xml");
        // The file is filled with 4096 'x' characters first, so the test can show that Save leaves
        // none of the old content behind.
        File.WriteAllText(path, new string('x', 4096));

        ChatMapperTools.Save(new ChatMapperProject(), path);
        byte[] saved = File.ReadAllBytes(path);
        ChatMapperProject loaded = ChatMapperTools.Load(path);
        File.Delete(path);

        // The save replaces the old file with UTF-16 text; a project's text with a DTD loads, the DTD skipped.
        Assert.Equal(new byte[] { 0xFF, 0xFE }, saved[..2]);
        Assert.DoesNotContain("xxx", System.Text.Encoding.Unicode.GetString(saved));
        Assert.NotNull(loaded);
        // none.dtd does not exist, so a non-null result shows that the external entity is never
        // opened.
        Assert.NotNull(ChatMapperTools.Load(new TextAsset { text = "<!DOCTYPE ChatMapperProject [<!ENTITY e SYSTEM \"none.dtd\">]><ChatMapperProject />" }));
    }

    [Fact]
    public void SetTimeoutSetsTheResponseTimeout()
    {
        Manager(null, Line("Choose quickly.", "SetTimeout(7.5)"));

        Npc("NPC").OnUse(Player());
        // Two frames let the line's sequence run before the global display settings are read.
        Frames(2);

        Assert.Equal(7.5f, DialogueManager.DisplaySettings.inputSettings.responseTimeout);
    }

    [Fact]
    public void LoadLevelLoadsTheLevelWithPersistentDataRecordedAndApplied()
    {
        PersistenceProbe.Heard.Clear();
        // The factory builds the Town scene with one probe, named town.
        Host.RegisterScene("Town", () => new GameObject("town").AddComponent<PersistenceProbe>());
        // Here a LevelManager sits on the manager's object. The next test has none and expects the
        // same record, unload, apply order.
        Manager(null, Line("Off you go.", "LoadLevel(Town)")).gameObject.AddComponent<LevelManager>();
        new GameObject("field").AddComponent<PersistenceProbe>();

        Npc("NPC").OnUse(Player());
        Frames(3);

        Assert.Equal("Town", SceneManager.GetActiveScene().name);
        Assert.Equal(new[] { "field recorded", "field unloading", "town applied" }, PersistenceProbe.Heard);
    }

    [Fact]
    public void LoadLevelWithoutALevelManagerRecordsBeforeLoadingAndAppliesToTheNewLevel()
    {
        PersistenceProbe.Heard.Clear();
        Host.RegisterScene("Town", () => new GameObject("town").AddComponent<PersistenceProbe>());
        Manager(null, Line("Off you go.", "LoadLevel(Town)"));
        new GameObject("field").AddComponent<PersistenceProbe>();

        Npc("NPC").OnUse(Player());
        Frames(3);

        Assert.Equal("Town", SceneManager.GetActiveScene().name);
        Assert.Equal(new[] { "field recorded", "field unloading", "town applied" }, PersistenceProbe.Heard);
    }

    [Fact]
    public void BarkSubtitleUIShowsLinesOnTheSpeakersBarkUI()
    {
        var responses = new GameObject("Responses");
        // The response panel is set so the test can see that it stays hidden, since this UI shows
        // lines as barks and not in a menu.
        var ui = new GameObject("Dialogue UI").AddComponent<UnityUIBarkSubtitleDialogueUI>();
        ui.responseMenu = new UnityUIResponseMenuControls { panel = responses };
        Manager(ui, Line("Hello there."));
        ConversationTrigger npc = Npc("NPC");
        var bubble = new GameObject("Bubble");
        bubble.transform.SetParent(npc.transform);
        var barkText = new GameObject("Bark Text").AddComponent<Text>();
        barkText.transform.SetParent(bubble.transform);
        // This is the same Bubble and Bark Text layout that a bark UI uses on the speaker.
        bubble.AddComponent<UnityUIBarkUI>().barkText = barkText;

        npc.OnUse(Player());

        Assert.Equal("Hello there.", barkText.text);
        Assert.False(responses.activeSelf);

        // A speaker without a bark UI only gets the line logged.
        Seconds(2.1f);
        // After 2.1 s the first conversation is over. The second NPC has no bubble, so nothing is
        // displayed.
        Npc("Mute NPC").OnUse(Player());

        Assert.True(Logged("Null bark UI: Hello there."));
    }

    [Fact]
    public void MobileUIIsHiddenDuringTheConversation()
    {
        Manager(null, Line("Hello there."));
        // Named the way an instantiated prefab would be, with the (Clone) suffix.
        var mobileUI = new GameObject("Mobile_UI(Clone)");
        ConversationTrigger npc = Npc("NPC");
        npc.gameObject.AddComponent<DisableUIDuringConversation>();

        npc.OnUse(Player());
        Assert.False(mobileUI.activeSelf);

        // At 2.1 s the single line has ended, and the UI is shown again.
        Seconds(2.1f);
        Assert.True(mobileUI.activeSelf);
    }

    [Fact]
    public void HidingAMissingMobileUIWarns()
    {
        Manager(null, Line("Hello there."));
        ConversationTrigger npc = Npc("NPC");
        // Same setup as above but without a Mobile_UI(Clone) object, so the component warns
        // instead of hiding anything.
        npc.gameObject.AddComponent<DisableUIDuringConversation>();

        npc.OnUse(Player());

        Assert.True(Logged("Can't find UI to deactivate it.", LogType.Warning));
    }
}
