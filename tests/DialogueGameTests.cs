/*
 * Drives the World scene to check conversations, barks, sequencer commands and quest helpers, then
 * reads back UI text, player state, components on the Dialogue Manager and Lua variables. Helpers
 * move the player, press Interact for one frame, swap in a database whose only conversation is
 * "Test", and build NPCs with trigger areas and lip sync. Talk and Barker only name "Test", so
 * UseConversation has to run before either of them. Timing checks depend on the 1 s voice and on
 * lines that follow each other 2 s apart.
 */
using System.Linq;
using Beldavik.Tests;
using Beldavik.UI;
using CrazyMinnow.SALSA;
using CrazyMinnow.SALSA.UMA;
using PixelCrushers.DialogueSystem;
using PixelCrushers.DialogueSystem.SequencerCommands;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Talking and barking NPCs, sequencer commands and quest helpers in the World scene, where the
/// Old Man stands at (-6, 0, 6) and the "OldManGreeting" voice lasts 1 s.
/// </summary>
public class DialogueGameTests : WorldTest
{
    /// <summary>
    /// Twenty units along x, far from the Old Man. Walk(2 * Away) goes to (40, 0, 0), which is
    /// outside the 3-by-3 trigger area of an NPC placed here.
    /// </summary>
    static readonly Vector3 Away = new Vector3(20, 0, 0);

    /// <summary>
    /// These are looked up again on every read, so they see objects that were created or destroyed
    /// during the test.
    /// </summary>
    static GameObject OldMan => GameObject.Find("Old Man");
    static AudioSource Voice => GameObject.Find("OldManGreeting1").GetComponent<AudioSource>();
    static DialogueManager Manager => Object.FindObjectOfType<DialogueManager>();
    /// <summary>
    /// Null when no active object has the name, because the null-conditional skips the rest of the
    /// chain. Tests use this to see that a line has been hidden.
    /// </summary>
    static string TextOf(string name) => GameObject.Find(name)?.GetComponent<Text>().text;
    static string Tracker => TextOf("QuestTitle");

    /// <summary>
    /// The 0.01 tolerance is used for positions and for unit facing vectors. On a unit vector it
    /// allows a turn of only about 0.6 degrees.
    /// </summary>
    static bool Near(Vector3 a, Vector3 b) => Vector3.Distance(a, b) < 0.01f;

    /// <summary>
    /// Holds the button for one frame and releases it for one, so two calls in a row count as two
    /// separate presses instead of one held button.
    /// </summary>
    static void Press()
    {
        Input.SetPressed("Interact", true);
        Frames(1);
        Input.SetPressed("Interact", false);
        Frames(1);
    }

    /// <summary>
    /// Teleports instead of walking, then waits three frames so trigger areas and the interact
    /// prompt can update before they are read.
    /// </summary>
    void Walk(Vector3 position)
    {
        Player.transform.position = position;
        Frames(3);
    }

    /// <summary>
    /// Every line is spoken by the actor "NPC". An empty sequence gives the line no command of its
    /// own.
    /// </summary>
    static DialogueEntry Say(string text, string sequence = "") => new DialogueEntry { actor = "NPC", text = text, sequence = sequence };

    /// <summary>Puts a conversation "Test" of these lines in place of the World's database.</summary>
    static void UseConversation(params DialogueEntry[] lines)
    {
        var database = ScriptableObject.CreateInstance<DialogueDatabase>();
        // The entries keep the order they were passed in, and the player is the conversation's
        // actor.
        database.conversations.Add(new Conversation { title = "Test", actor = "Player", entries = lines.ToList() });
        Manager.initialDatabase = database;
    }

    /// <summary>Starts "Test" between the actor (the player by default) and the speaker.</summary>
    void Talk(GameObject speaker, Transform actor = null)
    {
        // Reuses a trigger already on the speaker, such as the Old Man's, and points it at "Test";
        // otherwise a new trigger is added.
        var trigger = speaker.GetComponent<ConversationTrigger>();
        if (trigger == null) trigger = speaker.AddComponent<ConversationTrigger>();
        trigger.conversation = "Test";
        // A null actor falls back to the player. LockPlayerWithoutAPlayerWarns passes a stranger
        // here because the player has been destroyed.
        trigger.OnUse(actor != null ? actor : Player.transform);
    }

    /// <summary>An NPC, still inactive, with a trigger area around it and lip sync.</summary>
    static GameObject Npc(string name, Vector3 position)
    {
        var npc = new GameObject(name);
        // The NPC stays inactive while components are added, so they start up only after the
        // caller has finished setting them, as Barker does before SetActive(true).
        npc.SetActive(false);
        npc.transform.position = position;
        var area = npc.AddComponent<BoxCollider>();
        area.isTrigger = true;
        area.center = new Vector3(0, 1, 0);
        // The box spans x and z ±1.5 and y 0 to 2 around the NPC, so Walk(Away) stands inside it
        // and Walk(2 * Away) stands outside it.
        area.size = new Vector3(3, 2, 3);
        var salsa = npc.AddComponent<Salsa3D>();
        // Salsa3D plays through the NPC's own AudioSource. The tests compare that source's clip
        // with Voice's clip to see that the voice reached the speaker.
        salsa.audioSrc = npc.AddComponent<AudioSource>();
        npc.AddComponent<CM_UmaSync>().salsa3D = salsa;
        npc.AddComponent<SalsaLipSyncBridge>();
        return npc;
    }

    /// <summary>A guard away from the start who barks "Test" with a bark UI over his head.</summary>
    static GameObject Barker()
    {
        GameObject guard = Npc("Guard", Away);
        guard.AddComponent<BarkBridge>();
        // BarkTrigger is not added here, so it must come with BarkBridge; otherwise this line
        // throws.
        guard.GetComponent<BarkTrigger>().conversation = "Test";
        var bubble = new GameObject("Bubble");
        bubble.transform.SetParent(guard.transform);
        var barkText = new GameObject("Bark Text").AddComponent<Text>();
        barkText.transform.SetParent(bubble.transform);
        // The bark text sits under Bubble, so it is the guard's only Text and BarkOf finds it with
        // GetComponentInChildren.
        bubble.AddComponent<UnityUIBarkUI>().barkText = barkText;
        // The guard is activated last, so the trigger and the bark UI start with the conversation
        // and the text already set.
        guard.SetActive(true);
        return guard;
    }

    static string BarkOf(GameObject guard) => guard.GetComponentInChildren<Text>().text;

    [Fact]
    public void InteractingWithTheOldManTalksFacingEachOtherWithoutHUDOrControlUntilTheEnd()
    {
        // (-5, 0, 5) is one unit from the Old Man on both x and z, which is inside his interaction
        // range.
        Walk(new Vector3(-5, 0, 5));
        Assert.Equal("Talk", TextOf("InteractMessage"));

        Press();

        Assert.Equal("Welcome, traveller. The wolves have been restless since the storm.", TextOf("Line"));
        Assert.False(Player.UI.activeSelf);
        Assert.False(Player.CanInteract);
        // From (-5, 0, 5) the player faces the Old Man along (-1, 0, 1), about (-0.707, 0, 0.707),
        // and the Old Man faces back along the opposite vector.
        Assert.True(Near(new Vector3(-1, 0, 1).normalized, Player.transform.forward));
        Assert.True(Near(new Vector3(1, 0, -1).normalized, OldMan.transform.forward));

        // Seven seconds covers the whole conversation. After it, both characters face +z again and
        // control returns.
        Seconds(7f);

        Assert.Null(TextOf("Line"));
        Assert.True(Player.UI.activeSelf);
        Assert.True(Player.CanInteract);
        Assert.True(Near(Vector3.forward, Player.transform.forward));
        Assert.True(Near(Vector3.forward, OldMan.transform.forward));
        // The conversation gave the player the Wolves quest, and the tracker follows it.
        Assert.Equal("Wolves\nKeep an eye out for wolves around the village.", Tracker);
    }

    [Fact]
    public void AutoTriggerFirstTimeTalksOnContactOnlyTheFirstTime()
    {
        GameObject npc = Npc("Old Man's Brother", Away);
        npc.AddComponent<ConversationTrigger>().conversation = "Old Man";
        var bridge = npc.AddComponent<ConversationBridge>();
        // The bridge's fields are set by their names. The actor name and the mode point this
        // second NPC at the Old Man's conversation.
        Scenes.Set(bridge, "m_actorName", "Old Man");
        Scenes.Set(bridge, "m_interactionMode", ConversationTriggerMode.AutoTriggerFirstTime);
        npc.SetActive(true);

        // Stepping onto the NPC starts the talk without a press, because the mode is
        // AutoTriggerFirstTime.
        Walk(Away);
        Assert.StartsWith("Welcome, traveller.", TextOf("Line"));
        Seconds(7f);

        // Leaving and coming back enters the area again. This second entry must not restart the
        // talk; it only offers the usual Talk prompt.
        Walk(2 * Away);
        Walk(Away);
        Assert.Null(TextOf("Line"));
        Assert.Equal("Talk", TextOf("InteractMessage"));
    }

    [Fact]
    public void InteractingBarksAndANewBarkWaitsForTheEndOfTheLast()
    {
        UseConversation(Say("Move along."), Say("Keep moving."));
        GameObject guard = Barker();
        Walk(Away);
        Assert.Equal("Talk", TextOf("InteractMessage"));

        Press();
        Assert.Equal("Move along.", BarkOf(guard));
        // A second press during the first bark leaves the text unchanged, so the new bark waits
        // instead of cutting in.
        Press();
        Assert.Equal("Move along.", BarkOf(guard));

        // After 2 s the first bark is over, so the next press moves on to the second entry.
        Seconds(2f);
        Press();
        Assert.Equal("Keep moving.", BarkOf(guard));
    }

    [Fact]
    public void SpeakVoicesTheSpeakerWithLipSyncUntilTheSoundEndsAndSpeakBarkEndsTheBarkWithIt()
    {
        // The first line voices OldManGreeting. The second line calls Speak() without a sound
        // name, which only logs a warning.
        UseConversation(Say("Hm.", "Speak(OldManGreeting)"), Say("...", "Speak()"));
        Talk(OldMan);
        Frames(1);

        Salsa3D salsa = OldMan.GetComponent<Salsa3D>();
        Assert.True(Near(OldMan.transform.position, Voice.transform.position));
        // The voice source is moved to the speaker, and its clip is handed to the speaker's
        // lip-sync source, which plays it. The original source stays at volume 0, so only the
        // lip-sync source is heard.
        Assert.Same(Voice.clip, salsa.audioSrc.clip);
        Assert.True(salsa.audioSrc.isPlaying);
        Assert.Equal(0f, Voice.volume);

        Seconds(1f);
        // The command stays on the manager while the 1 s voice plays and is gone by 1.5 s, so
        // Speak ends with the sound, not with the line.
        Assert.NotNull(Manager.GetComponent<SequencerCommandSpeak>());
        Seconds(0.5f);
        Assert.Null(Manager.GetComponent<SequencerCommandSpeak>());

        // The second line starts at 2 s.
        Seconds(0.6f);
        // At 2.1 s plus two frames the second line is showing. Its empty Speak() leaves no command
        // behind on the manager.
        Frames(2);
        Assert.Equal("...", TextOf("Line"));
        Assert.Null(Manager.GetComponent<SequencerCommandSpeak>());
        Assert.True(Logged("Speak() sound name is an empty string", LogType.Warning));

        // A speaker without lip sync is voiced until the sound ends too.
        Seconds(3f);
        UseConversation(Say("Hm.", "Speak(OldManGreeting)"));
        // A plain new GameObject has no Salsa3D, yet the command still lasts only about the length
        // of the 1 s voice.
        Talk(new GameObject("Bard"));
        Frames(1);
        Assert.NotNull(Manager.GetComponent<SequencerCommandSpeak>());
        Seconds(1.5f);
        Assert.Null(Manager.GetComponent<SequencerCommandSpeak>());

        // A barker's voice ends the bark after 1.2 s, before the line's 2 s, with lip sync or without.
        Seconds(3f);
        UseConversation(Say("Move along.", "SpeakBark(OldManGreeting)"), Say("Keep moving."));
        GameObject guard = Barker();
        // Removing the lip-sync bridge tests the bark path without lip sync.
        Object.Destroy(guard.GetComponent<SalsaLipSyncBridge>());
        Walk(Away);
        Press();
        // The voice is moved to the guard at Away. At 1.3 s the bark has ended with the sound, so
        // the press shows the next line even though the line's 2 s have not passed.
        Assert.True(Near(Away, Voice.transform.position));
        Seconds(1.3f);
        Press();
        Assert.Equal("Keep moving.", BarkOf(guard));
    }

    [Fact]
    public void MAPlaySoundPlaysWithoutAPlaceAndMAPlaySoundWithLipSyncMovesTheNamedSubjectsLips()
    {
        UseConversation(Say("Listen.", "MAPlaySound(OldManGreeting)"), Say("Listen to him.", "MAPlaySoundWithLipSync(OldManGreeting, Old Man)"),
            Say("And to me.", "MAPlaySoundWithLipSync(OldManGreeting, Bard)"));
        Talk(new GameObject("Bard"));
        Frames(2);

        // MAPlaySound plays fully 2D (spatialBlend 0) and its command is gone within two frames,
        // so it does not wait for the sound to finish.
        Assert.True(Voice.isPlaying);
        Assert.Equal(0f, Voice.spatialBlend);
        Assert.Null(Manager.GetComponent<SequencerCommandMAPlaySound>());

        // The second line starts at 2 s.
        Seconds(2.1f);
        // At 2.1 s the second line names Old Man as its subject. The voice moves to him and plays
        // through his Salsa3D source while the command stays on the manager.
        Salsa3D salsa = OldMan.GetComponent<Salsa3D>();
        Assert.True(Near(OldMan.transform.position, Voice.transform.position));
        Assert.Same(Voice.clip, salsa.audioSrc.clip);
        Assert.True(salsa.audioSrc.isPlaying);
        Assert.NotNull(Manager.GetComponent<SequencerCommandMAPlaySoundWithLipSync>());

        Seconds(1.5f);
        // The command is gone by 3.6 s, after the 1 s sound that began at 2 s.
        Assert.Null(Manager.GetComponent<SequencerCommandMAPlaySoundWithLipSync>());

        // The bard has no lip sync: the third line at 4 s only plays the sound, to its end.
        Seconds(0.5f);
        Assert.NotNull(Manager.GetComponent<SequencerCommandMAPlaySoundWithLipSync>());
        Seconds(1.5f);
        Assert.Null(Manager.GetComponent<SequencerCommandMAPlaySoundWithLipSync>());
    }

    [Fact]
    public void LockPlayerAndUnlockPlayerTakeAndGiveBackControlAndHUD()
    {
        UseConversation(Say("Wait.", "LockPlayer()"), Say("Go.", "UnlockPlayer()"));
        // A bare "Guard" object has no trigger yet, so Talk adds one. Lock runs on the first line
        // and unlock runs on the line at 2 s.
        Talk(new GameObject("Guard"));
        Frames(2);
        Assert.False(Player.UI.activeSelf);
        Assert.False(Player.CanInteract);

        Seconds(2.1f);
        Assert.True(Player.UI.activeSelf);
        Assert.True(Player.CanInteract);
    }

    [Fact]
    public void LockPlayerWithoutAPlayerWarns()
    {
        Object.Destroy(Player.gameObject);
        // The frame lets Destroy take effect before the conversation looks for the player.
        Frames(1);
        UseConversation(Say("Wait.", "LockPlayer()"));
        Talk(new GameObject("Guard"), new GameObject("Stranger").transform);
        Frames(2);

        Assert.True(Logged("Dialogue System: Sequencer: Player wasn't found.", LogType.Warning));
    }

    [Fact]
    public void IncrementQuestVariableStepsToItsBoundThenAlertsRunsLuaAndUpdatesTheTracker()
    {
        // Setting the quest active puts Wolves on the tracker, as the first StartsWith check
        // confirms.
        QuestLog.SetQuestState("Wolves", "active");
        var counter = new GameObject("Wolf Counter").AddComponent<IncrementQuestVariable>();
        counter.variableName = "WolvesKilled";
        counter.increment = 2;
        // With increment 2 and maximum 3, the value goes from 0 to 2, then 2 + 2 = 4 is capped at
        // 3. Only the step that reaches the maximum shows the alert and runs the Lua.
        counter.maxValue = 3;
        counter.alert = true;
        counter.runLua = true;
        counter.alertMessageOnMax = "The wolves are gone.";
        counter.luaCodeOnMax = "Quest['Wolves'].State = 'success'";

        counter.Increment();
        Assert.Equal(2, DialogueLua.GetVariable("WolvesKilled").AsInt);
        Assert.Null(TextOf("Alert"));
        Assert.StartsWith("Wolves", Tracker);

        counter.Increment();
        Assert.Equal(3, DialogueLua.GetVariable("WolvesKilled").AsInt);
        Assert.Equal("The wolves are gone.", TextOf("Alert"));
        // The Lua set the quest to success, so the tracker drops it and is empty.
        Assert.Equal("", Tracker);
    }

    [Fact]
    public void GiveQuestRewardToPlayerGivesTheRewardAndClosesTheQuest()
    {
        QuestLog.SetQuestState("Wolves", "active");
        // The tracker is refreshed by hand so the check sees the active quest before the reward is
        // given.
        UIInterface.Instance.QuestTracker.UpdateTracker();
        Assert.StartsWith("Wolves", Tracker);
        // Baselines are read first, so the +50 gold and +100 experience checks hold whatever the
        // player already had.
        int gold = Player.Inventory.Gold, experience = Player.Character.Experience;

        // GiveReward takes the quest's name. It is also expected to close the quest, which empties
        // the tracker.
        new GameObject("Reward").AddComponent<GiveQuestRewardToPlayer>().GiveReward("Wolves");

        Assert.Equal(gold + 50, Player.Inventory.Gold);
        Assert.Equal(experience + 100, Player.Character.Experience);
        Assert.Equal("", Tracker);
    }
}
